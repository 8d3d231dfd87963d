/*
 * Runs a scripted scare as a state machine in Update, moving from WaitingForEntrance through
 * Entered and SeenGirl to Done as the player reaches given waypoints. Entering slams the door,
 * starts the ghost fade-in and starts fading out the shower sound. When that fade ends, the house
 * scene begins loading in the background without being shown. Looking at the ghost long enough at
 * the shower waypoint plays the stinger and moves the story to PostBathroomScare. Once 1.5 seconds
 * have passed and the load is ready, the pending load goes to ScreenFadeManager. Every timed phase
 * shares the timer and time fields.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class BathroomScare : MonoBehaviour 
{
	public enum ScareState
	{
		WaitingForEntrance,
		Entered,
		SeenGirl,
		Done
	};

	/// <summary>
	/// Left at its default, WaitingForEntrance, the first enum member, until Update moves it on.
	/// </summary>
	ScareState _State;

	[SerializeField]
	private string 				_UniqueName = string.Empty;
	[SerializeField]
	private float 				_ShowerGhostTimeDelay;
	[SerializeField]
	private Waypoint			_FirstWaypoint;
	[SerializeField]
	private Waypoint			_SecondWaypoint;
	[SerializeField]
	private Waypoint			_ShowerWaypoint;
	[SerializeField]
	private GameObject 			_GhostAnimation;
	[SerializeField]
	private AudioSource 		_AmbienceAudio;
	[SerializeField]
	private AudioSource 		_DoorSlamAudio;
	[SerializeField]
	private AudioSource 		_ShowerAudio;
	[SerializeField]
	private ParticleSystem[] 	_WallParticles;
	[SerializeField]
	private SpriteRenderer 		_AwningParticles;
	[SerializeField]
	private ParticleSystem 		_SteamParticles;
	[SerializeField]
	private Animation 			_BathroomDoor;
	[SerializeField]
	private AudioClip 			_ShowerOffClip;
	[SerializeField]
	private AudioClip 			_DripClip;
	[SerializeField]
	private AudioSource 		_MoaningAudio;
	[SerializeField]
	private AudioSource 		_AmbienceAudio2;
	[SerializeField]
	private AudioSource 		_StingerAudio;

	SpriteRenderer				ghostSprite;

	private bool fadeInGhost = false ;
	private bool fadeOutAwning = false;
	private bool showerFadeOut = false;
	private bool showerDripOn = false;

	/// <summary>
	/// One clock shared by the ghost fade, the shower fade, the look timer and the awning fade.
	/// Whichever phase runs out resets timer to 0 and sets time for the next phase.
	/// </summary>
	private float timer = 0f;
	private float time = 1.5f;

	#region Unity Callbacks
	bool					_IsWaitingForLoad = false;
	AsyncOperation			_LevelLoadASync;

	void Start () 
	{
		LinearStoryProgress progress = PersistentData.Instance.StoryProgress;

		ghostSprite = _GhostAnimation.GetComponent<SpriteRenderer>();
		// The ghost starts fully transparent so it can fade in later.
		ghostSprite.color=new Color(0f,0f,0f,0f);
	}

	float   		_TimeOfGirlSeen;

	void Update () 
	{
		switch(_State)
		{
			case ScareState.WaitingForEntrance:
				if(GameInstance.Instance.CurrentPlayer.CurrentWaypoint == _FirstWaypoint)
				{
					_BathroomDoor.Play("BathroomDoor_Slam");
					_DoorSlamAudio.Play();
					_MoaningAudio.Play();
					
					fadeInGhost=true;
					showerFadeOut=true;
					time = 2f;
					_State = ScareState.Entered;
				}
				break;

			case ScareState.Entered:
				if(GameInstance.Instance.CurrentPlayer.CurrentWaypoint == _SecondWaypoint)
				{
					if(!_WallParticles[0].transform.parent.gameObject.activeSelf)
					{
						_WallParticles[0].transform.parent.gameObject.SetActive(true);
					}
					if(fadeInGhost)
					{
						timer += Time.deltaTime;
						// Alpha is timer/time. With time 2 and timer 1 the ghost is at 0.5 and the
						// awning at 0.36; the awning tops out at 0.72.
						ghostSprite.color = new Color (0f,0f,0f,timer/time);
						_AwningParticles.color = new Color (0f,0f,0f,(timer/time)*.72f);
						if(timer>time)
						{
							fadeInGhost=false;
							timer=0f;
							// 0.7 becomes the time the ghost must stay in view at the shower
							// waypoint.
							time=.7f;
						}
					}
				}
				else if(GameInstance.Instance.CurrentPlayer.CurrentWaypoint == _ShowerWaypoint)
				{
					// Checking isPlaying makes these fades start only once, on the first frame at
					// the shower waypoint.
					if(!_AmbienceAudio2.isPlaying)
					{
						// FadeIn blends from initialVol to newVol, so with 1 to 0 it brings the
						// moaning down to silence over 0.5 s without stopping the source.
						StartCoroutine(FadeIn(.5f,_MoaningAudio,1f,0f));
						_AmbienceAudio2.Play();
						StartCoroutine(FadeIn(1f,_AmbienceAudio2,0f,1f));
					}
					if(_GhostAnimation.GetComponent<LookCheckScare>().IsTargetVisible())
					{
						timer+=Time.deltaTime;
						// The timer only advances on frames when LookCheckScare reports the ghost
						// in view, so looking away pauses the count but does not reset it.
						if(timer>time)
						{
							_GhostAnimation.GetComponent<Animator>().SetInteger("StateInt",1);
							_TimeOfGirlSeen = Time.time;
							_StingerAudio.Play();
							// This field is reused as the moment the girl was seen, and SeenGirl
							// measures its 1.5 s from it.
							_ShowerGhostTimeDelay = Time.time;
							_State = ScareState.SeenGirl;

							fadeOutAwning = true;
							timer = 0f;
							time = 1f;
							foreach (ParticleSystem wallParticles in _WallParticles) 
							{
								wallParticles.Stop();
							}
							PersistentData.Instance.StoryProgress = LinearStoryProgress.PostBathroomScare;
						}
					}
				}
				break;

			case ScareState.SeenGirl:
				if(_ShowerGhostTimeDelay + 1.5f < Time.time)	// seen for 1.5 seconds
				{
					// _LevelLoadASync is set by LoadHouseAsync when the shower fade ends. With
					// allowSceneActivation off, Unity holds progress at 0.9, so reaching 0.9 means
					// the scene is loaded and waiting.
					if ( _LevelLoadASync.progress >= 0.9f )
					{
						PersistentData.Instance.ComingFromGame = true;
						_State = ScareState.Done;
						PersistentData.Instance.AddScaresSeen(_UniqueName);
						ActivateHouseScene();
					}
				}
				break;
		}

		if(fadeOutAwning)
		{
			timer += Time.deltaTime;
			// Runs from 0.72 down to 0 over time; with time 1 and timer 0.5 the alpha is 0.36.
			_AwningParticles.color = new Color (0f,0f,0f,.72f-(timer/time)*.72f);
			if(timer>time)
			{
				fadeOutAwning = false;
				timer = 0f;
			}
		}

		if(showerFadeOut)
		{
			timer+=Time.deltaTime;
			// Volume falls in a straight line. With time 2 and timer 0.5 it is 0.75.
			_ShowerAudio.volume=1f-timer/time;
			if(timer>time)
			{
				// The background load starts here, at the end of the shower fade, which is before
				// the SeenGirl state checks it.
				StartCoroutine(LoadHouseAsync());
				_ShowerAudio.volume=1f;
				_ShowerAudio.clip = _ShowerOffClip;
				_ShowerAudio.Play();
				_ShowerAudio.loop = false;
				_SteamParticles.Stop();
				showerDripOn=true;
				showerFadeOut=false;
				time = 1.5f;
				timer=0f;
			}
		}
		if(showerDripOn)
		{
			// The drip loop and the second ambience wait until the one-shot shower-off clip has
			// finished playing.
			if(!_ShowerAudio.isPlaying)
			{
				showerDripOn=false;
				_ShowerAudio.clip = _DripClip;
				_AmbienceAudio.Play();
				_ShowerAudio.Play();
				_ShowerAudio.loop =	true;
				_ShowerAudio.volume=1f;
			}
		}
	}

	/// <summary>
	/// The loop stops before the blend factor reaches 1, so the last line sets the exact target
	/// volume.
	/// </summary>
	IEnumerator FadeIn(float fadeTime, AudioSource fadeThis, float initialVol, float newVol) 
    {
		float elapsedTime = 0.0f;
		while (elapsedTime < fadeTime) 
		{
			fadeThis.volume = Mathf.Lerp(initialVol, newVol, (elapsedTime/fadeTime));
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		fadeThis.volume = newVol;
	}

	/// <summary>
	/// Same blend as FadeIn but always down to 0, after which the source is stopped.
	/// </summary>
	IEnumerator FadeOut(float fadeTime, AudioSource fadeThis, float initialVol) 
    {
		float elapsedTime = 0.0f;
		while (elapsedTime < fadeTime) 
		{
			fadeThis.volume = Mathf.Lerp(initialVol, 0f, (elapsedTime/fadeTime));
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		fadeThis.volume = 0f;
		fadeThis.Stop();
	}
	#endregion

	void ActivateHouseScene()
	{
		// Hands over the pending load, which is still held back from activating, so
		// ScreenFadeManager decides when the scene switch happens.
		ScreenFadeManager.main.End(_LevelLoadASync);
	}

	IEnumerator LoadHouseAsync()
	{
		_LevelLoadASync = SceneManager.LoadSceneAsync("InterrogationRoom");
		// Keeps the loaded scene from replacing the current one until activation is allowed.
		_LevelLoadASync.allowSceneActivation = false;
		yield return _LevelLoadASync;
	}
}
