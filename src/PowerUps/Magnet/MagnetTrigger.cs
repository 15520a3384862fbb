/*
 * Trigger that sends each coin it touches toward this object's parent through the coin's
 * CoinMagnet.
 */
using UnityEngine;
 
 namespace PowerUps.Magnet
 {
     public class MagnetTrigger : MonoBehaviour
     {
         #region Unity Lifecycle

         private void OnTriggerEnter(Collider other)
         {
             if (other.CompareTag("Coin"))
             {
                 // Any collider tagged Coin must carry a CoinMagnet component.
                 other.GetComponent<CoinMagnet>().MoveToPlayer(transform.parent);
             }
         }
         #endregion
     }
 }
