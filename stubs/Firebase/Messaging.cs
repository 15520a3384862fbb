// Stand-in for Firebase Cloud Messaging (Firebase.Messaging). The device's push token is made once per
// data folder and kept, with the subscribed topics, in messaging.json ({"token": ..., "topics": [...]}).
// A handler added to TokenReceived gets the token on the next engine frame (Engine.NextFrame, through
// the main thread's SynchronizationContext). Host-facing: DeliverMessage(data) raises MessageReceived,
// as a push would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Messaging
{
    public class FirebaseMessage
    {
        public IDictionary<string, string> Data { get; internal set; }
    }

    public class TokenReceivedEventArgs : EventArgs
    {
        internal TokenReceivedEventArgs(string token) { Token = token; }
        public string Token { get; }
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        internal MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
        public FirebaseMessage Message { get; }
    }

    public static class FirebaseMessaging
    {
        private static EventHandler<TokenReceivedEventArgs> _tokenReceived;

        public static bool TokenRegistrationOnInitEnabled { get; set; } = true;

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                _tokenReceived += value;
                Engine.NextFrame(() =>
                {
                    var subscribed = _tokenReceived?.GetInvocationList().Contains(value) ?? false;
                    if (subscribed && TokenRegistrationOnInitEnabled)
                        value(null, new TokenReceivedEventArgs(Change(state => (string)(state["token"] ??= Guid.NewGuid().ToString("N")))));
                });
            }
            remove { _tokenReceived -= value; }
        }

        public static Task SubscribeAsync(string topic)
        {
            Debug.Log("[Messaging] subscribe " + topic);
            return Topics(topics => topics.Add(topic));
        }

        public static Task UnsubscribeAsync(string topic)
        {
            Debug.Log("[Messaging] unsubscribe " + topic);
            return Topics(topics => topics.Remove(topic));
        }

        /// <summary>Host-facing: a push message with this data payload arrives.</summary>
        public static void DeliverMessage(IDictionary<string, string> data)
        {
            MessageReceived?.Invoke(null, new MessageReceivedEventArgs(new FirebaseMessage { Data = data }));
        }

        private static Task Topics(Action<SortedSet<string>> change)
        {
            Change(state =>
            {
                var topics = new SortedSet<string>((state["topics"] as JsonArray ?? new JsonArray()).Select(t => (string)t));
                change(topics);
                return state["topics"] = new JsonArray(topics.Select(t => (JsonNode)t).ToArray());
            });
            return Task.CompletedTask;
        }

        private static T Change<T>(Func<JsonObject, T> change)
        {
            lock (DataFile.Gate)
            {
                var state = Stubs.Device.Load("messaging.json") as JsonObject ?? new JsonObject();
                var result = change(state);
                Stubs.Device.Save("messaging.json", state);
                return result;
            }
        }
    }
}
