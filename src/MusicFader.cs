/*
 * Crossfades room ambience between two AudioSources and registers itself on GameInstance in Awake,
 * so other code can call PlayMusic. Each frame it compares the player's current waypoint room with
 * the last one. On a room change, or when the doll scare is first seen, it picks a clip; the
 * bedroom and bathroom stay silent until their scares have been seen. PlayMusic fades the playing
 * source down and the other one up, swapping _CurrentPlayingIndex, or fades everything out when
 * given null.
 */
using System.Collections;
using UnityEngine;

public class MusicFader : MonoBehaviour
{
    public System.Action OnFadeUpCompleted;
    public System.Action OnFadeDownCompleted;

    //0: Bedroom, 1: Hallway, 2: Bathroom
    [SerializeField]
    private AudioClip[] RoomAmbiences;
    /// <summary>
    /// Last room acted on; NewRoomCheck runs only when this differs from the player's room.
    /// </summary>
    private Waypoint.Room currentRoom;
    private bool dollScareDone = false;
    /// <summary>
    /// Read only at Start, so seeing the bathroom scare later changes nothing here until the next
    /// load.
    /// </summary>
    private bool bathroomScareDone = false;

    /// <summary>
    /// A value of -1 means nothing is playing; otherwise 0 or 1 indexes _AudioSources.
    /// </summary>
    [SerializeField]
    private int _CurrentPlayingIndex = -1;
    [SerializeField]
    private AudioSource[] _AudioSources = new AudioSource[2];
    [SerializeField]
    private float _FadeTime = 1.0f;

    private void Awake()
    {
        GameInstance.Instance.MusicFader = this;
    }

    private void Start()
    {
        dollScareDone = PersistentData.Instance.GetScareSeen("DollOnBedScare");
        bathroomScareDone = PersistentData.Instance.GetScareSeen("BathroomScare");
        currentRoom = GameInstance.Instance.CurrentPlayer.CurrentWaypoint.OwnerRoom;
        NewRoomCheck();
    }

    private void Update()
    {
        if (!dollScareDone)
        {
            if (PersistentData.Instance.GetScareSeen("DollOnBedScare"))
            {
                currentRoom = GameInstance.Instance.CurrentPlayer.CurrentWaypoint.OwnerRoom;
                dollScareDone = true;
                NewRoomCheck();
            }
        }
        if (GameInstance.Instance.CurrentPlayer.CurrentWaypoint.OwnerRoom != currentRoom)
        {
            currentRoom = GameInstance.Instance.CurrentPlayer.CurrentWaypoint.OwnerRoom;
            NewRoomCheck();
        }
    }

    void NewRoomCheck()
    {
        switch (currentRoom)
        {
            case Waypoint.Room.Bedroom:
                if (dollScareDone)
                {
                    PlayMusic(RoomAmbiences[0]);
                }
                else
                {
                    PlayMusic(null);
                }
                break;
            case Waypoint.Room.Hallway:
                PlayMusic(RoomAmbiences[1]);
                break;
            case Waypoint.Room.Bathroom:
                if (bathroomScareDone)
                {
                    PlayMusic(RoomAmbiences[2]);
                }
                else
                {
                    PlayMusic(null);
                }
                break;
            default:
                PlayMusic(null);
                break;
        }
    }

    //Play the AudioClip passed in
    public void PlayMusic(AudioClip inMusicClip)
    {
        //If we passed in music
        if(inMusicClip)
        {
            //We're not already playing music, so play first source
            if(_CurrentPlayingIndex < 0)
            {
                _AudioSources[0].clip = inMusicClip;
                _CurrentPlayingIndex = 0;
                StartCoroutine(FadeUp(_AudioSources[0]));
            }
            else
            {
                // Example: with source 0 playing, source 0 fades down while the new clip fades up
                // on source 1, and the index becomes 1.
                int nextSourceIndex = (_CurrentPlayingIndex == 0) ? 1 : 0;
                StartCoroutine(FadeDown(_AudioSources[_CurrentPlayingIndex]));
                _AudioSources[nextSourceIndex].clip = inMusicClip;
                StartCoroutine(FadeUp(_AudioSources[nextSourceIndex]));
                _CurrentPlayingIndex = nextSourceIndex;
            }
        }
        //If we didn't pass anything in, just turn off our playing music
        else
        {
            // A null clip with nothing playing does nothing.
            if(_CurrentPlayingIndex > -1)
            {
                StartCoroutine(FadeDown(_AudioSources[_CurrentPlayingIndex]));
                _CurrentPlayingIndex = -1;
            }
        }
    }

    private IEnumerator FadeDown(AudioSource inAudioSource)
    {
        float vol = 1.0f;
        // Drops in steps of 0.1 every 0.1 seconds, roughly one second from full to silent.
        while (vol >= 0.0f)
        {
            inAudioSource.volume = vol;
            yield return new WaitForSeconds(0.1f);
            // A fade-up started on this source since then takes it over.
            if (_CurrentPlayingIndex > -1 && _AudioSources[_CurrentPlayingIndex] == inAudioSource)
            {
                yield break;
            }
            vol -= 0.1f;
        }
        // The source is stopped only after the volume reaches zero; an early exit leaves it
        // playing.
        inAudioSource.Stop();
        if(OnFadeDownCompleted != null)
        {
            OnFadeDownCompleted();
        }
    }

    private IEnumerator FadeUp(AudioSource inAudioSource)
    {
        // Playback starts at volume 0 and rises in the same 0.1 steps, then is set to exactly 1 to
        // cover float drift.
        inAudioSource.Play();
        float vol = 0.0f;
        while (vol <= 1.0f)
        {
            inAudioSource.volume = vol;
            yield return new WaitForSeconds(0.1f);
            vol += 0.1f;
        }
        inAudioSource.volume = 1.0f;
        if (OnFadeUpCompleted != null)
        {
            OnFadeUpCompleted();
        }
    }
}
