/*
 * Runs the final hallway doll scare and the closing jump scare. FinalDoorStarted starts the first
 * ambience and arms the hallway look check, and HandleLockCompleted with index 0, 1 or 2 arms one
 * doll stage each. Update swaps doll poses only while the hallway spot is out of view, and only
 * after the player has seen it and enough hidden time has passed. CueEndDoll ends the hallway
 * stages and shows the final doll. Once that doll is in view, a scream plays, the screen turns
 * black, and FinalStingerFinished is set after the stinger clip's length.
 */
using UnityEngine;
using System.Collections;

public class FinalDoorScare : MonoBehaviour
{
    #region SerializedReferences
    [SerializeField]
    private LookCheckScare hallwayLookCheck;
    [SerializeField]
    private GameObject[] dollPoses;
    //audio
    [SerializeField]
    private AudioSource _Ambience1;
    [SerializeField]
    private AudioSource _Ambience2;
    [SerializeField]
    private AudioSource _Ambience3;
    #endregion

    #region DirectCueReferences
    [SerializeField]
    private Waypoint _FoyerWaypoint;
    [SerializeField]
    private Waypoint _PreviousHallwayWaypoint;
    [SerializeField]
    private GameObject _FinalDoll;
    [SerializeField]
    private AudioClip _EndStinger;
    [SerializeField]
    private AudioSource _BurkeScreamSource;
    #endregion

    #region ScareInternals
    /// <summary>
    /// HandleLockCompleted sets these flags, and each stays true until its pose swap runs. Update
    /// tests them as an else-if chain, so a later stage waits until the earlier ones have finished.
    /// </summary>
    bool firstScare;
    bool secondScare;
    bool thirdScare;
    bool exitDoor;
    bool endDoll;
    bool dollSeen;
    bool scareStarted;
    /// <summary>
    /// Set once the hallway spot is in view during the scare and cleared after each swap, so each
    /// swap needs the player to have looked at the spot since the one before.
    /// </summary>
    bool seen;
    /// <summary>
    /// False until a stage's first hidden frame has shown its opening pose; the swap branch is only
    /// reachable after that.
    /// </summary>
    bool phase2;
    /// <summary>
    /// Grows only on frames where the spot is hidden, is not reset by looking, and is shared with
    /// the end-doll check.
    /// </summary>
    float timer;
    /// <summary>
    /// Hidden seconds needed before a swap; the third swap lowers it to 0.5, which the end doll
    /// then uses too.
    /// </summary>
    float time = 5f;
    #endregion

    public bool FinalStingerFinished { get; private set; }

    void Start ()
    {
		
	}

	void Update ()
    {
        // V starts the sequence and arms stage 0; F and R arm stages 1 and 2, through the same
        // entry points the lock events use.
        if (Input.GetKeyDown(KeyCode.V))
        {
            FinalDoorStarted();
            HandleLockCompleted(0);
        }
        if (Input.GetKeyDown(KeyCode.F))
        {
            HandleLockCompleted(1);
        }
        if (Input.GetKeyDown(KeyCode.R))
        {
            HandleLockCompleted(2);
        }
        if (scareStarted)
        {
            if (!seen && hallwayLookCheck.IsTargetVisible())
            {
                seen = true;
            }
            if (firstScare)
            {
                if (!hallwayLookCheck.IsTargetVisible())
                {
                    timer += Time.deltaTime;
                    // Example: on the first hidden frame phase2 is false, so the else branch shows
                    // pose 0. After more than 5 hidden seconds, with the spot seen, pose 0 is
                    // swapped for pose 1 and the stage ends.
                    if (phase2 && timer > time && seen)
                    {
                        timer = 0f;
                        dollPoses[1].SetActive(true);
                        dollPoses[0].SetActive(false);
                        phase2 = false;
                        firstScare = false;
                        seen = false;
                    }
                    else
                    {
                        dollPoses[0].SetActive(true);
                        phase2 = true;
                    }
                }
            }
            else if (secondScare)
            {
                if (!hallwayLookCheck.IsTargetVisible())
                {
                    timer += Time.deltaTime;
                    if (phase2 && timer > time && seen)
                    {
                        timer = 0f;
                        dollPoses[3].SetActive(true);
                        dollPoses[2].SetActive(false);
                        phase2 = false;
                        secondScare = false;
                        seen = false;
                    }
                    else
                    {
                        // Clears the first stage's poses before showing this stage's opening pose.
                        dollPoses[0].SetActive(false);
                        dollPoses[1].SetActive(false);
                        dollPoses[2].SetActive(true);
                        phase2 = true;
                    }
                }
            }
            else if (thirdScare)
            {
                if (!hallwayLookCheck.IsTargetVisible())
                {
                    timer += Time.deltaTime;
                    if (phase2 && timer > time && seen)
                    {
                        timer = 0f;
                        // From here on the end doll needs only half a second of timer.
                        time = 0.5f;
                        dollPoses[4].SetActive(true);
                        phase2 = false;
                        thirdScare = false;
                        seen = false;
                    }
                    else
                    {
                        dollPoses[2].SetActive(false);
                        dollPoses[3].SetActive(false);
                        phase2 = true;
                    }
                }
            }
            //check for if player starts walking away
            if (!exitDoor && GameInstance.Instance.CurrentPlayer.CurrentWaypoint == _FoyerWaypoint && !hallwayLookCheck.IsTargetVisible())
            {
                // Each fade starts from the source's current volume, so a partial fade-in is faded
                // out from wherever it had reached.
                StartCoroutine(FadeOut(3, _Ambience2, _Ambience2.volume));
                StartCoroutine(FadeOut(3, _Ambience3, _Ambience3.volume));
                dollPoses[4].SetActive(false);
                exitDoor = true;
            }
        }
        if (endDoll && !dollSeen)
        {
            // The timer continues from its earlier value; if the third swap ran, it was reset to
            // 0, so the doll counts once it is in view after half a second.
            timer += Time.deltaTime;
            if (_FinalDoll.GetComponent<LookCheckScare>().IsTargetVisible() && timer > time)
            {
                dollSeen = true;
                _BurkeScreamSource.Play();
                ScreenFadeManager.main.SetToColor(Color.black);
                // FoyerSequence polls FinalStingerFinished, so the credits scene can activate only
                // after this delay.
                Invoke("SetFinalStingerFinished", _EndStinger.length);
            }
        }
    }

    void SetFinalStingerFinished()
    {
        FinalStingerFinished = true;
    }

    public void FinalDoorStarted()
    {
        _Ambience1.Play();
        StartCoroutine(FadeIn(3, _Ambience1, 0, 1));
        hallwayLookCheck.gameObject.SetActive(true);
        scareStarted = true;
    }

    public void HandleLockCompleted(int inIndex)
    {
        switch (inIndex)
        {
            case 0:
                firstScare = true;
                _Ambience2.Play();
                // Stage 0 brings ambience 2 to half volume; stage 1 fades the same source again,
                // from 0 up to 1.
                StartCoroutine(FadeIn(3, _Ambience2, 0, 0.5f));
                break;
            case 1:
                secondScare = true;
                StartCoroutine(FadeIn(3, _Ambience2, 0, 1));
                break;
            case 2:
                thirdScare = true;
                _Ambience3.Play();
                StartCoroutine(FadeIn(3, _Ambience3, 0, 1));
                break;
        }
    }

    /// <summary>
    /// Makes the foyer reachable and closes the route back through the previous hallway waypoint.
    /// </summary>
    public void PuzzleReturnedToDoor()
    {
        _FoyerWaypoint.IsEnabled = true;
        _PreviousHallwayWaypoint.IsEnabled = false;
    }

    public void CueEndDoll()
    {
        // Clearing scareStarted halts the hallway stages and the exit check; only the end-doll
        // branch of Update keeps running.
        scareStarted = false;
        endDoll = true;
        _FinalDoll.SetActive(true);
    }

    /// <summary>
    /// Volume moves linearly from initialVol to newVol over fadeTime seconds; for example, with 3
    /// seconds from 0 to 1, it is about 0.5 after 1.5 seconds.
    /// </summary>
    IEnumerator FadeIn(float fadeTime, AudioSource fadeThis, float initialVol, float newVol)
    {
        float elapsedTime = 0;
        while (elapsedTime < fadeTime)
        {
            fadeThis.volume = Mathf.Lerp(initialVol, newVol, (elapsedTime / fadeTime));
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        // The loop exits before the lerp reaches 1, so the target is set exactly here.
        fadeThis.volume = newVol;
    }

    IEnumerator FadeOut(float fadeTime, AudioSource fadeThis, float initialVol)
    {
        float elapsedTime = 0;
        while (elapsedTime < fadeTime)
        {
            fadeThis.volume = Mathf.Lerp(initialVol, 0, (elapsedTime / fadeTime));
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        fadeThis.volume = 0;
        // The source is stopped as well as silenced, so a later fade-in must call Play again.
        fadeThis.Stop();
    }
}
