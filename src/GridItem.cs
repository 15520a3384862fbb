using System;
using UnityEngine;

/// <summary>
/// One cell of a chunk grid: what stands there, at lane x (0–2) and row y (0–9).
/// </summary>
[Serializable]
public struct GridItem
{
    public ObjectType Type;
    public Vector2Int Position;
}
