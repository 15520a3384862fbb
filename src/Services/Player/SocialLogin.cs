/*
 * Handles Google Play Games sign-in for one persistent instance and reacts to push notification
 * events. Start activates the Play Games platform and reads Google Play Services availability
 * through Android Java calls. Authenticate signs in through Social.Active, and
 * ProcessAuthentication records the result, user id, name and server auth code. Push events from
 * FirebasePushNotificationManager start coroutines that wait for SetupGame.IsDone before they use
 * the player profile.
 */
using System.Collections;
using Firebase.Database;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;
using Services.Firebase;
using Utilities.Profile;

namespace Services.Player
{
	public class SocialLogin : MonoBehaviour
	{
		/// <summary>
		/// The int from the availability check is cast straight to this enum, so members have to
		/// keep these numbers. Uninitialized marks that no check has run yet.
		/// </summary>
		public enum PlayService
		{	
			Success = 0,
			ServiceMissing = 1,
			UpdateServiceRequired = 2,
			ServiceDisabled = 3,
			ServiceUpdating = 18,
			ServiceInvalid = 9,
			Uninitialized = 99,
		}

		public SocialLoginStatus LoginStatus;
		public static SocialLogin Instance;
		public string UserId;
		public string UserName;
		[HideInInspector]
		public string AuthCode;
		PlayService _playServiceStatus = PlayService.Uninitialized;

		public bool IsLoginSuccesful
		{
			get
			{
				// A stored Success drops back to Uninitialized once the platform user is no longer
				// authenticated, so a later Authenticate call signs in again.
				if (LoginStatus == SocialLoginStatus.Success && !Social.localUser.authenticated)
				{
					LoginStatus = SocialLoginStatus.Uninitialized;
				}
				return LoginStatus == SocialLoginStatus.Success;
			} 
		}

	    private void Awake()
        {
            // The first instance stays; a later one (the scene loaded again) destroys itself, so the
            // static handlers below are added once.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
            FirebasePushNotificationManager.OnTokenReceivedEvent += OnTokenReceivedEvent;
            FirebasePushNotificationManager.OnMessageReceivedEvent += OnMessageReceivedEvent;
            DontDestroyOnLoad(gameObject);
        }

        private void OnMessageReceivedEvent()
        {
            StartCoroutine(WaitAndAddCoins());
        }

        private IEnumerator WaitAndAddCoins()
        {
            // The profile is used only after game setup is done. Each received message grants 20
            // coins.
            yield return new WaitUntil(() => SetupGame.IsDone);
            PlayerProfile.AddCoins(20, false);
        }

        private void OnTokenReceivedEvent()
        {
            StartCoroutine(WaitAndSaveToken());
        }

        private IEnumerator WaitAndSaveToken()
        {
            // Once setup is done, the token is written to the database under the player's user id.
            yield return new WaitUntil(() => SetupGame.IsDone);
            Debug.Log("Token---------------->" + FirebasePushNotificationManager.Token);
            FirebaseDatabaseManager.OnUpdate(PlayerProfile.Player.UserId, PlayerFields.Token, FirebasePushNotificationManager.Token);
        }

        void Start()
		{
			// Platform setup runs only while LoginStatus is still Uninitialized.
			if (LoginStatus == SocialLoginStatus.Uninitialized)
			{
				Debug.Log("Initialize GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder");
				PlayGamesPlatform.InitializeInstance(new PlayGamesClientConfiguration.Builder().RequestServerAuthCode(false).Build());
				PlayGamesPlatform.Activate();
				InitPlayService();
			}
		}

		private void InitPlayService()
		{
			var googleApiAvailabilityClass = new AndroidJavaClass("com.google.android.gms.common.GoogleApiAvailability");
			var googleApiAvailability = googleApiAvailabilityClass.CallStatic<AndroidJavaObject>("getInstance");
			var androidClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			var androidActivity = androidClass.GetStatic<AndroidJavaObject>("currentActivity");
			// The status is only stored and logged; nothing else in this class reads it.
			_playServiceStatus = (PlayService)googleApiAvailability.Call<int>("isGooglePlayServicesAvailable", androidActivity);
			Debug.Log("Play Service Status-----> " + _playServiceStatus);
		}

		public void Authenticate()
		{
			Debug.Log("SocialLogin.Authenticate() - status " + LoginStatus);
			// Calls made during a sign-in or after success are ignored, so only one request is
			// pending at a time.
			if (LoginStatus == SocialLoginStatus.Authenticating || LoginStatus == SocialLoginStatus.Success)
				return;

			LoginStatus = SocialLoginStatus.Authenticating;

		
				Social.Active.localUser.Authenticate(ProcessAuthentication);
			
		
		}

		void ProcessAuthentication(bool success)
		{
			if (success)
			{
				LoginStatus = SocialLoginStatus.Success;
			    UserId = Social.Active.localUser.id;
			    UserName = Social.Active.localUser.userName;
                // The server auth code is read from the Play Games instance right after the
                // sign-in succeeds.
                AuthCode = PlayGamesPlatform.Instance.GetServerAuthCode();
			}
			else
			{
				LoginStatus = SocialLoginStatus.Fail;
			}
		}
	}
}
