// Stand-in for the game engine's input: the host queues the touches of coming frames and key presses.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Ended, Canceled }

    public enum KeyCode { Space = 32 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly object gate = new object();
        private static readonly Queue<Touch[]> queued = new Queue<Touch[]>();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        private static Touch[] current = new Touch[0];

        public static Touch[] touches => (Touch[])current.Clone();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        /// <summary>Host side: each call gives the touches of one coming frame.</summary>
        public static void QueueTouches(params Touch[] touches)
        {
            lock (gate) queued.Enqueue(touches ?? new Touch[0]);
        }

        /// <summary>Host side: the key is down during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            lock (gate) pressed.Add(key);
        }

        internal static void NextFrame()
        {
            lock (gate)
            {
                current = queued.Count > 0 ? queued.Dequeue() : new Touch[0];
                down.Clear();
                down.UnionWith(pressed);
                pressed.Clear();
            }
        }

        internal static void Reset()
        {
            lock (gate) { queued.Clear(); pressed.Clear(); down.Clear(); current = new Touch[0]; }
        }
    }
}
