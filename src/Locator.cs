/*
 * Draws a coloured editor gizmo at the object's position: a cube with _Size as edge length, or a
 * sphere with _Size as radius.
 */
using UnityEngine;

public class Locator : MonoBehaviour
{
	public enum Style
	{
		Cube,
		Sphere
	}
	[SerializeField] private Style _Style = Style.Cube;
	[SerializeField] private Color _Color = Color.red;
	[SerializeField] private float _Size = 1.0f;

	private void OnDrawGizmos()
	{
		Gizmos.color = _Color;
		switch (_Style)
		{
			case Style.Cube:
				Gizmos.DrawCube(transform.position, new Vector3(_Size, _Size, _Size));
				break;
			case Style.Sphere:
				Gizmos.DrawSphere(transform.position, _Size);
				break;
		}
	}
}
