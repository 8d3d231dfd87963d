/*
 * Declares an empty sorting layer attribute and an empty menu-listed component.
 */
using UnityEngine;

namespace UnityToolbag
{
	public class SortingLayerAttribute : PropertyAttribute {}

	[AddComponentMenu("UnityToolbag/Sorting Layer Exposed")]
	public class SortingLayerExposed : MonoBehaviour
	{
		
	}
}
