// Stand-in for the Google Play Games plugin (GooglePlayGames, GooglePlayGames.BasicApi): a social
// platform whose sign-in uses the "playGames" account ({id, name}) of device.json and needs the network;
// the server auth code is derived from the account id. Achievement reports need a signed-in user.
using System;
using System.Globalization;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        internal bool RequestsServerAuthCode;

        public class Builder
        {
            private bool _serverAuthCode;

            /// <summary>
            /// forceRefresh is ignored in this stub, unlike the plugin's builder, which keeps it in
            /// the configuration.
            /// </summary>
            public Builder RequestServerAuthCode(bool forceRefresh)
            {
                _serverAuthCode = true;
                return this;
            }

            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration { RequestsServerAuthCode = _serverAuthCode };
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform _instance;
        private readonly PlayGamesClientConfiguration _configuration;
        private readonly LocalUser _user;

        private PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            _configuration = configuration;
            _user = new LocalUser(this);
        }

        public static PlayGamesPlatform Instance => _instance ??= new PlayGamesPlatform(default);

        public ILocalUser localUser => _user;

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (_instance == null) _instance = new PlayGamesPlatform(configuration);
            else Debug.LogWarning("PlayGamesPlatform already initialized. Ignoring this call.");
        }

        public static PlayGamesPlatform Activate() => (PlayGamesPlatform)(Social.Active = Instance);

        public void Authenticate(ILocalUser user, Action<bool> callback)
        {
            var account = Stubs.Device.Account("playGames");
            var success = user == _user && account != null && Stubs.Device.NetworkReachable;
            if (success)
            {
                _user.SetUserID((string)account["id"]);
                _user.SetUserName((string)account["name"]);
            }
            _user.SetAuthenticated(success || _user.authenticated);
            callback?.Invoke(success);
        }

        /// <summary>Null unless the configuration asked for it and a user is signed in.</summary>
        public string GetServerAuthCode() =>
            _configuration.RequestsServerAuthCode && _user.authenticated ? "authcode-" + _user.id : null;

        /// <summary>
        /// Unlike the plugin, which sends the progress to the Play Games service, this stub only
        /// logs it and reports success whenever a user is signed in.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (_user.authenticated)
                Debug.Log("[PlayGames] achievement " + achievementID + " " + progress.ToString(CultureInfo.InvariantCulture));
            callback?.Invoke(_user.authenticated);
        }
    }
}
