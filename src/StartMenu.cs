/*
 * Hides the menu and starts room progress: at once when returning from the game, after clearing
 * the save for a new game, or keeping the save on continue.
 */
using UnityEngine;

public class StartMenu : MonoBehaviour {
	
	[SerializeField] private InterrogationRoom _RoomScript;
	public void Start ()
	{
		if(PersistentData.Instance.ComingFromGame == true)
		{
			gameObject.SetActive(false);
			_RoomScript.HandleProgress();
		}
	}
	
	public void StartNewGame()
	{
		PersistentData.Instance.ClearFile();
		_RoomScript.HandleProgress();
		gameObject.SetActive(false);
	}
	
	public void ContinueGame()
	{
		_RoomScript.HandleProgress();
		gameObject.SetActive(false);
	}
}
