// Stand-in for the game engine's API: Debug logging (one line per call on stdout, thread-safe) and
// the script attributes the game uses.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly object gate = new object();

        private static void Write(string kind, object message)
        {
            lock (gate) Console.Out.WriteLine($"[{kind}] {message}");
        }

        public static void Log(object message) => Write("log", message);
        public static void LogWarning(object message) => Write("warning", message);
        public static void LogError(object message) => Write("error", message);

        public static void LogException(Exception exception)
        {
            // Only the first stack-trace line is printed; Unity logs the whole trace.
            var at = exception.StackTrace?.Split('\n')[0].Trim();
            Write("exception", $"{exception.GetType().FullName}: {exception.Message}{(string.IsNullOrEmpty(at) ? "" : " " + at)}");
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    public abstract class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// Unity also has two- and three-type constructors filling m_Type1 and m_Type2; this stub
        /// takes one type.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}
