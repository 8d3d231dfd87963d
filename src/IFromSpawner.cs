/// <summary>
/// A spawned prefab that reports back to the ObjectStatePrefabSpawner that made it.
/// </summary>
public interface IFromSpawner
{
    void SetSpawnedFrom(ObjectStatePrefabSpawner inSpawner);
}
