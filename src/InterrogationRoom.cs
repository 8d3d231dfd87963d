/*
 * Runs the interrogation scene's voice-over and the move to the House scene, picking a path from
 * saved story progress in HandleProgress. Each step plays a clip on _AudioSource and uses Invoke
 * with that clip's length to start the next, so the steps follow the audio. Paths that leave the
 * room start an async "House" load with activation held back, then fade to black and release
 * activation 1.5 s later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class InterrogationRoom : MonoBehaviour
{
    /// <summary>
    /// Starts at 0, and ContinueFirstInterrogation increments before playing, so its first call
    /// plays element 1.
    /// </summary>
    private int InterrogationVOIndex = 0;
    /// <summary>
    /// LoadHouseAsync must set this before ActivateHouseScene runs.
    /// </summary>
    private AsyncOperation _LevelLoadASync = null;

    [SerializeField] private AudioSource _AudioSource = null;
    [SerializeField] private AudioSource _ThemeSource = null;
    [SerializeField] private AudioSource _RecorderSource = null;

    [SerializeField] private GameObject _TutorialObject = null;
    [SerializeField] private List<AudioClip> _TransitionToHouseClips = new List<AudioClip>();
    [SerializeField] private List<AudioClip> _FirstInterrogationSequence = new List<AudioClip>();
    [SerializeField] private List<AudioClip> _SecondInterrogationSequence = new List<AudioClip>();
    [SerializeField] private List<AudioClip> _LastInterrogationSequence = new List<AudioClip>();
    [SerializeField] private GUITexture _FadeToBlack = null;

    [SerializeField] private GameObject _HandsToAnims = null;
    [SerializeField] private GameObject _FlashingRecorderCube = null;

	public InterrogationRoom ()
    {

	}

    /// <summary>
    /// The branches are tested in order and only the first match runs; "&gt;= 0" means this stage
    /// or any later one of the enum.
    /// </summary>
    public void HandleProgress()
    {
        LinearStoryProgress currentProgress = PersistentData.Instance.StoryProgress;

        if (PersistentData.Instance.ComingFromGame)
        {
            PersistentData.Instance.ComingFromGame = false;
            _ThemeSource.Stop();
            TurnOnRedCube();
            // On a return from the game only this stage plays the second interrogation; other
            // stages just stop the theme and light the recorder cube.
            if(currentProgress.CompareTo(LinearStoryProgress.PostBathroomScare) == 0)
            {
                _AudioSource.clip = _SecondInterrogationSequence[0];
                _AudioSource.Play();
                StartCoroutine(LoadHouseAsync());
                Invoke("ContinueSecondInterrogation", _AudioSource.clip.length);
            }
        }
        else if (currentProgress.CompareTo(LinearStoryProgress.SecondInterrogationComplete) >= 0)
        {
            // The press animation starts now, the recorder sound plays at 0.5 s, and the
            // transition clip and house load start at 1.3 s.
            PressRecord();
            Invoke("PlayRecord", .5f);
            Invoke("GenericGoToHouse", 1.3f);
        }
        else if (currentProgress.CompareTo(LinearStoryProgress.PostBathroomScare) == 0)
        {
            _AudioSource.clip = _SecondInterrogationSequence[0];
            _AudioSource.Play();
            StartCoroutine(LoadHouseAsync());
            Invoke("ContinueSecondInterrogation", _AudioSource.clip.length);
        }
        else if (currentProgress.CompareTo (LinearStoryProgress.IntroVOComplete) >= 0) 
        {
            PressRecord();
            Invoke ("PlayRecord", .5f);
            Invoke ("GenericGoToHouse", 1.3f);
        }
        else if (currentProgress.CompareTo(LinearStoryProgress.TutorialComplete) >= 0)
        {
            // Element 1 plays and StartRecording waits for its end, while the record press uses a
            // fixed 18.8 s.
            ContinueFirstInterrogation();
            Invoke("StartRecording", _AudioSource.clip.length);
            Invoke("PressRecord", 18.8f);
        }    
        else
        {
            // Before TutorialComplete, element 0 plays; when it ends, element 1 plays and the
            // tutorial starts together.
            _AudioSource.clip = _FirstInterrogationSequence[InterrogationVOIndex];
            _AudioSource.Play();
            Invoke("ContinueFirstInterrogation", _AudioSource.clip.length);
            Invoke("StartTutorial", _AudioSource.clip.length);
        }
    }

    public void ContinueSecondInterrogation()
    {
        _AudioSource.clip = _SecondInterrogationSequence[1];
        _AudioSource.Play();
        Invoke("ActivateHousePostSecondInterrogation", _AudioSource.clip.length);
    }

    /// <summary>
    /// Cycles through the transition clips across visits: with 3 clips, saved index 2 plays clip 2
    /// and stores 0.
    /// </summary>
    public void GenericGoToHouse()
    {
        int index = PersistentData.Instance.TransitionToHouseVOIndex;
        AudioClip clip = _TransitionToHouseClips[index];
        _AudioSource.clip = clip;
        _AudioSource.Play();
        ++index;
        if (index >= _TransitionToHouseClips.Count) 
        {
            index = 0;
        }
        PersistentData.Instance.TransitionToHouseVOIndex = index;
        StartCoroutine(LoadHouseAsync());
        Invoke("FadeThenLoadHouse", _AudioSource.clip.length);
    }

    public void StartTutorial()
    {
        _TutorialObject.SetActive(true);
    }

    public void StartRecording()
    {
        ContinueFirstInterrogation();
        Invoke("PlayFinalFirstVO", _AudioSource.clip.length);    
    }

    /// <summary>
    /// Plays element 3, saves IntroVOComplete and loads the house while the clip runs.
    /// </summary>
    private void PlayFinalFirstVO()
    {
        ContinueFirstInterrogation();
        StartCoroutine(LoadHouseAsync());
        PersistentData.Instance.StoryProgress = LinearStoryProgress.IntroVOComplete;
        Invoke("FadeThenLoadHouse", _AudioSource.clip.length);
    }

    private void FadeThenLoadHouse()
    {
        StartCoroutine(FadeToBlack(1.5f));
        Invoke("ActivateHouseScene", 1.5f);
    }

    IEnumerator FadeToBlack(float inTimeOfFade)
    {
        float timeElapsed = 0.0f;
        Color originalColor = _FadeToBlack.color;
        while (timeElapsed < inTimeOfFade)
        {
            // Alpha rises linearly, so 0.75 s into 1.5 s gives 0.5.
            float time = timeElapsed / inTimeOfFade;
            float lerpValue = Mathf.Lerp(0.0f, 1.0f, time);
            Debug.Log(lerpValue);
            _FadeToBlack.color = new Color(originalColor.r, originalColor.g, originalColor.b, lerpValue);
            timeElapsed += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// The saved stage sends the next call that is not a return from the game to the
    /// recorder-and-transition branch.
    /// </summary>
    private void ActivateHousePostSecondInterrogation()
    {
        PersistentData.Instance.StoryProgress = LinearStoryProgress.SecondInterrogationComplete;
        FadeThenLoadHouse();
    }

    private void ActivateHouseScene()
    {
        _LevelLoadASync.allowSceneActivation = true;
    }

    IEnumerator LoadHouseAsync()
    {
        _LevelLoadASync = SceneManager.LoadSceneAsync("House");
        // While this is false, the load stops short of switching scenes until ActivateHouseScene
        // sets it.
        _LevelLoadASync.allowSceneActivation = false;
        yield return _LevelLoadASync;
    }

    /// <summary>
    /// The next index must exist in _FirstInterrogationSequence; it is not range-checked.
    /// </summary>
    public void ContinueFirstInterrogation()
    {
        ++InterrogationVOIndex;
        _AudioSource.clip = _FirstInterrogationSequence[InterrogationVOIndex];
        _AudioSource.Play();
    }

    // Update is called once per frame
    void Update ()
    {
	    if (Input.GetKeyDown(KeyCode.F))
        {
            StartCoroutine(FadeToBlack(1.5f));
        }
	}

    private void PressRecord()
    {
        Animator anim = _HandsToAnims.GetComponentInChildren<Animator>();
        anim.SetTrigger("FlatOpen_RecorderPress");

        // The red cube lights 0.62 s after the press trigger.
        Invoke("TurnOnRedCube", .62f);
    }

    private void TurnOnRedCube()
    {
        _FlashingRecorderCube.SetActive(true);
    }

    private void PlayRecord()
    {
        _RecorderSource.Play();
    }
}
