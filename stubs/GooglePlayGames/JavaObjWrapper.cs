// Stand-in for the Play Games plugin's JNI wrappers (Google.Developers.JavaObjWrapper) and the Play
// services types they are built over (Com.Google.Android.Gms.Common.Api: Result, GoogleApiClient).
// CreateInstance makes the Java object through the engine's AndroidJavaObject stand-in and keeps its
// raw pointer (RawObject); wrapped arguments are passed on as their raw pointers, as JNI does.
using System;
using UnityEngine;

namespace Google.Developers
{
    public class JavaObjWrapper
    {
        protected JavaObjWrapper() { }

        public JavaObjWrapper(IntPtr rawObject) { RawObject = rawObject; }

        public IntPtr RawObject { get; private set; }

        public void CreateInstance(string clazzName, params object[] args)
        {
            if (RawObject != IntPtr.Zero)
                throw new Exception("Java object already set");
            var raw = Array.ConvertAll(args ?? new object[0], a => a is JavaObjWrapper w ? w.RawObject : a);
            RawObject = new AndroidJavaObject(clazzName, raw).GetRawObject();
        }
    }
}

namespace Com.Google.Android.Gms.Common.Api
{
    public interface Result { }

    public class GoogleApiClient : global::Google.Developers.JavaObjWrapper
    {
        public GoogleApiClient(IntPtr ptr) : base(ptr) { }
    }
}
