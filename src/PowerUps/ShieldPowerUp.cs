/*
 * Shield power-up element that shows or hides a Shield object; IsActive reads whether that object
 * is active.
 */
using UnityEngine;
 
 namespace PowerUps
 {
     public class ShieldPowerUp : MonoBehaviour, IPowerUpElement
     {
         #region Variables

         public GameObject Shield;

         #endregion

         /// <summary>
         /// activeInHierarchy is also false while a parent is inactive, even after Activate.
         /// </summary>
         public bool IsActive => Shield.activeInHierarchy;

         public void Activate()
         {
             Debug.Log("Dummy.PowerUps: Activate Shield");
             Shield.SetActive(true);
         }

         public void Deactivate()
         {
             Shield.SetActive(false);
             Debug.Log("Dummy.PowerUps: Deactivate Shield");
             
         }
     }
 }
