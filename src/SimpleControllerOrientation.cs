/*
 * Points this transform along GvrController.Orientation each frame, optionally turned -90 degrees
 * about up, and gives a ray from its position along its forward direction.
 */
using UnityEngine;

public class SimpleControllerOrientation : MonoBehaviour, IRayGiver
{
    [SerializeField] private bool _DoCorrectiveRotation = false;
	
	// Update is called once per frame
	private void Update () {
        transform.rotation = GvrController.Orientation;
        if (_DoCorrectiveRotation)
        {
            transform.Rotate(Vector3.up, -90);
        }
    }

    public Ray GetRay()
    {
        return new Ray(transform.position, transform.rotation * Vector3.forward);
    }
}
