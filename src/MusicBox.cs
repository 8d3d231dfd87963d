/*
 * Controls a music box's inspection flow and its unlock sequence, driven by GameInstance events
 * hooked in Start. When the box is examined, it starts its ambience through the MusicFader. If all
 * puzzles are done it fades up an inspection light; otherwise it shows a swipe hint, then on the
 * first matching swipe a click hint that a controller click clears. When its puzzles complete, it
 * plays both lock animations and, after _LidDelay, the completion clip, ballerina spin and lid
 * animation alongside the light fade. Leaving the object hides the hints and light and drops the
 * swipe handler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicBox : MonoBehaviour
{
    private bool _WaitForClick = false;

    [SerializeField]
    private Animation _LidObjectAnim;
    [SerializeField]
    private Animation _BallerinaAnim;
    [SerializeField]
    private Animation _OpenLeftLockAnim;
    [SerializeField]
    private Animation _OpenRightLockAnim;
    [SerializeField]
    private AudioSource _MusicBoxSource;
    [SerializeField]
    private AudioClip _MusicBoxCompletion;
    [SerializeField]
    private AudioClip _MusicBoxInspection;
    [SerializeField]
    private AudioClip _Ambience;
    [SerializeField]
    private SelectableObject _SelectableObjectParent;
    [SerializeField]
    private Light _InspectionLight;
    [SerializeField]
    private GameObject _SwipeHint;
    [SerializeField]
    private GameObject _ClickHint;
    private float _LidDelay = 1.0f;

    void Start()
    {
        GameInstance.Instance.HandlePuzzlesCompleted += HandlePuzzlesCompleted;
        GameInstance.Instance.HandleObjectBeingExamined += HandleObjectBeingExamined;
        GameInstance.Instance.HandleLeavingObjectExamined += HandleLeavingObjectExamined;
        // Once the doll scare has been seen, the box starts silent.
        if (PersistentData.Instance.GetScareSeen("DollOnBedScare"))
        {
            _MusicBoxSource.Stop();
        }
    }

    private void Update()
    {
        if(_WaitForClick && GvrController.ClickButtonDown)
        {
            _WaitForClick = false;
            _ClickHint.SetActive(false);
        }
    }

    private IEnumerator FadeUpInspectionLight(float inDuration)
    {
        // Starts from zero each time, so a repeated inspection fades up again instead of jumping
        // to full.
        _InspectionLight.intensity = 0.0f;
        _InspectionLight.gameObject.SetActive(true);
        float timeElapsed = 0.0f;
        while (timeElapsed < inDuration)
        {
            // Intensity rises linearly to 2.41 over inDuration; the loop ends on the last frame
            // below the duration, so the final value can fall just short of 2.41.
            float param = timeElapsed / inDuration;
            float intensity = Mathf.Lerp(0.0f, 2.41f, param);
            _InspectionLight.intensity = intensity;
            timeElapsed += Time.deltaTime;
            yield return null;
        }
    }

    private void StartFadeUp()
    {
        // Uses the lid clip's length as the fade duration.
        StartCoroutine(FadeUpInspectionLight(_LidObjectAnim.clip.length));
    }

    private void PlayLidAnim()
    {
        _MusicBoxSource.clip = _MusicBoxCompletion;
        _MusicBoxSource.loop = false;
        _MusicBoxSource.Play();
        _BallerinaAnim.Play("BallerinaSpin");
        _LidObjectAnim.Play("MusicBoxLidAnimation");
    }

    private void HandlePuzzlesCompleted(string inSelectableObjectName)
    {
        if(_SelectableObjectParent.UniqueName == inSelectableObjectName)
        {
            _OpenLeftLockAnim.Play("MusicBox_LeftUnlock");
            _OpenRightLockAnim.Play("MusicBox_RightUnlock");
            // Both methods are called by name after the delay, so renaming PlayLidAnim or
            // StartFadeUp stops them from running without any compile error.
            Invoke("PlayLidAnim", _LidDelay);
            Invoke("StartFadeUp", _LidDelay);
        }
    }

    private void HandleSwipeEvent(SwipeType inSwipeType)
    {
        // A None swipe is accepted as well as a negative horizontal one.
        if(inSwipeType == SwipeType.HorizontalNegative || inSwipeType == SwipeType.None)
        {
            _SwipeHint.SetActive(false);
            _ClickHint.SetActive(true);
            _WaitForClick = true;
            GameInstance.Instance.ControllerSwipeEvent -= HandleSwipeEvent;
        }
    }

    private void HandleObjectBeingExamined(string inSelectableObjectName)
    {
        if 
        (
            _SelectableObjectParent != null && 
            inSelectableObjectName == _SelectableObjectParent.UniqueName
        )
        {
            GameInstance.Instance.MusicFader.PlayMusic(_Ambience);
            if(_SelectableObjectParent.AllPuzzlesCompleted)
            {
                Invoke("StartFadeUp", 1.0f);
            }
            else
            {
                _SwipeHint.SetActive(true);
                // Unsubscribed on the first swipe or when leaving.
                GameInstance.Instance.ControllerSwipeEvent += HandleSwipeEvent;
            }
        }
    }

    private void HandleLeavingObjectExamined(string inSelectableObjectName)
    {
        if
        (
            _SelectableObjectParent != null &&
            inSelectableObjectName == _SelectableObjectParent.UniqueName
        )
        {
            _SwipeHint.SetActive(false);
            _ClickHint.SetActive(false);
            _WaitForClick = false;
            _InspectionLight.gameObject.SetActive(false);
            GameInstance.Instance.ControllerSwipeEvent -= HandleSwipeEvent;
        }
    }
}
