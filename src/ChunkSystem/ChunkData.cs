using System;
using UnityEngine;

namespace ChunkSystem
{
    /// <summary>
    /// A chunk prefab and the hardness it is generated with.
    /// </summary>
    [Serializable]
    public class ChunkData
    {
        public GameObject ChunkObject;
        public Hardness Level;
    }
}
