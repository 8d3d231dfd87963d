/*
 * Spawns a prefab at Start unless PersistentData says this spawner was marked not to spawn, and
 * lets the spawned object record itself against this spawner. UpdateState with DontSpawn saves
 * that choice, so later loads skip the spawn.
 */
using UnityEngine;

public class ObjectStatePrefabSpawner : MonoBehaviour
{

    public enum State
    {
        NeedsToSpawn,
        DontSpawn
    }

    public State SpawnState;

    [SerializeField]
    private GameObject _ToSpawn;
    [SerializeField]
    private Transform _SubtitleLocation;
    public string UniqueName = string.Empty;

    private void Start()
    {
        if(PersistentData.Instance.ShouldPrefabSpawnerSpawn(this))
        {
            SpawnState = State.NeedsToSpawn;
        }
        else
        {
            SpawnState = State.DontSpawn;
        }

        if (SpawnState == State.NeedsToSpawn)
        {
            GameObject GO = Instantiate(_ToSpawn);
            // The prefab root must carry an IFromSpawner component so the object can report back
            // to this spawner.
            GO.GetComponent<IFromSpawner>().SetSpawnedFrom(this);
            GO.transform.parent = this.transform.parent;
            // The prefab's own local pose is reused under the spawner's parent.
            GO.transform.localPosition = _ToSpawn.transform.localPosition;
            GO.transform.localRotation = _ToSpawn.transform.localRotation;
        }
    }

    public void UpdateState(State inNewState)
    {
        SpawnState = inNewState;
        if(SpawnState == State.DontSpawn)
        {
            PersistentData.Instance.AddToDontSpawnList(this);
        }
    }

    public Transform SubtitleLocation { get { return _SubtitleLocation; } }

}
