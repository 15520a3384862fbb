using System;

/// <summary>
/// One level layout as stored in its JSON file: the grid cells of a chunk and its hardness.
/// </summary>
[Serializable]
public class LevelData
{
    public GridItem[] GridItems;
    public Hardness Level;
}
