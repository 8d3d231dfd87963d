/*
 * Scrolls the main texture of this object's material at a constant speed on each axis.
 */
using UnityEngine;

public class OffsetUVs : MonoBehaviour
{
    Renderer r;
    public float speedX;
    public float speedY;

    void Start()
    {
        r = gameObject.GetComponent<Renderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // The offset is computed from total time, not added each frame; for example, speedX 0.5 at
        // 4 seconds gives 2.
        Vector2 textureOffset = new Vector2(speedX * Time.time, speedY * Time.time);
        r.material.SetTextureOffset("_MainTex", textureOffset);
    }
}
