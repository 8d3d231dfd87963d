/*
 * Drives the alpha of a renderer's material between a start value and 1 from a lerp input, after
 * setting the start alpha once at Start.
 */
using UnityEngine;

public class MaterialAlphaLerp : MonoBehaviour, ILerpReciever
{
    [SerializeField]
    private float _StartValue;
    [SerializeField]
    private Renderer _MaterialsToAlphaLerp;

    public void Start()
    {
        Color c = _MaterialsToAlphaLerp.material.color;
        c.a = _StartValue;
        _MaterialsToAlphaLerp.material.color = c;
    }

    /// <summary>
    /// Input 0 gives the start value and 1 gives alpha 1.
    /// </summary>
    public void HandleLerp(float inValue)
    {
        Color c = _MaterialsToAlphaLerp.material.color;
        // Example: with a start value of 0.2, an input of 0.5 gives alpha 0.6.
        c.a = Mathf.Lerp(_StartValue, 1f, inValue);
        _MaterialsToAlphaLerp.material.color = c;
    }
}
