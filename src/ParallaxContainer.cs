/*
 * Streams randomly chosen parallax chunks under ParallaxParent with two-slot recycling. The front
 * chunk starts at GeneratePosZ, and the next always sits ChunkWidth ahead of it. When the front
 * passes DestroyPosZ, it is destroyed and a new chunk is placed ahead of the remaining one.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParallaxContainer : MonoBehaviour
{
    public Transform ParallaxParent;
    public List<ParallaxChunk> Chunks;

    private List<Transform> _parallaxChunks;

    private const int ChunkWidth = 50;
    private const float GeneratePosZ = 17.5f;
    /// <summary>
    /// Used only as the initial list capacity; the two-entry count comes from GenerateChunks.
    /// </summary>
    private const int ActiveChunks = 2; // Amont of chunks that generates and behind players back.
    private const float DestroyPosZ = -30.5f; // Position where chunks will destry.

    private void Start()
    {
        _parallaxChunks = new List<Transform>(ActiveChunks);
        GenerateChunks();
    }

    private void GenerateChunks()
    {
        var parallax = Instantiate(Chunks[Random.Range(0, Chunks.Count)].gameObject, ParallaxParent);
        _parallaxChunks.Add(parallax.transform);

        parallax.transform.localPosition = new Vector3(0, 0, GeneratePosZ);
        parallax.transform.localEulerAngles = Vector3.zero;
        GenerateNext();
    }

    private void GenerateNext()
    {
        var parallax = Instantiate(Chunks[Random.Range(0, Chunks.Count)].gameObject, ParallaxParent);
        _parallaxChunks.Add(parallax.transform);

        parallax.transform.localEulerAngles = Vector3.zero;
        // Placed relative to entry 0, so this needs the first chunk already added.
        parallax.transform.localPosition = _parallaxChunks[0].localPosition + new Vector3(0, 0, ChunkWidth);
    }

    // Update is called once per frame
    void Update()
    {
        // Requires two entries, which Start ensures before the first Update.
        _parallaxChunks[1].localPosition = _parallaxChunks[0].localPosition + new Vector3(0, 0, ChunkWidth);
        // The front chunk is removed by index whichever entry matched. break stops the enumeration
        // right after the list changes. A front at z -31 is replaced by a chunk placed 50 ahead of
        // the former second.
        foreach (var parallax in _parallaxChunks)
        {
            if (parallax.localPosition.z > DestroyPosZ) continue;
            _parallaxChunks.RemoveAt(0);
            Destroy(parallax.gameObject);
            GenerateNext();
            break;
        }
    }
}
