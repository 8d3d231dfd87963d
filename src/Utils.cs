/// <summary>
/// Grid helpers.
/// </summary>
public static class Utils
{
    /// <summary>
    /// Row-major: (x, y) on a grid width wide.
    /// </summary>
    public static int ConvertXYTo1DIndex(int inX, int inY, int inWidth)
    {
        return inY * inWidth + inX;
    }
}
