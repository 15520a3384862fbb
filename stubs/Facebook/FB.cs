// Stand-in for the Facebook SDK (Facebook.Unity, Facebook.MiniJSON). The account and its friends come
// from the "facebook" entry of device.json; with no account there, or no network, login fails. Graph
// requests answer /me/friends from the account's friends and /me/picture with a blank texture named
// after the user, or fail or go unanswered by the device's "requests" setting. Callbacks are invoked at
// once. Nothing is kept on disk: a new process starts logged out.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    internal class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; }
        public string RawResult { get; set; }
        public Texture2D Texture { get; set; }
    }

    public class AccessToken
    {
        public AccessToken(string userId) { UserId = userId; }

        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        public static void Init(InitDelegate onInitComplete)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        /// <summary>Reports the app launch to Facebook's analytics: nothing to record here.</summary>
        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var account = Stubs.Device.Account("facebook");
            var result = new Result { Error = Unreachable(account) };
            if (result.Error == null) AccessToken.CurrentAccessToken = new AccessToken((string)account["id"]);
            callback?.Invoke(result);
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            var account = Stubs.Device.Account("facebook");
            var fault = Stubs.Device.RequestFault(query);
            if (fault == "never") return;
            var result = new Result { Error = !IsLoggedIn ? "Not logged in." : Unreachable(account) ?? (fault == "error" ? "The request failed." : null) };
            var parts = query.Split('?');
            var get = result.Error == null && method == HttpMethod.GET;
            if (get && parts[0] == "/me/friends")
            {
                var friends = (account["friends"] as JsonArray ?? new JsonArray())
                    .Select(f => (JsonNode)new JsonObject { ["id"] = f?["id"]?.DeepClone(), ["name"] = f?["name"]?.DeepClone() });
                result.RawResult = new JsonObject { ["data"] = new JsonArray(friends.ToArray()) }.ToJsonString();
            }
            else if (get && parts[0] == "/me/picture")
            {
                result.Texture = Texture2D.Placeholder(query, (string)account["name"]);
            }
            else result.Error ??= "Unsupported request: " + method + " " + query;
            callback?.Invoke(result);
        }

        private static string Unreachable(JsonObject account) =>
            account == null ? "No Facebook account on this device." : !Stubs.Device.NetworkReachable ? "The network is unreachable." : null;

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl) => Debug.Log("[Facebook] app invite " + appLinkUrl);
        }
    }
}

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json) => global::MiniJSON.Json.Deserialize(json);
    }
}
