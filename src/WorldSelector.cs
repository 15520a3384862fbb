/*
 * MonoBehaviour whose Start and Update bodies are both empty.
 */
using Game;
using UnityEngine;
using Utilities.Profile;

public class WorldSelector : MonoBehaviour
{
    private void Start()
    {

    }

    private void Update()
    {

    }
}
