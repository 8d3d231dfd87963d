// Stand-in for the Google VR controller: the state the host set for this frame ("Down"/"Up" flags last one frame).
using UnityEngine;

public enum GvrConnectionState
{
    Error,
    Disconnected,
    Scanning,
    Connecting,
    Connected
}

public static class GvrController
{
    /// <summary>
    /// Starts as Connected here with no connecting phase, whereas the real controller first has to
    /// connect.
    /// </summary>
    public static GvrConnectionState State { get; internal set; } = GvrConnectionState.Connected;
    public static Quaternion Orientation { get; internal set; } = Quaternion.identity;
    public static bool IsTouching { get; internal set; }
    public static bool TouchUp { get; internal set; }
    public static Vector2 TouchPos { get; internal set; }
    public static bool ClickButton { get; internal set; }
    public static bool ClickButtonDown { get; internal set; }
    public static bool ClickButtonUp { get; internal set; }
    public static bool AppButtonDown { get; internal set; }
    public static bool Recentered { get; internal set; }

    internal static void EndFrame()
    {
        TouchUp = false;
        ClickButtonDown = false;
        ClickButtonUp = false;
        AppButtonDown = false;
        Recentered = false;
    }

    internal static void Reset()
    {
        EndFrame();
        State = GvrConnectionState.Connected;
        Orientation = Quaternion.identity;
        IsTouching = false;
        TouchPos = Vector2.zero;
        ClickButton = false;
    }
}
