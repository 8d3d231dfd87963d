/// <summary>
/// Follows a SelectableObject's transition: 0 at rest, 1 in use.
/// </summary>
public interface ILerpReciever
{
    void HandleLerp(float inValue);
}
