/*
 * Plays a random clip from the array on the attached AudioSource, waiting a random time between
 * the two range values before each play.
 */
using UnityEngine;

public class PropRandomSFX : MonoBehaviour {

	[SerializeField]
	private AudioClip[] _SFXArray;
	private AudioSource _PropAudio;

	[SerializeField]
	private float _UpperRange = 30f;
	[SerializeField]
	private float _LowerRange = 120f;
	private float timer = 0;
	private float time;

	void Start () {
		_PropAudio = GetComponent<AudioSource>();

		time = Random.Range(_LowerRange, _UpperRange);
	}
	
	void Update () {
		timer += Time.deltaTime;

		if(timer > time)
		{
			timer = 0;
			time = Random.Range(_LowerRange, _UpperRange);

			// Integer Random.Range excludes its upper bound, keeping the index inside the array.
			_PropAudio.clip = _SFXArray[Random.Range(0, _SFXArray.Length)];

			_PropAudio.Play();
		}
	}
}
