/*
 * Runs the end credits as timed stages driven from Update while the next scene loads in the
 * background. A clock sound fades in, a voice line plays after 3.5 s, and once it ends the screen
 * fade is enabled. Music starts 1.5 s later, and a two-line credit is spawned every 4 s. A 6 s
 * pause and a 1 s logo fade then lead to look-based messages, and finally the preloaded scene is
 * handed over as the music fades.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.SceneManagement;

public class CreditsManager : MonoBehaviour {

    [SerializeField]
    private AudioSource _Clock;
    [SerializeField]
    private AudioSource _BurkeNina;
    [SerializeField]
    private AudioSource _Music;
    [SerializeField]
    private AudioClip _AmbienceClip;

    [SerializeField]
    private ScreenFadeManager fadeManager;

    [SerializeField]
    private GameObject _CreditPrefab;

    [SerializeField]
    private GameObject[] _CreditPositions;

    [SerializeField]
    private SpriteRenderer _Logo;

    [SerializeField]
    private GameObject _TBC;
    [SerializeField]
    private GameObject _TBC2;


    /// <summary>
    /// Every stage shares this timer and duration; each stage zeroes the timer and sets the next
    /// duration before handing over.
    /// </summary>
    private float timer;
    private float time = 3.5f;

    private string[] _Credits;

    private bool endVO = false;
    private bool fadeIn = false;
    private bool creditsStart = false;
    private bool creditsFinished = false;
    private bool logoPause = false;
    private bool logoFadein = false;
    private bool tbc = false;
    private bool tbcSeen = false;
    private bool triggerEnd = false;

    private int creditNum = 0;
    private int nextPosition = 0;

    private AsyncOperation _LevelLoadASync;

    // Use this for initialization
    void Start() {

        StartCoroutine(FadeIn(2, _Clock, 0, 1));

        LoadCredits();

        StartCoroutine(LoadHouseAsync());
    }

    // Update is called once per frame
    void Update() {

        if (Input.GetKeyDown(KeyCode.Escape)) { Application.Quit(); }

        // This chain handles startup audio, and the chain below handles credits and the ending.
        // Before creditsStart the lower chain falls to the tbcSeen check, which is inert until the
        // credits finish, so only one chain advances the timer in any frame.
        if (!endVO) {
            timer += Time.deltaTime;
            if (timer > time) {
                _BurkeNina.Play();
                timer = 0;
                time = 1.5f;
                endVO = true;
            }
        } else if (!fadeIn) {
            if (!_BurkeNina.isPlaying) {
                fadeManager.enabled = true;
                fadeIn = true;
            }
        } else if (!creditsStart) {
            timer += Time.deltaTime;
            if (timer > time) {
                _Music.Play();
                timer = 0;
                time = 4;
                creditsStart = true;
            }
        } else {
            if (!_Music.isPlaying) {
                _Music.clip = _AmbienceClip;
                _Music.loop = true;
                _Music.Play();
            }
        }

        if (creditsStart && !creditsFinished) {
            timer += Time.deltaTime;

            // A credit appears every four seconds until NextCredit sets the 6 s logo pause.
            if (timer > time) {
                timer = 0;
                NextCredit();
            }
        } else if (logoPause) {
            timer += Time.deltaTime;
            if (timer > time) {
                timer = 0;
                logoFadein = true;
                logoPause = false;
                time = 1f;
            }
        } else if (logoFadein) {
            timer += Time.deltaTime;
            // Alpha follows timer/time, fading a fixed dark red in over one second.
            _Logo.color = new Color(0.67f, 0, 0, timer / time);
            if (timer > time) {
                timer = 0;
                logoFadein = false;
                tbc = true;
            }
        } else if (tbc) {
            // Waits for the first message to leave view before showing the second one.
            if (!_TBC.GetComponent<LookCheckScare>().IsTargetVisible()) {
                tbc = false;
                _TBC2.SetActive(true);
            }
        } else if (!tbcSeen) {
            // After that, the first message must be looked at again before the three-second end
            // countdown runs; before the credits finish, looking at it does nothing.
            if (creditsFinished && _TBC.GetComponent<LookCheckScare>().IsTargetVisible()) {
                tbcSeen = true;
                time = 3f;
            }
        } else if (!triggerEnd) {
            timer += Time.deltaTime;
            // A load held back from activation stops at 0.9 progress, so this waits for a ready
            // scene as well as three seconds. The timer starts from 0, because the look-wait
            // stages never advance it.
            if (timer > time && _LevelLoadASync.progress >= 0.9f) {
                triggerEnd = true;
                ActivateHouseScene();
                StartCoroutine(FadeOut(1f, _Music, _Music.volume));
            }

        }
    }

    void LoadCredits() {
        TextAsset creditsText = Resources.Load("Credits") as TextAsset;
        // Splits on any line break; a "\r\n" pair is tried first, so it counts as one break.
        _Credits = System.Text.RegularExpressions.Regex.Split(creditsText.text, "\r\n|\n|\r");
    }

    void NextCredit() {
        GameObject newCred = Instantiate(_CreditPrefab);
        newCred.transform.position = _CreditPositions[nextPosition].transform.position;
        // Each credit joins two consecutive lines of the text file.
        newCred.GetComponent<TMPro.TextMeshPro>().text = _Credits[creditNum] + '\n' + _Credits[creditNum + 1];
        creditNum += 2;
        // Ends once fewer than two lines remain: with 6 lines, the third call leaves creditNum at
        // 6, and 7 >= 6 finishes the credits.
        if (creditNum + 1 >= _Credits.Length) {
            creditsFinished = true;
            logoPause = true;
            time = 6;
        }

        nextPosition += 1;
        if (nextPosition >= _CreditPositions.Length) {
            nextPosition = 0;
        }
    }

    IEnumerator FadeIn(float fadeTime, AudioSource fadeThis, float initialVol, float newVol) {
        float elapsedTime = 0.0f;
        while (elapsedTime < fadeTime) {
            fadeThis.volume = (Mathf.Lerp(initialVol, newVol, (elapsedTime / fadeTime)));
            elapsedTime += Time.deltaTime;
            yield return null;

        }
        // The loop exits before writing the last step, so the exact target is set here.
        fadeThis.volume = newVol;
    }

    IEnumerator FadeOut(float fadeTime, AudioSource fadeThis, float initialVol) {
        float elapsedTime = 0.0f;
        while (elapsedTime < fadeTime) {
            fadeThis.volume = (Mathf.Lerp(initialVol, 0, (elapsedTime / fadeTime)));
            elapsedTime += Time.deltaTime;
            yield return null;

        }
        fadeThis.volume = 0;
        fadeThis.Stop();
    }



    void ActivateHouseScene() {
        ScreenFadeManager.main.End(_LevelLoadASync);
    }

    IEnumerator LoadHouseAsync() {
        _LevelLoadASync = SceneManager.LoadSceneAsync("InterrogationRoom");
        // Holding activation keeps the loaded scene from replacing this one until the handoff, and
        // yielding keeps this coroutine alive meanwhile.
        _LevelLoadASync.allowSceneActivation = false;
        yield return _LevelLoadASync;
    }
}
