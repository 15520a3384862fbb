/// <summary>
/// An obstacle that moves by itself: Setup places it when spawned, Stop halts it.
/// </summary>
public interface IMovedObstacle
{
    void Setup();
    void Stop();
}
