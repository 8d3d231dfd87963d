/*
 * Slides the object back and forth between two transforms, following them if they move.
 */
using UnityEngine;

public class PingPongTransform : MonoBehaviour
{
    [SerializeField]
    private Transform _StartTransform;
    [SerializeField]
    private Transform _EndTransform;
    [SerializeField]
    private float _TimeOfPingPong = 1.0f;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // With _TimeOfPingPong 2 at time 3: 3 / 2 = 1.5, which PingPong folds to 0.5, the midpoint
        // on the way back.
        float pingPong = Mathf.PingPong(Time.time / _TimeOfPingPong, 1);
        this.transform.position = Vector3.Lerp(_StartTransform.position, _EndTransform.position, pingPong);
    }
}
