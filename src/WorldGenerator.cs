/*
 * Applies the selected GameWorld's sky sprite and ground material on Awake. ParallaxChunk reads
 * this component's World.Environment props.
 */
using Game;
using UnityEngine;

public class WorldGenerator : MonoBehaviour
{
    public SpriteRenderer BackgroundSky;
    public MeshRenderer Ground;
    public GameWorld World;

    private void Awake()
    {
        BackgroundSky.sprite = World.Sky;
        Ground.material = World.Earth;
    }
}
