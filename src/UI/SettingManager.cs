/*
 * Backs the settings screen. Sound, music and message toggles start from the saved state and write
 * each change both to PlayerPrefs and to AudioController or the push topic subscription. The
 * screen also links a Facebook login to the profile and opens support or the store page.
 */
using Zenvetor;
using Services.Firebase;
using Services.Utilities;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using Utilities.Profile;
using Toggle = UnityEngine.UI.Toggle;

namespace UI
{
    public class SettingManager : MonoBehaviour
    {
        public Toggle Sound;
        public Toggle Music;
        public Toggle Messages;
        public GameObject ConnectFB;
        /// <summary>
        /// The wrapper is static, so one instance is shared by every SettingManager and kept after
        /// the screen is destroyed.
        /// </summary>
        private static SupportPlayerWrapper _supportPlayer;
        private System.EventHandler<Facebook.Unity.AccessToken> _onTokenReceived;

        private void OnEnable()
        {
            AnalyticsEvent.ScreenVisit(ScreenName.Settings, null);
        }

        private void Awake()
        {
            if (_supportPlayer == null)
            {
                _supportPlayer = new SupportPlayerWrapper();
            }
            // The connect button shows only while no Facebook user is logged in.
            ConnectFB.SetActive(!Facebook.Unity.FB.IsLoggedIn);
            // The toggles get their values before these listeners are added, so the initial values
            // are not written back or sent as changes.
            Sound.isOn = AudioController.Instance.IsEnableSound;
            Music.isOn = AudioController.Instance.IsEnableMusic;
            if (Messages != null)
            {
                // When push notifications are not initialized, the toggle stays visible but cannot
                // be changed. Otherwise its state is kept under the Subscribed key, with 0 as the
                // default.
                if (FirebasePushNotificationManager.IsInitialized)
                {
                    Messages.isOn = PlayerPrefs.GetInt("Subscribed", 0) == 1;
                    Messages.onValueChanged.AddListener(isEnabled =>
                    {
                        if (isEnabled)
                        {
                            FirebasePushNotificationManager.SubscribeToTopic();
                        }
                        else
                        {
                            FirebasePushNotificationManager.UnSubscribeFromTopic();
                        }
                        PlayerPrefs.SetInt("Subscribed", isEnabled ? 1 : 0);
                    });
                }
                else
                {
                    Messages.interactable = false;
                }
            }
            // Each toggle stores 1 or 0 under its own key and also updates AudioController right
            // away.
            Sound.onValueChanged.AddListener(isEnabled =>
            {
                PlayerPrefs.SetInt("Sound", isEnabled ? 1 : 0);
                AudioController.Instance.IsEnableSound = isEnabled;
            });
            Music.onValueChanged.AddListener(isEnabled =>
            {
                PlayerPrefs.SetInt("Music", isEnabled ? 1 : 0);
                AudioController.Instance.IsEnableMusic = isEnabled;
            });
            // When a valid token arrives, the Facebook user id is linked to the profile and saved,
            // and the connect button is hidden, until this screen is destroyed.
            FacebookManager.OnTokenReceived += _onTokenReceived = (sender, token) =>
            {
                if (Facebook.Unity.FB.IsLoggedIn)
                {
                    PlayerProfile.Player.ConnectFacebook(token.UserId);
                    PlayerProfile.Save();
                    ConnectFB.SetActive(false);
                }
            };
        }

        private void OnDestroy()
        {
            // Only the listeners added with AddListener are removed here; the Messages listener is
            // not.
            Sound.onValueChanged.RemoveAllListeners();
            Music.onValueChanged.RemoveAllListeners();
            FacebookManager.OnTokenReceived -= _onTokenReceived;
        }

        public void OpenSupport()
        {
            AnalyticsEvent.ScreenVisit("Support");
            _supportPlayer.WriteToSupport();
        }

        public void ConnectFacebook()
        {
            if (FacebookManager.IsInitialized)
            {
                FacebookManager.Auth();
            }
        }

        public void RateUs()
        {
            // Logs a custom analytics event, then opens the store app's page for appId. The web
            // store page opens only if the first OpenURL call throws.
            AnalyticsEvent.Custom("Rate Us", new System.Collections.Generic.Dictionary<string, object>()
            {
                {"Platform", "Android"}
            });
            string appId = "com.example.app";
            try
            {
                Application.OpenURL("market://details?id=" + appId);
            }
            catch {
                Application.OpenURL("http://play.google.com/store/apps/details?id=" + appId);
            }
        }
    }
}
