/*
 * Attribute that puts a minimum and maximum bound on a field, for a property drawer to read.
 */
using UnityEngine;
 
 namespace Generator
 {
     public class MinMaxSliderAttribute : PropertyAttribute
     {
         #region Variables

         public readonly float max;
         public readonly float min;

         #endregion

         #region Constructors

         /// <summary>
         /// Values are stored as given; nothing checks that min is below max.
         /// </summary>
         public MinMaxSliderAttribute(float min, float max)
         {
             this.min = min;
             this.max = max;
         }

         #endregion
     }
 }
