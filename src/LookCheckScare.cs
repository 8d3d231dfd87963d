/*
 * Makes a set of objects keep facing the main camera only while this object's collider is not hit
 * by a ray from the flashlight, or from the camera when no flashlight is set. The test runs only
 * when lookUpdateObj is on. Once the collider is hit the objects stop turning, so they hold their
 * pose while being looked at.
 */
using UnityEngine;

public class LookCheckScare : MonoBehaviour
{
    GameObject player;

    bool seen;
    Collider thisCollider;

    private Transform _TransformToLookAt;

    public bool lookUpdateObj = false;
    public GameObject[] lookAtPlayerObjs;
    public GameObject flashlight;

    void Awake()
    {
        player = GameObject.FindGameObjectWithTag("MainCamera");
        _TransformToLookAt = player.transform;
        thisCollider = GetComponent<Collider>();
    }

    void Update()
    {
        Ray ray = new Ray(player.transform.position, player.transform.forward);
        Debug.DrawLine(ray.origin, ray.origin + new Vector3(ray.direction.x, ray.direction.y, ray.direction.z) * 4, Color.cyan);

        if(lookUpdateObj)
        {
            seen = IsTargetVisible();
        }

        if (seen == false && lookUpdateObj)
        {
            for (int i = 0; i < lookAtPlayerObjs.Length; i++)
            {
                lookAtPlayerObjs[i].transform.LookAt(_TransformToLookAt);
            }
        }
    }

    public bool IsTargetVisible()
    {
        Ray ray;

        if(flashlight != null)
        {
            ray = new Ray(flashlight.transform.position, flashlight.transform.forward);
        }
        else
        {
            ray = new Ray(player.transform.position, player.transform.forward);
        }

        RaycastHit hit;
        // Only hits within 5 units count as seen, while the cyan debug line in Update is drawn 4
        // units long.
        return thisCollider.Raycast(ray, out hit, 5);
    }
}
