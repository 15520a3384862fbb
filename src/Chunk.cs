/*
 * Turns the GridItems layout into empty placement objects on a 3-by-10 grid under this chunk and
 * sorts them into four lists by item type. It then hands those lists to the ChunkFiller on the
 * same object, which spawns the content. Awake fills the coordinate tables before GeneratePoints
 * reads them, so that order matters.
 */
using UnityEngine;

public class Chunk : MonoBehaviour
{
    public const int GRID_X = 3;
    public const int GRID_Z = 10;

    private const float _chunkLength = 50f;

    private void Awake()
    {
        // Holds three lane X offsets, and a grid position's x value picks one of them.
        _xPos = new float[] { -1.25f, 0f, 1.25f};
        // Holds ten rows 5 units apart from -22 to 23. For example, a GridItem at (2, 0) lands at
        // local (1.25, 0, -22).
        _zPos = new float[] { -22f, -17f, -12f, -7f, -2f, 3f, 8f, 13f, 18f, 23f};

        GeneratePoints();
    }

    private void GeneratePoints()
    {
        _coins = new System.Collections.Generic.List<Transform>();
        _obstacles = new System.Collections.Generic.List<Transform>();
        _powerUps = new System.Collections.Generic.List<Transform>();
        _movedObstacles = new System.Collections.Generic.List<Transform>();
        // Reads exactly GRID_X * GRID_Z = 30 entries, so GridItems must hold at least 30 items.
        for (int i = 0; i < GRID_X * GRID_Z; ++i)
        {
            GameObject newObject = null;
            // Any type other than the four handled leaves newObject null, and that cell gets no
            // placement.
            switch (GridItems[i].Type)
            {
                case ObjectType.MovedObstacle:
                    {
                        newObject = new GameObject("[GameplayElelment]MovedObstcle_Placement");
                        _movedObstacles.Add(newObject.transform);
                        break;
                    }
                case ObjectType.Coins:
                    {
                        newObject = new GameObject("[GameplayElelment]Coins_Placement");
                        _coins.Add(newObject.transform);
                        break;
                    }
                case ObjectType.Obstacle:
                    {
                        newObject = new GameObject("[GameplayElelment]Obstacle_Placement");
                        _obstacles.Add(newObject.transform);
                        break;
                    }
                case ObjectType.PowerUp:
                    {
                        newObject = new GameObject("[GameplayElelment]Powerup_Placement");
                        _powerUps.Add(newObject.transform);
                        break;
                    }
            }

            if (newObject != null)
            {
                // Parents the object first, so the local position below is relative to the chunk.
                newObject.transform.SetParent(transform);
                Vector2Int position = GridItems[i].Position;
                // Position.x must be 0 to 2 and Position.y must be 0 to 9 to index the tables.
                newObject.transform.localPosition = new Vector3(_xPos[position.x], 0, _zPos[position.y]);
            }
        }

        // Needs a ChunkFiller on the same GameObject. The arrays are passed in obstacle, coin,
        // power-up, moved-obstacle order.
        GetComponent<ChunkFiller>()
            .Generate(_obstacles.ToArray(), _coins.ToArray(), _powerUps.ToArray(), _movedObstacles.ToArray());
    }

    public GridItem[] GridItems;

    private float[] _xPos;
    private float[] _zPos;
    private System.Collections.Generic.List<Transform> _coins;
    private System.Collections.Generic.List<Transform> _obstacles;
    private System.Collections.Generic.List<Transform> _powerUps;
    private System.Collections.Generic.List<Transform> _movedObstacles;
}
