/// <summary>
/// Canvas scale setting; Original, the first value, is the default.
/// </summary>
public enum CanvasScale
{
    Original,
    Extended
}
