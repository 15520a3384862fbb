/*
 * Environment chunk that fills each EnvironmentPoints slot with a random prop from the current
 * GameWorld. While the game is playing it slides itself back along its forward axis, at the game
 * speed divided by Divider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ParallaxChunk : MonoBehaviour
{
    public Transform[] EnvironmentPoints;
    private static GameObject[] _environmentObjects;

    public float Divider;

    private static WorldGenerator _worldGenerator;

    private void Awake()
    {
        // The cache is shared by all chunks. Unity's overloaded null check treats a destroyed
        // WorldGenerator as null, so a new scene's generator is found again.
        if (_worldGenerator == null)
        {
            _worldGenerator = FindObjectOfType<WorldGenerator>();
            _environmentObjects = _worldGenerator.World.Environment;
        }
    }

    private void Start()
    {
        StartCoroutine(GenerateEnvironment());
    }

    /// <summary>
    /// Spawns one prop per frame to spread the instantiation cost.
    /// </summary>
    private IEnumerator GenerateEnvironment()
    {
        foreach (var point in EnvironmentPoints)
        {
            var environment = Instantiate(_environmentObjects[Random.Range(0, _environmentObjects.Length)], point);
            environment.transform.localPosition = Vector3.zero;

            yield return null;
        }
    }

    private void Update()
    {
        if (!PlayerController.IsPlaying) return;

        // Step = (Speed + AirplaneBoost while boosting, else Speed) * deltaTime / Divider. With
        // Speed 10, Divider 2 and 60 fps, that is about 0.083 per frame. Divider must be non-zero.
        transform.localPosition -= (GameMovement.Boost ? transform.forward * (GameMovement.Speed + GameMovement.AirplaneBoost) * Time.deltaTime : transform.forward * GameMovement.Speed * Time.deltaTime) / Divider;
        // Keeps only Z, pinning the chunk to the local X/Y origin.
        transform.localPosition = new Vector3(0, 0, transform.localPosition.z);
    }
}
