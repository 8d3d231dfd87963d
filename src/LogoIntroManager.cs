/*
 * Runs a timed logo intro while the InterrogationRoom scene loads in the background with
 * activation held back. Update steps through phases kept in start, fadein and timer. After 3
 * seconds it enables the fade component, and 5 seconds later it plays the giggle once. Once 12
 * seconds have passed and the load has reached 0.9, it hands the load to
 * ScreenFadeManager.main.End and fades the music out over one second. Escape quits at any point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LogoIntroManager : MonoBehaviour {

    [SerializeField]
    private ScreenFadeManager fade;
    [SerializeField]
    private AudioSource giggle;
    [SerializeField]
    private AudioSource music;

    /// <summary>
    /// Assigned in Start, because LoadHouseAsync runs up to its first yield before StartCoroutine
    /// returns; Update reads its progress only in the fade-in phase.
    /// </summary>
    AsyncOperation _LevelLoadASync;
    GUITexture screenFade;
    /// <summary>
    /// Length of the current phase: 3 seconds before the fade starts, then reset to 12 for the
    /// fade-in phase.
    /// </summary>
    float time = 3.0f;
    float timer;
    bool start = true;
    bool fadein;
    bool dollGiggle = false;


    // Use this for initialization
    void Start () {
        screenFade = GameObject.Find("FadeToBlack").GetComponent<GUITexture>();
        StartCoroutine(LoadHouseAsync());
    }
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
        timer += Time.deltaTime;
        if (start)
        {
            if(timer > time)
            {
                start = false;
                fadein = true;
                timer = 0;
                time = 12.0f;
                fade.enabled = true;
            }
        }
        else if (fadein)
        {
            if(timer > 5 && !dollGiggle)
            {
                giggle.Play();
                dollGiggle = true;
            }
            // With allowSceneActivation false the load stops at 0.9, so this test means loading is
            // done; the phase also waits until the full 12 seconds have passed.
            if (timer > time && _LevelLoadASync.progress >= .9f)
            {
                ActivateHouseScene();
                StartCoroutine(FadeOut(1.0f, music, 1.0f));
                fadein = false;
            }
        }
	}

    private void ActivateHouseScene()
    {
        ScreenFadeManager.main.End(_LevelLoadASync);
    }

    IEnumerator LoadHouseAsync()
    {
        _LevelLoadASync = SceneManager.LoadSceneAsync("InterrogationRoom");
        _LevelLoadASync.allowSceneActivation = false;

        yield return _LevelLoadASync;
    }

    IEnumerator FadeOut(float fadeTime, AudioSource fadeThis, float initialVol)
    {
        float elapsedTime = 0.0f;
        while (elapsedTime < fadeTime)
        {
            fadeThis.volume = Mathf.Lerp(initialVol, 0.0f, (elapsedTime / fadeTime));
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        fadeThis.volume = 0.0f;
        fadeThis.Stop();
    }

}
