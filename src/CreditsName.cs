/*
 * Animates one credit label and then destroys it. The TextMeshPro face dilation rises from -1 to 0
 * over 2.5 s, holds for 1.5 s, and the text then tints from white to red over 1.5 s. Halfway
 * through the tint, a second timer shrinks the dilation back to -1 over 1.5 s, and the object is
 * destroyed when that ends.
 */
using UnityEngine;

public class CreditsName : MonoBehaviour {
    private float timer = 0;
    private float timer2 = 0;
    private float time = 2.5f;

    private bool dilateIn = true;
    private bool textPause = false;
    private bool fadeRed = false;
    private bool fadeOut = false;
    private bool fadeOutComplete = false;

    private TMPro.TextMeshPro text;

    private Color red;

	// Use this for initialization
	void Start () {
        text = GetComponent<TMPro.TextMeshPro>();
        red = new Color(0.72f, 0, 0);

        text.renderer.material.SetFloat("_FaceDilate", -1.0f);
    }
	
	// Update is called once per frame
	void Update () {
        timer += Time.deltaTime;
        if (dilateIn) {
            text.renderer.material.SetFloat("_FaceDilate", -1.0f + (timer / time));
            if (timer > time) { dilateIn = false; textPause = true; timer = 0; time = 1.5f; }
        } else if (textPause) {
            if(timer > time) { fadeRed = true; textPause = false; timer = 0; }
        } else if (fadeRed) {
            text.color = (Color.Lerp(Color.white, red, timer/time));
            if (timer > time/2 && !fadeOutComplete) { fadeOut = true; }
            if (timer > time) {fadeRed = false; timer = 0;  }
        }

        if (fadeOut) {
            // A separate timer lets this overlap the red tint: at timer2 = 0.75 the dilation is
            // -0.5, and the label lives about 6.25 s in all.
            timer2 += Time.deltaTime;
            text.renderer.material.SetFloat("_FaceDilate", 0 - (timer2 / time));
            if (timer2 > time) { fadeOut = false; fadeOutComplete = true; timer2 = 0; }
        }

        if (fadeOutComplete) {
            Destroy(gameObject);
        }

    }
}
