/*
 * Spawns obstacles, coin rows, power-ups and moving obstacles at the placement points a Chunk
 * passes in. Each kind has its own coroutine, which handles one point per frame. The first filler
 * to wake caches the prefab references from the WorldGenerator's World in static fields, and later
 * fillers share them. A static flag lets at most one existing filler spawn power-ups; the flag is
 * cleared when that filler is destroyed. Update polls the static IsAirplaneMode flag, and each
 * change slides this chunk's coins up to height 2.5 or down to 0.5.
 */
using System.Collections;
using PowerUps;
using UnityEngine;

/// <summary>
/// Bundles the four point arrays for one chunk by reference.
/// </summary>
internal struct FillerTransformData
{
    public readonly Transform[] Obstacle_Points;
    public readonly Transform[] Coins_Points;
    public readonly Transform[] PowerUp_Points;
    public readonly Transform[] MoveObstacles_Points;

    public FillerTransformData(Transform[] obstaclePoints, Transform[] coinsPoints, Transform[] powerUpPoints, Transform[] moveObstaclesPoints)
    {
        Obstacle_Points = obstaclePoints;
        Coins_Points = coinsPoints;
        PowerUp_Points = powerUpPoints;
        MoveObstacles_Points = moveObstaclesPoints;
    }
}

public class ChunkFiller : MonoBehaviour
{
    /// <summary>
    /// Shared by all fillers; true while some existing filler holds the power-up slot.
    /// </summary>
    private static bool _isContainsPowerUp;
    private FillerTransformData _data;

    /// <summary>
    /// Static cache. Because of the null check in Awake, only the first filler looks up the
    /// generator and the prefabs.
    /// </summary>
    private static WorldGenerator _worldGenerator;
    
    private static GameObject[] _obstacleObjects;
    private static GameObject[] _movedObstacleObjects;
    private static GameObject _coin;
    private static GameObject[] _powerUps;

    private PowerUpManager _powerUpManager;
    /// <summary>
    /// Records that this filler claimed the static power-up slot, so only this filler releases it
    /// on destroy.
    /// </summary>
    private bool _containsPowerUp;
    /// <summary>
    /// The airplane state last applied to the coins. It starts false, matching the ground height
    /// coins get when airplane mode is off.
    /// </summary>
    private bool _currentCoinState;

    public static bool IsAirplaneMode = false;

    private Hardness _hardness;

    public MeshRenderer Road;
    /// <summary>
    /// Inclusive minimum and maximum coins per coin point, truncated to ints.
    /// </summary>
    public Vector2 CoinsCountRange;

    private bool _isHardnessSet = false;

    /// <summary>
    /// Must be called before power-ups can spawn, because GeneratePowerUp waits on the flag set
    /// here.
    /// </summary>
    public void SetHardness(Hardness hardness)
    {
        _hardness = hardness;
        _isHardnessSet = true;
    }

    private void Awake()
    {
        if (_worldGenerator == null)
        {
            _worldGenerator = FindObjectOfType<WorldGenerator>();
            _obstacleObjects = _worldGenerator.World.Obstacles;
            _movedObstacleObjects = _worldGenerator.World.MovedObjects;
            _coin = _worldGenerator.World.Coin;
            _powerUps = _worldGenerator.World.PowerUps;
        }
        _powerUpManager = FindObjectOfType<PowerUpManager>();
    }

    /// <summary>
    /// Called from Chunk.Awake on the same object. Applies the world's road material, then starts
    /// only the coroutines whose point arrays are non-empty.
    /// </summary>
    public void Generate(Transform[] obstacles, Transform[] coins, Transform[] powerups, Transform[] movedObstacles)
    {
        _data = new FillerTransformData(obstacles, coins, powerups, movedObstacles);

        Road.material = _worldGenerator.World.Road;
        // Claims the static slot only if no other filler holds it. Later chunks skip power-ups
        // until the claiming chunk is destroyed.
        if (_data.PowerUp_Points.Length != 0 && _isContainsPowerUp != true)
        {
            _containsPowerUp = true;
            StartCoroutine(GeneratePowerUp());
            _isContainsPowerUp = true;
        }
        if (_data.MoveObstacles_Points.Length != 0)
            StartCoroutine(GenerateMovedObstacle());

        if (_data.Coins_Points.Length != 0)
            StartCoroutine(GenerateCoins());
        if (_data.Obstacle_Points.Length != 0)
            StartCoroutine(GenerateObstacles());
    }

    private void Update()
    {
        // Each branch fires once per change of the flag, because _currentCoinState is updated
        // right away.
        if (IsAirplaneMode && _currentCoinState != IsAirplaneMode)
        {
            _currentCoinState = IsAirplaneMode;
            StartCoroutine(ChangeCoinPositionUp());
        }
        if (!IsAirplaneMode && _currentCoinState != IsAirplaneMode)
        {
            _currentCoinState = IsAirplaneMode;
            StartCoroutine(ChangeCoinPositionDown());
        }
    }

    /// <summary>
    /// Iterating a point Transform visits its child coins. Each coin is lerped from its current
    /// position toward ground height. The blend factor grows by 3 per second, so coins ease in over
    /// about a third of a second.
    /// </summary>
    private IEnumerator ChangeCoinPositionDown()
    {
        float timer = 0;
        while (timer < 1)
        {
            foreach (Transform point in _data.Coins_Points)
            {
                foreach (Transform coin in point)
                {
                    coin.localPosition =
                        Vector3.Lerp(coin.localPosition, new Vector3(0, 0.5f, coin.transform.localPosition.z), timer);
                }
            }

            timer += Time.deltaTime * 3;
            yield return null;
        }
    }

    /// <summary>
    /// Same as the downward move, but the target height is 2.5.
    /// </summary>
    private IEnumerator ChangeCoinPositionUp()
    {
        float timer = 0;
        while (timer < 1)
        {
            foreach (Transform point in _data.Coins_Points)
            {
                foreach (Transform coin in point)
                {
                    coin.localPosition =
                        Vector3.Lerp(coin.localPosition, new Vector3(0, 2.5f, coin.transform.localPosition.z), timer);
                }
            }

            timer += Time.deltaTime * 3;
            yield return null;
        }
    }

    private void OnDestroy()
    {
        if (_containsPowerUp == true)
            _isContainsPowerUp = false;
    }

    private IEnumerator GeneratePowerUp()
    {
        // Suspends until SetHardness has run.
        yield return new WaitUntil(() => _isHardnessSet);
        for (int i = 0; i < _data.PowerUp_Points.Length; i++)
        {
            if(UnityEngine.Random.value > 0)
                if (_powerUpManager.IsSomethingActive() == false)
                {
                    // Placement happens only when the manager reports no power-up active. The
                    // index is 0 to 2. On Easy or default hardness, a roll of 1 becomes 0 or 2
                    // with equal odds, so index 1 never appears there. PowerUps needs at least
                    // three entries.
                    var random = Random.Range(0, 3);
                    if (_hardness == Hardness.Easy || _hardness == default(Hardness))
                    {
                        if(random == 1)
                        {
                            random = Random.value > 0.5f ? 0 : 2;
                        }
                    }
                    // Parents the power-up to the point without keeping world position, then lifts
                    // it one unit.
                    GameObject powerUp = Instantiate(_powerUps[random], _data.PowerUp_Points[i], false);
                    powerUp.transform.localPosition = new Vector3(0, 1f, 0);
                   
                }
        }
    }

    private IEnumerator GenerateMovedObstacle()
    {
        foreach (var movedPoint in _data.MoveObstacles_Points)
        {

            // The thresholds split Random.value into thirds: 0.33 or less gives 0, 0.66 or less
            // gives 1, and anything else gives 2. For example, 0.5 picks index 1. MovedObjects
            // needs at least three prefabs.
            int random = 0;
            var randomValue = Random.value;
            if (randomValue <= 0.33f)
                random = 0;
            else if (randomValue <= 0.66f)
                random = 1;
            else if (randomValue <= 1)
                random = 2;

            GameObject obstacle = Instantiate(_movedObstacleObjects[random], movedPoint, false);
            var obst = obstacle.GetComponent<IMovedObstacle>();
            // Prefabs without an IMovedObstacle component are left as spawned.
            obst?.Setup();
            yield return null;
        }
    }

    private IEnumerator GenerateCoins()
    {
        // The int Range maximum is exclusive, hence the +1, so a range of (3, 5) gives 3, 4 or 5.
        // The same count is used for every coin point in this chunk.
        int count = UnityEngine.Random.Range((int) CoinsCountRange.x, (int) CoinsCountRange.y + 1);
        for (int i = 0; i < _data.Coins_Points.Length; i++)
        {
            for (int a = 0; a < count; a++)
            {
                GameObject coin = Instantiate(_coin, _data.Coins_Points[i], false);
                // Coins line up one unit apart along local Z, at the height that matches the
                // current airplane state.
                coin.transform.localPosition = IsAirplaneMode ? new Vector3(0,2.5f, a) : new Vector3(0,0.5f, a);
            }
            yield return null;
        }
    }

    private IEnumerator GenerateObstacles()
    {
        foreach (Transform t in _data.Obstacle_Points)
        {
            // Picks any obstacle prefab with equal odds.
            Instantiate(_obstacleObjects[Random.Range(0, _obstacleObjects.Length)], t, false);
            yield return null;
        }
    }
}
