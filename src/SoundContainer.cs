/*
 * Asset holding the GameSound entries that AudioController searches by Name.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Game Sounds", menuName = "Sounds/Create Sound Container", order = 1)]
public class SoundContainer : ScriptableObject
{
    public GameSound[] Sounds;
}
