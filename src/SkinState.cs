/// <summary>
/// A car skin's state; the int values are the car entries of the player's profile.
/// </summary>
public enum SkinState
{
    Closed = 0,
    Opened = 1,
    Selected = 2
}
