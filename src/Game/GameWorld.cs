/*
 * Describes a game world: the coin, power-up, obstacle, moving-object and environment prefabs,
 * plus the sky sprite and the road and earth materials. GameWorld keeps them in a ScriptableObject
 * asset, and WorldData is the plain serializable value form of the same set. ParseData copies each
 * of the eight WorldData fields onto the asset.
 */
using BraroRix.Utilities;
using Unity;
using UnityEngine;
 
 namespace Game
 {
     public class GameWorld : PELDADORScriptableObject
     {
         public GameObject Coin;
         public GameObject[] PowerUps;
         public GameObject[] Obstacles;
         public GameObject[] MovedObjects;
         public GameObject[] Environment;
         public Sprite Sky;
         public Material Road;
         public Material Earth;

         
         public override void ParseData(object data)
         {
             // data must be a boxed WorldData or the unboxing cast throws; arrays are assigned by
             // reference, so the struct and the asset share them.
             var worldData = (WorldData) data;
             Obstacles = worldData.Obstacles;
             Environment = worldData.Environment;
             Sky = worldData.Sky;
             Road = worldData.Road;
             Earth = worldData.Earth;
             // The names differ here: WorldData.MovedObstacles fills GameWorld.MovedObjects.
             MovedObjects = worldData.MovedObstacles;
             Coin = worldData.Coin;
             PowerUps = worldData.PowerUps;
         }
     }
     
     [System.Serializable]
     public struct WorldData
     {
         public GameObject Coin;
         public GameObject[] PowerUps;
         public GameObject[] Obstacles;
         public GameObject[] Environment;
         public GameObject[] MovedObstacles;
         public Sprite Sky;
         public Material Road;
         public Material Earth;
            
         /// <summary>
         /// movedObstacles comes before environment, unlike the field order, so positional callers
         /// must follow this parameter list.
         /// </summary>
         public WorldData(
             GameObject coin,
             GameObject[] powerUps,
             GameObject[] obstacles,
             GameObject[] movedObstacles,
             GameObject[] environment,
             Sprite sky,
             Material road,
             Material earth)
         {
             Coin = coin;
             PowerUps = powerUps;
             MovedObstacles = movedObstacles;
             Obstacles = obstacles;
             Environment = environment;
             Sky = sky;
             Road = road;
             Earth = earth;
         }
     }
 }
