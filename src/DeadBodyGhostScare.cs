/*
 * Runs a two-part ghost scare around the armoire back door puzzle and saves that it was seen under
 * _UniqueName. When the puzzle's winning transition completes, a coroutine stages the crying
 * ghost, and Update fades it, stops the particles and reveals the final key. Picking up the item
 * named in finalKeyName starts the second part, a chain of Update stages in which each finished
 * stage sets the next flag and resets the shared timer. If the scare was already seen, Start goes
 * straight to the solved state.
 */
using UnityEngine;
using System.Collections;
public class DeadBodyGhostScare : MonoBehaviour {
	
	[SerializeField] private string _UniqueName = string.Empty;
	
	#region Inspector Variables
	[Header("Ghost Girl")]
	[SerializeField]
	private Animator _GhostAnimation;
	[SerializeField]
	private GameObject _GhostGirlPos1;

	[Header("Audio")]
	[SerializeField]
	private AudioSource _GhostCrying;
	[SerializeField]
	private AudioClip _GhostLaughing;
	[SerializeField]
	private AudioSource _MothStinger;

	[Header("Final Key")]
	[SerializeField]
	private GameObject _FinalDoorKey;

	[Header("Other")]
	[SerializeField]
	private Animation _OpenBackDoor;

	[SerializeField]
	private SelectableObject _PuzzleObject;
	[SerializeField]
	private ArmoireBackDoorPuzzle _DoorPuzzle;
	[SerializeField]
	private Flashlight _Flashlight;
	
	[SerializeField] 
	private ParticleSystem[] _Particles;

	[SerializeField]
	private AudioSource _NailsAudio;
	[SerializeField]
	private AudioClip _AmbienceSecondHalf;
	[SerializeField]
	private GameObject _FloorScratch;

	[SerializeField]
	private GameObject _StandingGhost;
	[SerializeField]
	private Renderer _StandingGhostFadeIn;

	[SerializeField]
	private AudioClip _StandingGhostStinger;
	#endregion

	private bool scareTriggered;

	private bool ghostLookOn;

	private bool particlesOn;
	private bool ghostAnimCheck;
	private bool fadeGhost1;
	private bool fadeGhost2;
	private bool fadeGhost3;
	private Material lookupGhostMat;

	private Material armoireGhostMat;

	/// <summary>
	/// One elapsed-time counter shared by every Update stage and measured against time; a stage
	/// zeroes it when it hands over, and stages running in the same frame both add deltaTime to it.
	/// </summary>
	private float timer;
	/// <summary>
	/// Starts at 2 seconds and serves as both the Scare wait before the particles and the fade
	/// length; the second part sets it to 1.2, 0.4 and 0.7 in turn.
	/// </summary>
	private float time = 2;
	
	private string finalKeyName = "FinalKey2InventoryItem";
	
	void Start () 
	{ 
		// Already seen: the key is shown and the puzzle's completion actions run, and the
		// transition event is never subscribed, so the first part cannot start.
		if(PersistentData.Instance.GetScareSeen(_UniqueName))
		{
			_FinalDoorKey.SetActive(true);
			_DoorPuzzle.PerformCompleteActions();
		}
		else
		{
			_DoorPuzzle.OnWinningTransitionComplete += OnWinningTransitionComplete;
		}
		// Reading .material gives each renderer its own material instance, so the fades below
		// change only these two ghosts.
		armoireGhostMat = _GhostGirlPos1.transform.Find("GhostGirl").GetComponent<Renderer>().material;
		lookupGhostMat = _GhostAnimation.transform.Find("GhostGirl").GetComponent<Renderer>().material;
	}
	
	void StartScare()
	{
		StartCoroutine(Scare());
		_Flashlight.minFlickerSpeed = .6f;
		_Flashlight.maxFlickerSpeed = 1;
		scareTriggered = true;
		PersistentData.Instance.AddScaresSeen(_UniqueName);
	}

	IEnumerator Scare()
	{
		yield return new WaitForSeconds(_OpenBackDoor.clip.length + 3);

		_GhostCrying.Play();

		yield return new WaitForSeconds(2.0f);
		_GhostGirlPos1.SetActive(true);
		
		yield return new WaitForSeconds(3.5f);
		fadeGhost1 = true;
		
		yield return new WaitForSeconds(time);
		_GhostGirlPos1.SetActive(false);
		_Particles[0].transform.parent.gameObject.SetActive(true);
		particlesOn = true;

		_GhostCrying.Stop();
		_MothStinger.Play();
	}
	
	void OnWinningTransitionComplete(){
		// Delays StartScare by the door clip's length, and unsubscribes so a repeated transition
		// does not start it twice.
		Invoke("StartScare", _OpenBackDoor.clip.length);
		_DoorPuzzle.OnWinningTransitionComplete -= OnWinningTransitionComplete;
	}

	// Update is called once per frame
	void Update () {
		if(ghostLookOn)
		{

			// Time is counted only on frames where the target is visible, and looking away pauses
			// the count without resetting it, so 1.2 seconds of total viewing triggers the laugh.
			if(_GhostAnimation.GetComponent<LookCheckScare>().IsTargetVisible())
			{
				timer += Time.deltaTime;
				if(timer > time){
					_GhostAnimation.enabled = true;
					ghostLookOn = false;
					ghostAnimCheck = true;
					_NailsAudio.clip = _GhostLaughing ;
					_NailsAudio.loop = false;
					_NailsAudio.Play();
					timer = 0;
					time = .4f;
				}
			}
		}

		if(ghostAnimCheck)
		{
			timer +=Time.deltaTime;
			if(timer > time)
			{
				fadeGhost2 = true;
				ghostAnimCheck = false;
				timer = 0;
				time = .7f;
			}
		}

		if(fadeGhost2)
		{
			timer +=Time.deltaTime;
			// Alpha falls from 1 to 0 over time: with time 0.7, at timer 0.35 it is 0.5.
			lookupGhostMat.SetColor("_Color", new Color(.58f, .58f, .58f, 1-(timer/time)));
			if(timer > time)
			{
				_GhostAnimation.gameObject.SetActive(false);
				_StandingGhost.SetActive(true);
				fadeGhost3 = true;
				fadeGhost2 = false;
				_MothStinger.clip = _StandingGhostStinger;
				_MothStinger.loop = false;
				_MothStinger.Play();
				timer = 0;
			}
		}

		if(fadeGhost3)
		{
			timer +=Time.deltaTime;
			_StandingGhostFadeIn.material.SetColor("_Color", new Color(.59f, .59f, .59f, timer/time));
			if(timer > time)
			{
				_StandingGhost.SetActive(false);
				_Flashlight.ACTUALLYON();
				fadeGhost3 = false;
			}
		}

		if(scareTriggered)
		{
			if(fadeGhost1)
			{
				timer+= Time.deltaTime;
				// _Opac runs from 200 down to 0 over time: with time 2, at timer 1 it is 100.
				armoireGhostMat.SetFloat("_Opac", 200-((timer/time) * 200));
				if(timer > time)
				{
					fadeGhost1 = false;
					timer = 0;
				}
			}
			if(particlesOn)
			{
				timer +=Time.deltaTime;
				if(timer > time)
				{
					_FinalDoorKey.SetActive(true);
					for(int i = 0; i < _Particles.Length; i++)
					{
						_Particles[i].Stop();
					}
					timer = 0;
					particlesOn = false;
					scareTriggered = false;
					// Waits for the key pickup, and ContinueArmoireScare removes this handler once
					// it sees the key.
					GameInstance.Instance.HandleInventoryObjectAdded += ContinueArmoireScare;
				}
			}
		}
	}
	public void ContinueArmoireScare(string inInventoryItemName)
	{
		if(inInventoryItemName == finalKeyName)
		{
			GameInstance.Instance.HandleInventoryObjectAdded -= ContinueArmoireScare;
			ghostLookOn = true;
			timer = 0;
			time = 1.2f;
			_GhostAnimation.gameObject.SetActive(true);
			_FloorScratch.SetActive(true); 
			_NailsAudio.Play();
			_MothStinger.clip = _AmbienceSecondHalf;
			_MothStinger.loop = true;
			_MothStinger.volume = .6f;
			_MothStinger.Play();
			_Flashlight.flickerOn = true;
		}
	}
	/// <summary>
	/// Starts the look stage directly, skipping the inventory check and leaving timer and time
	/// unchanged, so the wait uses whatever values they hold.
	/// </summary>
	public void FakeScare()
	{
		_MothStinger.clip = _AmbienceSecondHalf;
		_MothStinger.loop = true;
		_MothStinger.volume = .6f;
		_MothStinger.Play();
		_GhostAnimation.gameObject.SetActive(true);
		_Flashlight.flickerOn = true;
		_FloorScratch.SetActive(true);
		_NailsAudio.Play();
		ghostLookOn = true;
	}
}
