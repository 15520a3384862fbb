/*
 * Streams level chunks and matching environment chunks along local Z under ChunkParent, keeping
 * two of each: the front one and one exactly ChunkWidth ahead. Update re-chains the second to the
 * first each frame. Once the front passes DestroyPosZ, Update destroys it and spawns a replacement
 * ahead. Level chunk indices come from GeneratorBehaviour, whose speed-up signal starts
 * GameMovement.UpdateSpeed. The static IsTurnOffNext flag swaps the next level chunk for a random
 * TurnOffChunks prefab. A player whose high score is 0 starts with the tutorial chunk.
 */
using System.Collections.Generic;
using ChunkSystem;
using Utilities.Profile;
using UnityEngine;
using Random = UnityEngine.Random;

public class ChunkGenerator : MonoBehaviour
{
    /// <summary>
    /// Candidate level chunks; GeneratorBehaviour clamps indices to Count - 1, so the list needs at
    /// least one entry.
    /// </summary>
    [HideInInspector] public List<ChunkData> Chunks;
    public ChunkData TutorialChunk;
    public List<ParallaxChunk> EnvironmentChunk;
    public Transform ChunkParent;

    private GeneratorBehaviour _behaviour;
    private const int ChunkWidth = 50;
    private const float GeneratePosZ = 17.5f;
    private const int ActiveChunks = 2; // Amont of chunks that generates and behind players back.
    private const float DestroyPosZ = -30.5f; // Position where chunks will destry.
    private List<Transform> _chunksTransforms;
    private List<Transform> _environmentTransforms;
    private bool _speedUp;
    public AnimationCurve Hardness;
    public AnimationCurve Indexes;

    public GameObject[] TurnOffChunks; // Array with turn off chunks. One of this need to be generate every time when player will take power up "TurnOff".
    /// <summary>
    /// Static, so any code can request a turn-off chunk. GenerateNext clears it after placing
    /// exactly one.
    /// </summary>
    public static bool IsTurnOffNext; // Condition is it needed generate next chunk turn off or not.

    private void Awake()
    {
        _behaviour = new GeneratorBehaviour();
        _environmentTransforms = new List<Transform>(ActiveChunks);
        _chunksTransforms = new List<Transform>(ActiveChunks);

        // Requires PlayerProfile.Player to be loaded before this Awake.
        if (PlayerProfile.Player.HighScore == 0)
        {
            GenerateTutorialChunk();
        }
        else
        {
            GenerateStartupChunks();
        }
    }

    /// <summary>
    /// Generates tutorial chunk for new users with 0 high score.
    /// </summary>
    private void GenerateTutorialChunk()
    {
        var chunk = Instantiate(TutorialChunk.ChunkObject, ChunkParent, true);
        var environmentChunk = Instantiate(EnvironmentChunk[Random.Range(0, EnvironmentChunk.Count)].gameObject, ChunkParent, true);
        _environmentTransforms.Add(environmentChunk.transform);
        _chunksTransforms.Add(chunk.transform);

        environmentChunk.transform.localEulerAngles = Vector3.zero;
        environmentChunk.transform.localPosition = new Vector3(0, 0, GeneratePosZ);

        chunk.transform.localEulerAngles = Vector3.zero;
        chunk.transform.localPosition = new Vector3(0, 0, GeneratePosZ);

        // GenerateNext places relative to _chunksTransforms[0], so the front chunk must be added
        // first. Afterwards both lists hold two entries, which Update needs for index 1.
        GenerateNext();
        GenerateNextNear();
    }

    /// <summary>
    /// Generates initial chunks when game started.
    /// </summary>
    private void GenerateStartupChunks()
    {
        // On a fresh GeneratorBehaviour the first call returns 0, because its hardness history is
        // empty, so startup always begins with Chunks[0].
        var nextIndex = _behaviour.GetNextChunkIndex(Chunks.Count, out _speedUp);
        var chunk = Instantiate(Chunks[nextIndex].ChunkObject, ChunkParent, true);
        chunk.GetComponent<ChunkFiller>().SetHardness(Chunks[nextIndex].Level);

        // The environment is indexed by the same chunk index rather than chosen at random, so
        // EnvironmentChunk must have an entry at that index.
        var environment = Instantiate(EnvironmentChunk[nextIndex].gameObject, ChunkParent, true);
        _environmentTransforms.Add(environment.transform);
        _chunksTransforms.Add(chunk.transform);

        environment.transform.localEulerAngles = Vector3.zero;
        environment.transform.localPosition = new Vector3(0, 0, GeneratePosZ);

        chunk.transform.localEulerAngles = Vector3.zero;
        chunk.transform.localPosition = new Vector3(0, 0, GeneratePosZ);

        GenerateNext();
        GenerateNextNear();
    }

    /// <summary>
    /// Generate next near chunk.
    /// </summary>
    private void GenerateNextNear()
    {
        var environment = Instantiate(EnvironmentChunk[Random.Range(0, EnvironmentChunk.Count)].gameObject, ChunkParent, true);
        _environmentTransforms.Add(environment.transform);

        environment.transform.localEulerAngles = Vector3.zero;
        // The new environment is placed ChunkWidth ahead of the current front entry.
        environment.transform.localPosition = _environmentTransforms[0].localPosition + new Vector3(0, 0, ChunkWidth);
    }

    /// <summary>
    /// Generates next chunk with hardness difficulty or turn off easy chunks in case how user take "TurnOff" power up.
    /// </summary>
    private void GenerateNext()
    {
        // A turn-off chunk bypasses GeneratorBehaviour, so it adds nothing to the hardness history
        // and cannot trigger a speed-up.
        if (IsTurnOffNext)
        {
            int nextIndex = Random.Range(0, TurnOffChunks.Length);
            GameObject chunk = Instantiate(TurnOffChunks[nextIndex], ChunkParent, true);

            _chunksTransforms.Add(chunk.transform);

            chunk.transform.localEulerAngles = Vector3.zero;
            chunk.transform.localPosition = _chunksTransforms[0].localPosition + new Vector3(0, 0, ChunkWidth);
            IsTurnOffNext = false;
        }
        else
        {
            var nextIndex = _behaviour.GetNextChunkIndex(Chunks.Count, out _speedUp);
            var chunk = Instantiate(Chunks[nextIndex].ChunkObject, ChunkParent, true);
            chunk.GetComponent<ChunkFiller>().SetHardness(Chunks[nextIndex].Level);
            _chunksTransforms.Add(chunk.transform);

            chunk.transform.localEulerAngles = Vector3.zero;
            chunk.transform.localPosition = _chunksTransforms[0].localPosition + new Vector3(0, 0, ChunkWidth);

            // The flag is cleared before the coroutine starts, so each signal from
            // GeneratorBehaviour produces one speed update.
            if(_speedUp)
            {
                _speedUp = false;
                StartCoroutine(GameMovement.UpdateSpeed());
            }
        }
    }

    /// <summary>
    /// Every update generates and destroys behind chunks.
    /// </summary>
    private void Update()
    {
        // Re-chaining keeps spacing at exactly ChunkWidth no matter how the pieces drift. It
        // assumes two entries are present.
        _environmentTransforms[1].localPosition = _environmentTransforms[0].localPosition + new Vector3(0, 0, ChunkWidth);
        // Only the front entry is expected to pass DestroyPosZ, and index 0 is removed whichever
        // element matched. The return leaves the foreach right after the list changes, which a
        // List enumerator would reject on its next step. It also skips the level chunk pass for
        // this frame. For example, a front at z -31 is destroyed and a new piece goes 50 ahead of
        // the former second.
        foreach (var chunk in _environmentTransforms)
        {
            if (chunk.localPosition.z > DestroyPosZ) continue;
            _environmentTransforms.RemoveAt(0);
            Destroy(chunk.gameObject);
            GenerateNextNear();
            return;
        }

        _chunksTransforms[1].localPosition = _chunksTransforms[0].localPosition + new Vector3(0, 0, ChunkWidth);
        // Same recycling for level chunks; break ends the enumeration right after the list is
        // modified.
        foreach (var chunk in _chunksTransforms)
        {
            if (chunk.localPosition.z > DestroyPosZ) continue;
            _chunksTransforms.RemoveAt(0);
            Destroy(chunk.gameObject);
            GenerateNext();
            break;
        }
    }
}
