/*
 * Drives a flashlight's light, light shaft, sounds and a screen-darkening overlay. Switching
 * through On plays the switch or off clip and moves the overlay alpha by 0.1. While flickerOn is
 * set, Update loops the flicker clip and keeps one Flicker invoke queued, and each Flicker toggles
 * between the two intensities. StopFlicker and ACTUALLYON cancel the queued invokes and restore
 * full brightness.
 */
using UnityEngine;

public class Flashlight : MonoBehaviour
{
    private bool _On = true;
    public bool flickerOn = false;

    //Audio
    [SerializeField]
    private AudioSource flashlightSFX;
    [SerializeField]
    private AudioClip _flickerClip;
    [SerializeField]
    private AudioClip _offClip;
    [SerializeField]
    private AudioClip _switchClip;

    //Prefabs
    [SerializeField]
    private Light _Light;
    [SerializeField]
    private GameObject _LightShaft;
    [SerializeField]
    private GUITexture fadetoBlack;

    /// <summary>
    /// Flicker alternates between exactly these two intensities; the flicker speeds bound the
    /// random delay in seconds between toggles.
    /// </summary>
    public float minIntensity = 0.6F;
    public float maxIntensity = 1.0F;
    public float minFlickerSpeed = 0.6F;
    public float maxFlickerSpeed = 1.0F;


    public bool On
    {
        get
        {
            return _On;
        }
        set
        {
            _On = value;
            // Turning off mid-flicker first restores full intensity and the overlay, so the off
            // step below starts from a known alpha.
            if(flickerOn && !_On)
            {
                StopFlicker();
            }
            _Light.enabled = _On;
            _LightShaft.SetActive(_On);
            flashlightSFX.loop = false;
            if (_On)
            {
                flashlightSFX.clip = _switchClip;
                // Each on lowers the overlay alpha by 0.1 and each off raises it by 0.1, so an off
                // followed by an on leaves it where it began.
                fadetoBlack.color = new Color(0,0,0, fadetoBlack.color.a - 0.1f);
            }
            else
            {
                flashlightSFX.clip = _offClip;
                fadetoBlack.color = new Color(0,0,0, fadetoBlack.color.a + 0.1f);
            }
            flashlightSFX.Play();
        }
    }

    /// <summary>
    /// Forces full brightness with no sound, and cancels every pending Flicker invoke; a light
    /// switched off through On is on again, its overlay lifted as On does.
    /// </summary>
    public void ACTUALLYON()
    {
        if(flashlightSFX.isPlaying)
        {
            flashlightSFX.Stop();
        }
        if (!_On)
        {
            fadetoBlack.color = new Color(0,0,0, fadetoBlack.color.a - 0.1f);
        }
        _On = true;
        // CancelInvoke with no arguments cancels every invoke on this component, including a
        // queued Flicker.
        CancelInvoke();
        flickerOn = false;
        _Light.enabled = true;
        _LightShaft.SetActive(true);
        _Light.intensity = maxIntensity;
    }

    private void Update()
    {
        if (flickerOn)
        {
            // The flicker loop starts only when the source is idle, so a switch clip that is still
            // playing finishes first.
            if(!flashlightSFX.isPlaying)
            {
                flashlightSFX.clip = _flickerClip;
                flashlightSFX.loop = true;
                flashlightSFX.Play();
            }
            // The next Flicker is queued once the last one has run. CancelInvoke in StopFlicker and
            // ACTUALLYON clears it.
            if (!IsInvoking("Flicker"))
            {
                Invoke("Flicker", Random.Range(minFlickerSpeed, maxFlickerSpeed));
            }
        }
    }

    void Flicker()
    {
        Color myColor = fadetoBlack.color;
        // Only minIntensity and maxIntensity are ever assigned here, so this exact comparison
        // tells the two phases apart. Dimming raises the overlay alpha by 0.1 and brightening
        // lowers it by 0.1.
        if (_Light.intensity == maxIntensity)
        {
            _Light.intensity = minIntensity;
            _LightShaft.SetActive(false);
            fadetoBlack.color = new Color(0,0,0, myColor.a + 0.1f);
        }
        else
        {
            _Light.intensity = maxIntensity;
            _LightShaft.SetActive(true);
            fadetoBlack.color = new Color(0,0,0, myColor.a - 0.1f);
        }

    }

    public void StopFlicker()
    {
        CancelInvoke();
        _LightShaft.SetActive(true);
        // Lowers the overlay alpha by 0.1 only when the dim flicker phase was showing.
        if (_Light.intensity != maxIntensity)
        {
            fadetoBlack.color = new Color(0,0,0, fadetoBlack.color.a - 0.1f);
        }
        _Light.intensity = maxIntensity;
        flickerOn = false;
        if (flashlightSFX.isPlaying)
        {
            flashlightSFX.Stop();
        }
    }

}
