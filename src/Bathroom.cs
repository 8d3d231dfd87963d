/*
 * Restores the bathroom's post-scare state on load. Once story progress reaches
 * SecondInterrogationComplete or later, it opens the curtain, swaps the pre- and post-scare
 * waypoints and enables the tub piece spawner. It also plays the post-scare shower audio and the
 * curtain sound, shows the toilet chain and destroys the scare object. Before that stage, Start
 * changes nothing.
 */
using UnityEngine;

public class Bathroom : MonoBehaviour
{
    [SerializeField] private GameObject _OpenCurtain;
    [SerializeField] private GameObject _FullCurtain;
    [SerializeField] private Waypoint _PreScareWaypoint;
    [SerializeField] private Waypoint _PostScareWaypoint;
    [SerializeField] private ObjectStatePrefabSpawner _MosiacTubPieceSpawner;
    [SerializeField] private AudioSource _ShowerAudio;
    [SerializeField] private AudioClip _PostScareBathroomAudio;
    [SerializeField] private GameObject _ToiletChain;
    [SerializeField] private AudioSource _ShowerCurtainOpenSound;
    [SerializeField] private GameObject _ShowerScareObject;

    private void Start()
    {
        // CompareTo on the enum orders stages by their underlying value, so any stage with a
        // higher value also takes this branch.
        if(PersistentData.Instance.StoryProgress.CompareTo(LinearStoryProgress.SecondInterrogationComplete) >= 0)
        {
            _OpenCurtain.SetActive(true);
            _FullCurtain.SetActive(false);
            _PreScareWaypoint.IsEnabled = false;
            _PostScareWaypoint.IsEnabled = true;
            _MosiacTubPieceSpawner.gameObject.SetActive(true);
            _ShowerAudio.clip = _PostScareBathroomAudio;
            _ShowerAudio.Play();
            _ToiletChain.SetActive(true);
            _ShowerCurtainOpenSound.Play();
            Destroy(_ShowerScareObject);
        }
    }

    void Update()
    {

    }
}
