/*
 * Asset holding a list of positions for the magnet power-up.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MagnetPositions")]
public class MagnetPositionMapping : ScriptableObject
{
    public Vector3[] Positions;
}
