// Stand-in for the game engine's Android JNI bridge (AndroidJavaObject/AndroidJavaClass). The Java
// classes the game names are answered from the device settings: GoogleApiAvailability
// isGooglePlayServicesAvailable gives device.json "playServices" (0 = available, the default),
// UnityPlayer.currentActivity an activity object, java.util.Locale getCountry the device country.
// Any other call writes `[JNI] <class>.<method>(<args>)` and gives the default value.
using System;
using System.Threading;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private static long _lastHandle;
        private readonly string _className;
        private readonly IntPtr _handle = new IntPtr(Interlocked.Increment(ref _lastHandle));

        public AndroidJavaObject(string className, params object[] args) => _className = className;

        public IntPtr GetRawObject() => _handle;

        public T Call<T>(string methodName, params object[] args) => Answer(methodName, args) is T t ? t : default;
        public T CallStatic<T>(string methodName, params object[] args) => Answer(methodName, args) is T t ? t : default;
        public void CallStatic(string methodName, params object[] args) => Answer(methodName, args);
        public T GetStatic<T>(string fieldName) => Answer(fieldName, null) is T t ? t : default;

        private object Answer(string member, object[] args)
        {
            switch (_className + "." + member)
            {
                case "com.google.android.gms.common.GoogleApiAvailability.getInstance":
                case "java.util.Locale.getDefault":
                    return new AndroidJavaObject(_className);
                case "com.google.android.gms.common.GoogleApiAvailability.isGooglePlayServicesAvailable":
                    return Stubs.Device.Settings["playServices"]?.GetValue<int>() ?? 0;
                case "com.unity3d.player.UnityPlayer.currentActivity":
                    return new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
                case "java.util.Locale.getCountry":
                    return Stubs.Device.Country;
            }
            Console.WriteLine($"[JNI] {_className}.{member}" + (args == null ? "" : $"({string.Join(", ", args)})"));
            return null;
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
