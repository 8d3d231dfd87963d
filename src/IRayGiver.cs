using UnityEngine;

/// <summary>
/// A source of the pointing ray, such as the controller.
/// </summary>
public interface IRayGiver
{
    Ray GetRay();
}
