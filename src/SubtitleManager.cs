using UnityEngine;
using System.Collections;

using TMPro;

public class SubtitleManager : MonoBehaviour
{
	[SerializeField] private GameObject _InspectionTextPrefab;
	[SerializeField] private Transform _OptionalLookAtTransform;
	[SerializeField] private Transform _DefaultObjectSubtitlePosition;
	
	private TextMeshPro _SubtitleText;
	
	//shows a subtitle simple creates a subtitle prefab
	public bool TryShowSubtitle(string inKey, float inTimeToDisplay, Transform inSpawnPos = null, bool inShouldForceOverride = false)
	{
		//handle override
		if(_SubtitleText != null)
		{
			if(inShouldForceOverride)
			{
				// Also cancels the pending StartFadeout so it cannot hide the new subtitle.
				ImmediateFadeOut();
			}
			else
			{
				return false;
			}
		}
		
		if(GameInstance.Instance.HandleSubtitleStartedShowing != null)
		{
			GameInstance.Instance.HandleSubtitleStartedShowing();
		}
	
		GameObject subtitleText = Instantiate(_InspectionTextPrefab);
		
		//Static Object Subtitle spawn position
		if(inSpawnPos != null)
		{
			// The null branch is unreachable here because this block only runs when inSpawnPos is
			// set.
			Transform trans = inSpawnPos == null ? GameInstance.Instance.CurrentPlayer.InspectionSubtitleSpawnPoint : inSpawnPos;
			subtitleText.transform.position = trans.position;
		
			//so it spawns towards wherever the default is
			Transform lookAtTransform = _OptionalLookAtTransform == null ? GameInstance.Instance.CurrentPlayer.gameObject.transform : _OptionalLookAtTransform;
			subtitleText.transform.LookAt(lookAtTransform);
			// LookAt points +z at the target, so a 180 degree turn makes the text read correctly
			// facing it.
			subtitleText.transform.Rotate(Vector3.up * 180f);
		}
		//small object that just appears behind the object
		else
		{
			subtitleText.transform.position = _DefaultObjectSubtitlePosition.position;
			subtitleText.transform.rotation = _DefaultObjectSubtitlePosition.rotation;
		}
			
		//get the component from the gameobject
		_SubtitleText = subtitleText.GetComponent<TextMeshPro>();
		_SubtitleText.SetText(LocalizationManager.Instance.Get(inKey));
		// -1 dilation hides the text until the fade in reveals it.
		_SubtitleText.renderer.material.SetFloat("_FaceDilate", -1f);
		
		StartCoroutine("FadeInSubtitle", inTimeToDisplay);
		return true;
	}
	
	//handle overriding
	public bool TryShowCustomSubtitleObject(string inKey, float inTimeToDisplay, TextMeshPro subtitleObject, bool inShouldForceOverride = false)
	{
		//handle override
		if(_SubtitleText != null)
		{
			if(inShouldForceOverride)
			{
				//had to make it this way or else it overrides the subtitle that comes back and breaks things
				FadeOutSubtitle();
				// This destroys only the TextMeshPro component, not its GameObject;
				// FadeOutSubtitle has already set _SubtitleText to null.
				Destroy(_SubtitleText);
			}
			else
			{
				return false;
			}
		}
		
		if(GameInstance.Instance.HandleSubtitleStartedShowing != null)
		{
			GameInstance.Instance.HandleSubtitleStartedShowing();
		}
		
		//get the component from the gameobject
		_SubtitleText = subtitleObject;
		_SubtitleText.SetText(LocalizationManager.Instance.Get(inKey));
		_SubtitleText.renderer.material.SetFloat("_FaceDilate", -1f);
		
		StartCoroutine("FadeInSubtitle", inTimeToDisplay);
		return true;
	}
	
	/// <summary>
	/// Steps dilation from -1 to 0 in 0.1 steps every 0.1 seconds, about 1.1 seconds; a display
	/// time of 0 or less keeps it shown until it is hidden manually.
	/// </summary>
	private IEnumerator FadeInSubtitle(float inTimeToDisplay)
	{
		float currTime = -1f;
		while(currTime <= 0f)
		{
			_SubtitleText.renderer.material.SetFloat("_FaceDilate", currTime);
			yield return new WaitForSeconds(0.1f);
			currTime += 0.1f;
		}
		
		//if we set the subtitle to stay on screen for x time, then fade it out
		if(inTimeToDisplay > 0f)
		{
			//call the function to fade it out after something, will manually do this for subtitles other than object inspection
			Invoke ("StartFadeout", inTimeToDisplay);
		}
	}
	
	public void StartFadeout()
	{
		StartCoroutine("FadeOutStationarySubtitle");
	}
	
	public void ImmediateFadeOut()
	{
		FadeOutSubtitle();
	}
	
	/// <summary>
	/// Hides the subtitle at once and raises the finished event; it does nothing if no subtitle is
	/// shown.
	/// </summary>
	private void FadeOutSubtitle()
	{
		//get rid of it
		if(_SubtitleText != null)
		{
			// Its running fades and pending fade-out stop with it, so none reaches the next one.
			CancelInvoke();
			StopCoroutine("FadeInSubtitle");
			StopCoroutine("FadeOutStationarySubtitle");
			_SubtitleText.gameObject.SetActive(false);
			_SubtitleText = null;

			if(GameInstance.Instance.HandleSubtitleFinishedShowing != null)
			{
				GameInstance.Instance.HandleSubtitleFinishedShowing();
			}
		}
	}
	
	/// <summary>
	/// The reverse of the fade in; with about 1.1 seconds of fading, a subtitle lasts roughly its
	/// display time plus 2.2 seconds.
	/// </summary>
	private IEnumerator FadeOutStationarySubtitle()
	{	 	
		if(_SubtitleText != null)
		{
			float currTime = 0f;
			while(currTime >= -1f)
			{
				_SubtitleText.renderer.material.SetFloat("_FaceDilate", currTime);
				yield return new WaitForSeconds(0.1f);
				currTime -= 0.1f;
			}
		
			//get rid of it
			_SubtitleText.gameObject.SetActive(false);
			_SubtitleText = null;

			if(GameInstance.Instance.HandleSubtitleFinishedShowing != null)
			{
				GameInstance.Instance.HandleSubtitleFinishedShowing();
			}
		}
	}
	
	/// <summary>
	/// Leaving an examined object hides the current subtitle whatever its source.
	/// </summary>
	public void HandleLeavingObjectExamined(string inSelectableObject)
	{
		FadeOutSubtitle();
	}
	
	void Start()
	{
		GameInstance.Instance.HandleLeavingObjectExamined += HandleLeavingObjectExamined;
	}
}
