/*
 * Static helper that returns the current touch input as a separate array.
 */
using System.Collections.Generic;
using UnityEngine;
 
 namespace CoreInput
 {
     public static class InputHelper
     {
         #region Variables

         private static TouchCreator lastFakeTouch;

         #endregion

         #region Public Methods

         /// <summary>
         /// Returns a copy of the current Input.touches.
         /// </summary>
         public static Touch[] GetTouches()
         {
             // The touches are copied into a new list and then into a new array, so the caller
             // gets an array apart from the one Input.touches returned.
             var touchesList = new List<Touch>();
            
                 
             touchesList.AddRange(Input.touches);
             
             return touchesList.ToArray();
         }

         #endregion
     }
 }
