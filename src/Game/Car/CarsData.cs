/*
 * Serializable list of car prefabs, and a Garage asset that takes its Cars array from a CarsData
 * passed to ParseData.
 */
using BraroRix.Utilities;
using UnityEngine;
 
  namespace Game.Car
 {
     [System.Serializable]
     public struct CarsData
     {
         public GameObject[] Cars;

         public CarsData(GameObject[] cars)
         {
             Cars = cars;
         }
     }

     public class Garage : PELDADORScriptableObject
     {
         public GameObject[] Cars;

         public override void ParseData(object data)
         {
             // The cast throws unless data is a boxed CarsData, and the array is assigned by
             // reference, so the asset and the struct share it.
             var carsData = (CarsData) data;
             Cars = carsData.Cars;
         }
     }
 }
