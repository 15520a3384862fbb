/*
 * Turns left and right swipes from the SwipeManager on the same GameObject into player moves, and
 * ignores any other swipe direction.
 */
using UnityEngine;
 
 namespace CoreInput
 {
     [RequireComponent(typeof(SwipeManager))]
     public class InputController : MonoBehaviour
     {
         #region Variables

         private PlayerController _playerController;

         #endregion

         #region Unity lifecycle

         private void Start()
         {
             // Only SwipeManager is enforced by RequireComponent, so a PlayerController must also
             // be added to this GameObject by hand.
             _playerController = GetComponent<PlayerController>();

             var swipeManager = GetComponent<SwipeManager>();
             swipeManager.onSwipe += HandleSwipe;
         }

         private void HandleSwipe(SwipeDirection direction)
         {
             if (direction == SwipeDirection.Right) _playerController.CallMoveRight();
             else if (direction == SwipeDirection.Left) _playerController.CallMoveLeft();
         }

         #endregion
     }
 }
