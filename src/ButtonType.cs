/// <summary>
/// Menu tabs; UIManager.Show receives the int value.
/// </summary>
public enum ButtonType
{
    Shop,
    Settings,
    Skins,
    Leaderboard,
    OtherGames
}
