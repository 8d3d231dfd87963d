/*
 * Plays a scripted lamp-and-door scare once the jewel box is left with all its puzzles done, and
 * saves that it was seen under _UniqueName. A short intro plays the chime, and the main coroutine
 * starts only when the door comes into view, driving the lamp flicker, screen tint and sounds
 * through flags that Update reads. The scare ends when the doll is out of view after the
 * footsteps, which reveals the sister and the armoire piece. If it was already seen, Start shows
 * that end state directly.
 */
using UnityEngine;
using System.Collections;

public class DollOnBedScare : MonoBehaviour {
	#region Inspector Variables
	
	[Header("Audio")]
	[SerializeField]
	private AudioSource _AudioSource;
	
	[SerializeField]
	private AudioSource _Stinger;
	
	[SerializeField]
	private AudioClip _GrandFatherChimeClip;
	
	[SerializeField]
	private AudioClip _LightbulbClip;
	
	[SerializeField]
	private AudioClip _DoorKnockClip;
	
	[SerializeField]
	private AudioClip _DoorOpenClip;

	[SerializeField]
	private AudioSource _DollGiggle;
	
	[SerializeField]
	private AudioClip _DollFootstepsClip;
	
	[Header("")]
	[SerializeField]
	private GameObject _SisterOnBed;
	
	[SerializeField]
	private LookCheckScare _DollLookCheck;
	
	[SerializeField]
	private GameObject _ArmoirePuzzlePiece;
	
	[SerializeField]
	private Flashlight _Flashlight;
	
	[SerializeField]
	private GUITexture _FadeToBlack;
	
	[SerializeField]
	private GameObject _LampGlowObject;
	
	[SerializeField]
	private GameObject _LampGlowMat;
	
	[SerializeField]
	private LookCheckScare _DoorLook;

	[SerializeField]
	private Animation _DoorOpenAnimation;
	
	[SerializeField]
	private SelectableObject _JewelBox;

	#endregion
	
	[SerializeField] private string _UniqueName = string.Empty;
	
	private bool scareTriggered;
	
	private bool turnFlashlightOn;
	private bool scareCompleted;
	private bool fadeOutBlack;
	
	private float timer;
	private float time = 4f;

	private bool flickerOn;
	
	void Start () 
	{
		if(PersistentData.Instance.GetScareSeen(_UniqueName))
		{
			_ArmoirePuzzlePiece.SetActive(true);
			_SisterOnBed.SetActive(true);
			_DoorOpenAnimation.Play();
		}
		else
		{
		GameInstance.Instance.HandleLeavingObjectExamined += HandleLeavingObjectExamined;	
		}

	}

	IEnumerator Scare()
	{
		// Player raycasts stay blocked for the whole sequence, and the last step of this coroutine
		// clears the block.
		GameInstance.Instance.CurrentPlayer.BlockRayCast = true;

		_AudioSource.clip = _LightbulbClip;
		_AudioSource.Play();
		// Update schedules Flicker while this flag is set, and StopFlicker clears it 1.5 seconds
		// later.
		flickerOn = true;
		
		yield return new WaitForSeconds(1.5f);

		StopFlicker();
		_FadeToBlack.color = new Color(0, 0, 0, .25f);
		
		yield return new WaitForSeconds(1.5f);
		
		_AudioSource.clip = _DoorKnockClip;
		_AudioSource.Play();
		
		// The flashlight starts flickering halfway through the knock clip.
		yield return new WaitForSeconds(_DoorKnockClip.length/2);

		_Flashlight.flickerOn = true;

		yield return new WaitForSeconds(3f);

		_DoorOpenAnimation.Play();
		_Flashlight.StopFlicker();
		_Flashlight.On = false;
		// The tint jumps darker here, and fadeOutBlack lets Update lift it over the next 4
		// seconds.
		_FadeToBlack.color = new Color(0, 0, 0, .7f);
		fadeOutBlack = true;
		_AudioSource.clip = _DoorOpenClip;
		_AudioSource.Play();

		_Stinger.Play();

		yield return new WaitForSeconds(_DoorOpenClip.length + 2.0f);

		_DollGiggle.Play();

		yield return new WaitForSeconds(_DollGiggle.clip.length);

		_DollGiggle.clip = _DollFootstepsClip;
		_DollGiggle.Play();

		yield return new WaitForSeconds(_DollFootstepsClip.length);

		turnFlashlightOn = true;

		GameInstance.Instance.CurrentPlayer.BlockRayCast = false;
		
	}

	IEnumerator ScareIntro()
	{
		_AudioSource.loop = false;
		_AudioSource.clip = _GrandFatherChimeClip;
		_AudioSource.Play();
		_Flashlight.minFlickerSpeed = .6f;
		_Flashlight.maxFlickerSpeed = 1;

		yield return new WaitForSeconds(_GrandFatherChimeClip.length);

		scareTriggered = true;
	}

	void HandleLeavingObjectExamined(string inSelectableObjectName)
	{
		// Only leaving the jewel box with all its puzzles completed starts the scare; any other
		// object is ignored and the handler stays subscribed.
		if(inSelectableObjectName == _JewelBox.UniqueName && _JewelBox.AllPuzzlesCompleted)
		{
			StartCoroutine(ScareIntro());
			GameInstance.Instance.HandleLeavingObjectExamined -= HandleLeavingObjectExamined;
			PersistentData.Instance.AddScaresSeen(_UniqueName);
		}
	}
	
	void Update () 
	{
		// Debug key, in the editor only; it also marks the scare as seen, and pressing it again
		// starts another intro.
		if(Application.isEditor && Input.GetKeyDown(KeyCode.S))
		{
			StartCoroutine(ScareIntro());
			GameInstance.Instance.HandleLeavingObjectExamined -= HandleLeavingObjectExamined;
			PersistentData.Instance.AddScaresSeen(_UniqueName);
		}

		if(!scareCompleted)
		{
			// The door check disables its own collider and component, so the main coroutine starts
			// only once.
			if(scareTriggered && _DoorLook.IsTargetVisible())
			{
				StartCoroutine(Scare());
				_DoorLook.GetComponent<Collider>().enabled = false;
				_DoorLook.enabled = false;
				scareTriggered = false;
			}

			// Finishing needs the doll out of view, so the reveal happens while the player looks
			// away; scareCompleted then stops every stage in this block, including the fade and
			// the flicker scheduling.
			if(turnFlashlightOn && !_DollLookCheck.IsTargetVisible())
			{
				_SisterOnBed.SetActive(true);
				_ArmoirePuzzlePiece.SetActive(true);
				_Flashlight.On = true;
				scareCompleted = true;
				turnFlashlightOn = false;
				_FadeToBlack.color = new Color(0, 0, 0,0);
			}

			if(fadeOutBlack)
			{
				timer +=Time.deltaTime;
				// Alpha goes from 0.8 down to 0.25 over time: with time 4, at timer 2 it is 0.8 -
				// 0.275 = 0.525.
				_FadeToBlack.color = new Color(0, 0, 0, .8f - (.55f *(timer/time)));
				if(timer > time)
				{
					fadeOutBlack = false;
				} 

			}

			if(flickerOn && !IsInvoking("Flicker"))
			{
				// Queues the next toggle once the last one has run; StopFlicker's CancelInvoke
				// clears it.
				Invoke("Flicker", Random.Range(.1f, .7f));
			}
		}
	}

	/// <summary>
	/// Each call toggles the lamp, pairing the glow object with bright _Illum and a clear screen,
	/// or dark _Illum with a 0.25 tint.
	/// </summary>
	private void Flicker()
	{
		if(_LampGlowObject.activeSelf)
		{
			_LampGlowObject.SetActive(false);
			_LampGlowMat.GetComponent<Renderer>().material.SetFloat("_Illum", .7f);
			_FadeToBlack.color = new Color(0, 0, 0, .25f);
		}
		else
		{
			_LampGlowObject.SetActive(true);
			_LampGlowMat.GetComponent<Renderer>().material.SetFloat("_Illum", 7.6f);
			_FadeToBlack.color = new Color(0, 0, 0, 0);
		}
	}

	public void StopFlicker()
	{
		// CancelInvoke with no name drops every pending Invoke on this component, including a
		// queued Flicker.
		CancelInvoke();
		_LampGlowObject.SetActive(false);
		_LampGlowMat.GetComponent<Renderer>().material.SetFloat("_Illum", .5f);
		flickerOn = false;
	}
}
