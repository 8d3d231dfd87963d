/// <summary>
/// Raised by ControllerSwipe through GameInstance.ControllerSwipeEvent.
/// </summary>
public enum SwipeType
{
    None,
    HorizontalPositive,
    HorizontalNegative,
    VertivalPositive,
    VerticalNegative
}
