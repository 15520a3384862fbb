/*
 * Static wrapper over the Facebook SDK. Init must run first, and it sets IsInitialized only when
 * the SDK reports success. Auth asks for three read permissions and, on any result, raises
 * OnTokenReceived with the current access token, or with null when login did not succeed.
 * Subscribers such as PlayerResolver use that token to link the account.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

namespace Utilities.Profile
{
    public static class FacebookManager
    {
        public static event EventHandler<AccessToken> OnTokenReceived; 
    
        /// <summary>
        /// Stays false if initialization fails; nothing here retries.
        /// </summary>
        public static bool IsInitialized = false;

        public static void Init()
        {
            FB.Init(OnFacebookInit);
        }

        private static void OnFacebookInit()
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
                IsInitialized = true;
            }
        }

        public static void Invite()
        {
            FB.Mobile.AppInvite(
                appLinkUrl: new Uri("https://play.google.com/store/apps/details?id=com.peldador.cuborush"));
        }

        public static void Auth()
        {
            FB.LogInWithReadPermissions(new List<string>()
            {
                "public_profile", "email", "user_friends"
            }, OnSignIn);
        }

        private static void OnSignIn(ILoginResult result)
        {
            Debug.Log("[Facebook] Get Responce. Error: " + result.Error + " Is Connected: " + FB.IsLoggedIn);
            OnTokenReceived?.Invoke(null, FB.IsLoggedIn ? AccessToken.CurrentAccessToken : null);
        }
    }
}
