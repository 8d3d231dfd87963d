/*
 * Plays idle hand animations on an Animator. One coroutine at a time switches between the FlatOpen
 * and Closed bools after a random wait, and another fires a random trigger suited to the current
 * bool state. Each coroutine clears its own handle when it finishes, so Update starts the next
 * one. Offer and recorder-press triggers can also be fired on demand.
 */
using UnityEngine;

public class HandAnimations : MonoBehaviour
{
    /// <summary>
    /// Indices into animBools match stateInt: 0 is FlatOpen and 1 is Closed.
    /// </summary>
    string[] animBools = { "FlatOpen", "Closed" };
    string[] flatOpenTrigs = { "FlatOpen_Offer", "FlatOpen_HandTap", "FlatOpen_ThumbTap", "FlatOpen_Pinch" };
    string[] trigsCallAnytime = { "FlatOpen_RecorderPress", "FlatOpen_Offer" };
    string[] closedTrigs = { "Closed_Fiddle", "Closed_Bounce" };
    int stateInt;

    Animator anim;

    int trig;
    float waitMin = 20;
    float waitMax = 5;
    public float flatOpenWaitTimeMax = 45;
    public float flatOpenWaitTimeMin = 12;
    public float flatClosedWaitTimeMax = 30;
    public float flatClosedWaitTimeMin = 12;

    bool uniqueDelay;
    public float uniqueAnimationDelay;
    float animationDelayElapsed;


    Coroutine boolThread;
    Coroutine trigThread;

    void Start ()
    {
        anim = GetComponent<Animator>();
        // The hand starts closed, so trigCall picks closed triggers until boolChange first runs.
        stateInt = 1;
        anim.SetBool(animBools[stateInt], true);
	}
	
	void Update ()
    {
        // A null handle means no coroutine is pending; the coroutine sets it to null on its last
        // line to request a new one.
        if (boolThread == null)
        {
            boolThread = StartCoroutine(boolChange(Random.Range(waitMin, waitMax)));
        }
        if (trigThread == null)
        {
            trigThread = StartCoroutine(trigCall(Random.Range(1f, 10f)));
        }
        if (Input.GetKeyDown(KeyCode.P))
        {
            anim.SetTrigger(trigsCallAnytime[0]);
        }
        if (uniqueDelay)
        {
            animationDelayElapsed += Time.deltaTime;
            if(animationDelayElapsed >= uniqueAnimationDelay)
            {
                uniqueDelay = false;
            }
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            trig = 3;
        }
	}

    System.Collections.IEnumerator boolChange(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        // Casting truncates, so values below 1 give 0 (FlatOpen, about two-thirds of the time) and
        // the rest give 1 (Closed).
        stateInt = (int)Random.Range(0f, 1.5f);

        print(stateInt);

        switch (stateInt)
        {
            case 0:
                anim.SetBool(animBools[0], true);
                anim.SetBool(animBools[1], false);
                // The next bool switch waits within the range of the state just chosen.
                waitMin = flatOpenWaitTimeMin;
                waitMax = flatOpenWaitTimeMax;
                break;
            case 1:
                anim.SetBool(animBools[0], false);
                anim.SetBool(animBools[1], true);
                waitMin = flatClosedWaitTimeMin;
                waitMax = flatClosedWaitTimeMax;
                break;
        }
        boolThread = null;
    }

    System.Collections.IEnumerator trigCall(float timeToWait)
    {
        yield return new WaitForSeconds(timeToWait);

        // Reads stateInt when the wait ends, so it follows whichever bool state was set most
        // recently.
        switch (stateInt)
        {
            case 0:
                // Rounding gives index 0 for 0 to 0.5, 1 and 2 for the middle unit ranges, and 3
                // from 2.5, so Offer fires less often than the other triggers.
                trig = Mathf.RoundToInt(Random.Range(0f, 3.5f));
                if (trig == 0 || trig == 3)
                {
                    // Offer and Pinch share one cooldown: after either fires, both are skipped
                    // until Update has counted uniqueAnimationDelay seconds.
                    if (!uniqueDelay)
                    {
                        anim.SetTrigger(flatOpenTrigs[trig]);
                        animationDelayElapsed = 0;
                        uniqueDelay = true;
                    }
                }
                else
                {
                    anim.SetTrigger(flatOpenTrigs[trig]);
                }
                break;
            case 1:
                // The truncated index picks Closed_Fiddle about two-thirds of the time and
                // Closed_Bounce the rest.
                anim.SetTrigger(closedTrigs[(int)Random.Range(0f, 1.5f)]);
                break;
        }

        trigThread = null;
    }

    public void PressRecorder()
    {
        anim.SetTrigger(trigsCallAnytime[0]);
    }

    public void Offer()
    {
        anim.SetTrigger(trigsCallAnytime[1]);
    }
}
