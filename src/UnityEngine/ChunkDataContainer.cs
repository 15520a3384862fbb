/*
 * Component that holds a ChunkData reference; its Download coroutine only waits one frame.
 */
using System.Collections;
using ChunkSystem;
using UnityEngine.Networking;
 
 namespace UnityEngine
 {
     public class ChunkDataContainer : MonoBehaviour
     {
         public ChunkData Data;


         private IEnumerator Download()
         {
             yield return null;
         }
     }
 }
