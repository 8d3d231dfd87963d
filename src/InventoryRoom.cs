using UnityEngine;

public class InventoryRoom : MonoBehaviour
{
    [SerializeField] private Transform _PlayerPosition = null;

    // Use this for initialization
    void Start ()
    {
        // Registers itself with GameInstance, then hides, so the room starts inactive while the
        // reference is kept.
        GameInstance.Instance.InventoryRoomReference = this;
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update ()
    {
	
	}
    public Transform PlayerPosition { get { return _PlayerPosition; } }
}
