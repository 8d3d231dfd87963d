/*
 * Plays a texture flipbook on this renderer's material while lookingAtShower is true, and shows
 * the first frame while it is false. FixedUpdate starts one coroutine at a time; each waits
 * frameWait seconds, shows frame i and advances it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShowerCurtainAnimation : MonoBehaviour {
    public Texture[] showerAr;
    private Material mat;
    public float frameWait = 0.02f;
    public bool lookingAtShower;
    private int i;
    private Coroutine frameThread;

    // Use this for initialization
    void Start () {
        mat = GetComponent<Renderer>().material;
    }
	
	// Update is called once per frame
	void FixedUpdate ()
    {
        if (!lookingAtShower)
        {
            i = 0;
            mat.mainTexture = showerAr[i];
        }
        if (lookingAtShower && i < showerAr.Length)
        {
            if (frameThread == null)
            {
                frameThread = StartCoroutine(frameChange(frameWait));
            }
        }
        if (i > showerAr.Length - 1)
        {
            // Past the last frame, i jumps back five, so the final five frames loop; for example,
            // with 20 textures it loops frames 15 to 19.
            i = showerAr.Length - 5;
            mat.mainTexture = showerAr[i];
        }
    }

    IEnumerator frameChange(float waitT)
    {
        yield return new WaitForSeconds(waitT);
        mat.mainTexture = showerAr[i++];
        frameThread = null;
    }
}
