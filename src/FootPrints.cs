/*
 * Animates a footprint material according to state: 0 fades it in, 1 idles or glows while the left
 * mouse button is held, and 2 fades it out. Fades ease alpha and the shader's _SliceAmount toward
 * targets each frame, while idle and held states pulse _BurnSize between minBurn and maxBurn.
 */
using UnityEngine;

public class FootPrints : MonoBehaviour
{
    Renderer ren;

    Color c;

    float a;

    float fadeFloat;
    float burnFloat;

    public float maxAlpha;
    public float minAlpha;
    public float minSlice;
    public float maxSlice;
    public float minBurn;
    public float maxBurn;
    public float fadeOutSpeed;
    public float fadeInSpeed;
    public float IdleSpeed;
    public float SliceSpeed;

    GameObject glowMaster;

    /// <summary>
    /// Chosen from outside; any value other than 0, 1 or 2 leaves the material untouched.
    /// </summary>
    public int state;

    bool clicking;
    float step = 1f;

	void Start ()
    {
        ren = GetComponent<Renderer>();
        // Start requires a child with this exact name, or the lookup fails.
        glowMaster = transform.Find("FootPrintParticleStuff").gameObject;

    }
	
	void Update ()
    {
        if (state == 0)
        {
            FootPrintsFadeIn();
        }
        else if (state == 1)
        {
            if (Input.GetMouseButtonDown(0))
            {
                clicking = true;
            }

            if (Input.GetMouseButtonUp(0))
            {
                clicking = false;
            }

            if (clicking == true)
            {
                FootPrintsClicked();
            }
            else
            {
                FootPrintsIdle();
            }
        }
        else if (state == 2)
        {
            FootPrintsFadeOut();
        }
    }

    public void FootPrintsFadeIn()
    {
        // The colour uses a as it was before this frame's step, so the shown alpha lags by one
        // frame.
        Color c = new Color(ren.material.color.r, ren.material.color.g, ren.material.color.b, a);
        // Lerp by speed times deltaTime closes a fixed share of the remaining gap each frame; for
        // example, speed 2 at 60 frames per second moves about 3.3% of the way per frame and never
        // quite arrives.
        a = Mathf.Lerp(a, maxAlpha, fadeInSpeed * Time.deltaTime);
        ren.material.color = c;

        float fade = ren.material.GetFloat("_SliceAmount");
        fadeFloat = Mathf.Lerp(fade, minSlice, SliceSpeed * Time.deltaTime);
        ren.material.SetFloat("_SliceAmount", fadeFloat);

        glowMaster.SetActive(false);
    }

    public void FootPrintsFadeOut()
    {
        Color c = new Color(ren.material.color.r, ren.material.color.g, ren.material.color.b, a);
        a = Mathf.Lerp(a, minAlpha, fadeOutSpeed * Time.deltaTime);
        ren.material.color = c;

        float fade = ren.material.GetFloat("_SliceAmount");
        fadeFloat = Mathf.Lerp(fade, maxSlice, SliceSpeed * Time.deltaTime);
        ren.material.SetFloat("_SliceAmount", fadeFloat);

        glowMaster.SetActive(false);
    }

    public void FootPrintsIdle()
    {
        Color c = new Color(ren.material.color.r, ren.material.color.g, ren.material.color.b, maxAlpha);
        ren.material.color = c;

        // PingPong over step 1 rises from 0 to 1 and falls back, so the burn size cycles min to
        // max to min every 2/IdleSpeed seconds.
        burnFloat = Mathf.Lerp(minBurn, maxBurn, Mathf.PingPong(Time.time * IdleSpeed, step) / step);
        ren.material.SetFloat("_BurnSize", burnFloat);

        glowMaster.SetActive(false);
    }

    public void FootPrintsClicked()
    {
        Color c = new Color(ren.material.color.r, ren.material.color.g, ren.material.color.b, a);
        // While held, a eases toward full opacity at a fixed rate of 2, independent of
        // fadeInSpeed.
        a = Mathf.Lerp(a, 1, 2 * Time.deltaTime);
        ren.material.color = c;

        burnFloat = Mathf.Lerp(minBurn, maxBurn, Mathf.PingPong(Time.time * IdleSpeed, step) / step);
        ren.material.SetFloat("_BurnSize", burnFloat);

        glowMaster.SetActive(true);
    }
}
