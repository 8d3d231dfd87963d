/*
 * Turns this object each frame to face a target and then adds a fixed extra rotation; with
 * _LookAtHead set, the target is replaced at Start by the current player's transform.
 */
using UnityEngine;

public class LookAt : MonoBehaviour
{
    [SerializeField]
    private Transform _TransformToLookAt;
    [SerializeField]
    private bool _LookAtHead = true;
    [SerializeField]
    private Vector3 _AdditionRotation = Vector3.zero;

    // Use this for initialization
    void Start ()
    {
        if(_LookAtHead)
        {
            _TransformToLookAt = GameInstance.Instance.CurrentPlayer.gameObject.transform;
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        transform.LookAt(_TransformToLookAt);
        this.transform.Rotate(_AdditionRotation);
    }
}
