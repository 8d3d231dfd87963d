/*
 * Lays out the saved inventory items on a circle at load and spins the circle around the world Y
 * axis with horizontal touchpad drag. It destroys itself when the game reports the inventory being
 * left.
 */
using UnityEngine;
using System.Collections.Generic;

public class InventoryInterface : MonoBehaviour
{
	private bool _WasTouching = false;

	[SerializeField] private GameObject _InventoryObjectsParent = null;
	public Transform InventoryWheelParent = null;
	private Vector2[] _TouchPosTracking = new Vector2[2];

	[SerializeField] private float _RotationSpeedPerSecond = 3250.0f * 2;
	[SerializeField] private float _InventoryWheelRadius = 0.25f;

	private List<InventoryMenuItem> _InventoryObjects = new List<InventoryMenuItem>();

	// Use this for initialization
	void Start ()
	{
		GameInstance.Instance.HandleLeavingInventory += HandleLeavingIndventory;

		List<string> items = Inventory.Instance.GetPrefabNames();
		for (int i = 0; i < items.Count; ++i)
		{
			InventoryMenuItem obj = Resources.Load<InventoryMenuItem>(items[i]);
			if (obj == null)
			{
				Debug.LogError("Prefab " + items[i] + " is missing from resources");
				continue;
			}

			// Angles use the full list count, so a missing prefab leaves a gap; with 4 items, i =
			// 1 gives π/2 and an offset of 0.25 on x and 0 on z.
			float normalizedValue = (float)i / items.Count;
			float radians = normalizedValue * Mathf.PI * 2;

			float yPos = Mathf.Sin(radians) * _InventoryWheelRadius;
			float xPos = Mathf.Cos(radians) * _InventoryWheelRadius;

			Vector3 position = InventoryWheelParent.position + new Vector3(yPos,0,xPos);
			InventoryMenuItem inventoryItem = Instantiate(obj);
			inventoryItem.transform.position = position;
			inventoryItem.transform.parent = _InventoryObjectsParent.transform;
			_InventoryObjects.Add(inventoryItem);
		}
	}

	void HandleLeavingIndventory()
	{
		Destroy(gameObject);
		GameInstance.Instance.HandleLeavingInventory -= HandleLeavingIndventory;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (! GvrController.IsTouching)
		{
			_WasTouching = false;
			_TouchPosTracking = new Vector2[2];
		}
		else if (_WasTouching == false)
		{
			// The first touching frame only records the start point, so a fresh touch causes no
			// jump.
			_TouchPosTracking[0] = GvrController.TouchPos;
			_WasTouching = true;
		}
		else if (Input.GetKeyDown(KeyCode.A))
		{
			_InventoryObjectsParent.transform.Rotate(0.0f, 1.0f * _RotationSpeedPerSecond * Time.deltaTime, 0.0f, Space.World);
		}
		else
		{
			// Rotation follows the change in x since the last frame, so 0.1 × 6500 × 1/60 s is
			// about 10.8 degrees.
			float xTouch = GvrController.TouchPos.x - _TouchPosTracking[0].x;
			_InventoryObjectsParent.transform.Rotate(0.0F, xTouch *_RotationSpeedPerSecond * Time.deltaTime, 0.0F, Space.World);
			_TouchPosTracking[0] = GvrController.TouchPos;
		}
	}
}
