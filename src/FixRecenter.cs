/*
 * Stores the head's right-pointing direction for each of the last five frames. When the controller
 * reports a recenter, it yaws this transform from world right toward that stored direction,
 * flattened to horizontal.
 */
using UnityEngine;

public class FixRecenter : MonoBehaviour
{
    private int bufferIx;
    private Vector3[] rightBuffer = new Vector3[5];

    private void Update()
    {
        if (GvrController.Recentered)
        {
            // bufferIx points at the slot about to be overwritten, which holds the sample from
            // five frames earlier.
            Vector3 recentered = rightBuffer[bufferIx];
            recentered.y = 0.0f;
            recentered.Normalize();
            transform.rotation *= Quaternion.FromToRotation(Vector3.right, recentered);
        }

        rightBuffer[bufferIx] = UnityEngine.VR.InputTracking.GetLocalRotation(UnityEngine.VR.VRNode.Head) * Vector3.right;
        bufferIx = (bufferIx + 1) % rightBuffer.Length;
    }
}
