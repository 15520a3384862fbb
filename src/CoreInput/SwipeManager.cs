using System.Collections.Generic;
using UnityEngine;

namespace CoreInput
{
    /// <summary>
    /// Turns touches into swipes: a touch that began and then moved or ended at least
    /// MinSwipeDistance pixels away is one swipe, in the direction of its larger axis.
    /// </summary>
    public class SwipeManager : MonoBehaviour
    {
        #region Variables

        public float MinSwipeDistance = 50f;

        public delegate void SwipeHandler(SwipeDirection direction);
        public event SwipeHandler onSwipe;

        // Start positions of the touches that have not swiped yet, by finger.
        private readonly Dictionary<int, Vector2> _starts = new Dictionary<int, Vector2>();

        #endregion

        #region Unity lifecycle

        private void Update()
        {
            foreach (var touch in InputHelper.GetTouches())
            {
                Vector2 start;
                if (touch.phase == TouchPhase.Began)
                {
                    _starts[touch.fingerId] = touch.position;
                }
                else if (_starts.TryGetValue(touch.fingerId, out start))
                {
                    var delta = touch.position - start;
                    if (delta.magnitude >= MinSwipeDistance && (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Ended))
                    {
                        _starts.Remove(touch.fingerId);
                        if (onSwipe != null) onSwipe(GetDirection(delta));
                    }
                    else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                    {
                        _starts.Remove(touch.fingerId);
                    }
                }
            }
        }

        #endregion

        private static SwipeDirection GetDirection(Vector2 delta)
        {
            if (Mathf.Abs(delta.x) >= Mathf.Abs(delta.y))
            {
                return delta.x > 0 ? SwipeDirection.Right : SwipeDirection.Left;
            }
            return delta.y > 0 ? SwipeDirection.Up : SwipeDirection.Down;
        }
    }
}
