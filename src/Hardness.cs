/// <summary>
/// Chunk difficulty; the first value is the unset default.
/// </summary>
public enum Hardness
{
    None,
    Easy,
    Medium,
    Hard
}
