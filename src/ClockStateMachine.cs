/*
 * Runs a clock's two animators and one machine audio source. EnableClock turns on the Activate
 * flags and plays the shadow transition sound once. SetClockState and HandleLockSolved play
 * one-shot sounds. While clockOn is set, Update switches to a looping tick-tock whenever the
 * source is silent, so tick-tock comes back after each one-shot sound.
 */
using UnityEngine;

public class ClockStateMachine : MonoBehaviour 
{
	public Animator 		clockAnim;
	public Animator 		glowClockAnim;
	public int 				clockState = 0;
	public bool 			clockOn = false;
	[SerializeField]
	private AudioSource			_ClockMachineAudioSource;
	[SerializeField]
	private AudioSource			_ChimeAudioSource;
	[SerializeField]
	private AudioClip			_TurnAroundChime;
	[SerializeField]
	private AudioClip			_ClockWindingSound;
	[SerializeField]
	private AudioClip			_TickTockSound;
	[SerializeField]
	private AudioClip			_ShadowTransition;

	void Start()
	{
		// Both animators start inactive, and the clock animator starts at puzzle state 0.
		clockAnim.SetBool("Activate",false);
		glowClockAnim.SetBool("Activate",false);
		clockAnim.SetInteger("PuzzleStateInt",0);
	}

	public void EnableClock()
	{
		clockOn = true;
		clockAnim.SetBool("Activate",true);
		glowClockAnim.SetBool("Activate",true);
		_ClockMachineAudioSource.clip = _ShadowTransition;
		_ClockMachineAudioSource.loop = false;
		_ClockMachineAudioSource.Play();
	}

	public void DisableClock()
	{
		clockOn = false;
		clockAnim.SetBool("Activate",false);
		glowClockAnim.SetBool("Activate",false);
		// Update does not restart the tick-tock here, because clockOn is false.
		_ClockMachineAudioSource.Stop();
	}

	public void SetClockState(int inClockState)
	{
		// The animator integer and the winding sound change together; tick-tock comes back once
		// the winding sound ends, if the clock is on.
		clockAnim.SetInteger("PuzzleStateInt",inClockState);
		_ClockMachineAudioSource.clip = _ClockWindingSound;
		_ClockMachineAudioSource.loop = false;
		_ClockMachineAudioSource.Play();
	}

	public void HandleLockSolved()
	{
		_ClockMachineAudioSource.clip = _TurnAroundChime;
		_ClockMachineAudioSource.loop = false;
		_ClockMachineAudioSource.Play();
	}

	void Update()
	{
		// Checked every frame, so any one-shot clip is followed by the looping tick-tock with no
		// call needed.
		if(clockOn && !_ClockMachineAudioSource.isPlaying)
		{
			_ClockMachineAudioSource.clip = _TickTockSound;
			_ClockMachineAudioSource.loop = true;
			_ClockMachineAudioSource.Play();
		}
	}
}
