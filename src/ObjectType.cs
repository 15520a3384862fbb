/// <summary>
/// What stands in a GridItem cell; None is the default value.
/// </summary>
public enum ObjectType
{
    None,
    Obstacle,
    Coins,
    PowerUp,
    MovedObstacle
}
