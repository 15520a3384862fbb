// Stand-in for the game engine's web requests (UnityEngine.Networking), only the picture download the
// game makes: a request completes on the next frame with a placeholder Texture2D named after the url
// (size from the url's width=/height=, else 64x64); with no network (device.json) it fails, and the
// device's "requests" setting may fail it or leave it unanswered. A failed request has an error, and
// getting its content throws, as in the engine.
using System;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public string url { get; }
        public string error { get; private set; }
        internal Texture2D Texture;
        private UnityWebRequestAsyncOperation _operation;

        internal UnityWebRequest(string url) => this.url = url;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
            _operation = new UnityWebRequestAsyncOperation();
            Engine.NextFrame(Complete);
            return _operation;
        }

        private void Complete()
        {
            var fault = Stubs.Device.RequestFault(url);
            if (fault == "never") return;
            if (Stubs.Device.NetworkReachable && fault == null)
                Texture = Texture2D.Placeholder(url, url);
            else error = "Cannot connect to destination host";
            _operation.isDone = true;
        }

        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri);
    }

    public static class DownloadHandlerTexture
    {
        /// <summary>The downloaded picture; null before completion; a failed request throws.</summary>
        public static Texture2D GetContent(UnityWebRequest www) =>
            www.error == null ? www.Texture : throw new InvalidOperationException(www.error);
    }
}
