/*
 * Selecting starts a new game through the start menu; highlighting scales to 1.25 times the scale
 * cached in Start, so repeats never compound (2 becomes 2.5, then 2 again).
 */
using UnityEngine;


using UnityToolbag;

public class StartNewGame : MonoBehaviour, ISelectable
{	
	[SerializeField] private StartMenu _StartMenu;
	private Vector3 _LocalScale = Vector3.one;
	
	void Start()
	{
		_LocalScale = transform.localScale;
	}
	
	public void OnSelected()
	{
		_StartMenu.StartNewGame();
	}
	
	public void WhileSelected()
	{
	}
	
	public void OnUnSelected()
	{
		
	}
	
	public void OnHighlighted()
	{
		transform.localScale = _LocalScale * 1.25f;
	}
	
	public void WhileHighlighted()
	{

	}
	
	public void OnUnHighlighted()
	{
		transform.localScale = _LocalScale;
	}
}
