using UnityEngine;

public class LightFlicker : MonoBehaviour
{
    public Light flashlight;
    public float minIntensity = 0.6f;
    public float maxIntensity = 1.0f;
    public float minFlickerSpeed = 0.6f;
    public float maxFlickerSpeed = 1.0f;

    void Update()
    {
        // Queues the next toggle once the last one has run, after a random delay between
        // minFlickerSpeed and maxFlickerSpeed seconds.
        if (!IsInvoking("Flicker"))
        {
            Invoke("Flicker", Random.Range(minFlickerSpeed, maxFlickerSpeed));
        }
    }

    void Flicker()
    {
        // Exact comparison: any intensity other than maxIntensity switches to max.
        if (flashlight.intensity == maxIntensity)
        {
            flashlight.intensity = minIntensity;
        }
        else
        {
            flashlight.intensity = maxIntensity;
        }
    }

    public void StopFlicker()
    {
        // CancelInvoke drops the pending toggles, and disabling stops new ones being queued.
        CancelInvoke();
        this.enabled = false;
    }
}
