/*
 * Direction SwipeManager reports for a swipe; it never reports None.
 */
namespace CoreInput
{
    public enum SwipeDirection
    {
        None,
        Left,
        Right,
        Up,
        Down
    }
}
