/*
 * A named sound clip with a loop flag and a volume that defaults to 1.
 */
using System;
using UnityEngine;

[Serializable]
public class GameSound
{
    public string Name;
    public AudioClip Clip;
    public bool Loop;
    public float Volume = 1f;
}
