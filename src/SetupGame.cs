/*
 * Runs game startup as one coroutine, started from Awake after the canvas scale is computed, and
 * loads scene 1 when it finishes. The coroutine waits in turn for Facebook init and the Firebase
 * dependency check, then for Zenvetor data, then for a social login attempt. Online mode needs
 * reachable internet and a successful login; otherwise the game runs offline. Online, it signs
 * into Firebase with the login's auth code, starts the database and push services, resolves the
 * profile, starts achievements, and may reconnect Facebook. Offline, it only resolves the profile.
 */
using System.Collections;
using System.Collections.Generic;
using Zenvetor;
using Firebase;
using Firebase.Messaging;
using BraroRix.Ads;
using Services.Firebase;
using Services.Player;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utilities.Achievements;
using Utilities.Profile;

public class SetupGame : MonoBehaviour
{
    public DecisionPopup Popup;
    
    private Coroutine _textFadeCoroutine;
    
    private SocialLogin _loginSystem;
    private bool _isDependencyChecked;

    private bool _localizationInitialized = false;
    
    private FirebaseAuthManager AuthManager;

    public static bool IsDone;
    private string _userId;
    private string _userName;
    private bool _facebookAuth;

    private void Awake()
    {
        ScreenFitting.CalculateCanvasScale();
        StartCoroutine(LoadGame());
    }

    private IEnumerator LoadGame()
    {
        yield return null;

        FacebookManager.Init();
        // The continuation may run off the main thread, so it only sets a flag that the coroutine
        // polls. A failed check or a status other than Available is logged and startup goes on.
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith((task) =>
        {
            if (task.IsFaulted || task.Result != DependencyStatus.Available)
                Debug.LogError("Firebase dependencies: " + (task.IsFaulted ? task.Exception.InnerException.Message : task.Result.ToString()));
            _isDependencyChecked = true;
        });
        yield return new WaitUntil(() => FacebookManager.IsInitialized && _isDependencyChecked);
        ZenvetorClient.Init();
        // Subscribes the handler before LoadData so that the completion event is caught.
        ZenvetorClient.GetZenvetor().OnZenvetorInitialized += OnZenvetorInitialized;
        ZenvetorClient.GetZenvetor().LoadData();
        
        yield return new WaitUntil(() => _localizationInitialized);

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            _loginSystem = SocialLogin.Instance;
            _loginSystem.Authenticate();

            // Waits for a final status of either Fail or Success; no timeout applies.
            yield return new WaitUntil(() =>
                _loginSystem.LoginStatus == SocialLoginStatus.Fail ||
                _loginSystem.LoginStatus == SocialLoginStatus.Success);

            if (_loginSystem.IsLoginSuccesful)
            {
                GameManager.OfflineMode = false;
                _userId = _loginSystem.UserId;
                _userName = _loginSystem.UserName;
            }
            else if (!_loginSystem.IsLoginSuccesful)
            {
                GameManager.OfflineMode = true;
            }
        }
        else
        {
            // Without internet the login still runs, so a successful login supplies the user id
            // and name while the game stays offline.
            _loginSystem = SocialLogin.Instance;
            _loginSystem.Authenticate();
            
            yield return new WaitUntil(() =>
                _loginSystem.LoginStatus == SocialLoginStatus.Fail ||
                _loginSystem.LoginStatus == SocialLoginStatus.Success);
            
            GameManager.OfflineMode = true;
            if (_loginSystem.IsLoginSuccesful)
            {
                _userId = _loginSystem.UserId;
                _userName = _loginSystem.UserName;
            }
        }
        
        Debug.Log($"---> Offline: {GameManager.OfflineMode}");

        if (!GameManager.OfflineMode)
        {
            Debug.Log("---> Online Mode");
            AuthManager = new FirebaseAuthManager();
            Debug.Log("AuthCode received: " + !string.IsNullOrEmpty(_loginSystem.AuthCode));
            AuthManager.SignInViaGooglePlay(_loginSystem.AuthCode);
            Debug.Log("Wait...");
            yield return new WaitUntil(() => AuthManager.IsSignedIn);
            // From here on the Firebase user id replaces the social login id, so the profile is
            // resolved under the Firebase account.
            _userId = FirebaseAuthManager.User.UserId;
            FirebaseDatabaseManager.Init();
            FirebasePushNotificationManager.Init();
            yield return new WaitUntil(() => FirebaseDatabaseManager.IsInitialized);
            Debug.Log("-----> Call resolve profile");
            PlayerResolver.ResolveProfile(this, _userId, _userName);
            
            yield return new WaitUntil(() => PlayerResolver.IsDone);
            // Achievements start only after the profile is resolved, because they read
            // PlayerProfile.Player.Achievements.
            FindObjectOfType<AchievementManager>().Init(PlayerProfile.Player.Achievements.ToArray());
            
            // Facebook sign-in runs again only when the profile holds a Facebook id and the SDK is
            // not logged in. Startup then waits for OnFacebookFinishSignIn to set _facebookAuth.
            if(!string.IsNullOrEmpty(PlayerProfile.Player.FacebookId) && !Facebook.Unity.FB.IsLoggedIn)
            {
                FacebookManager.OnTokenReceived += OnFacebookFinishSignIn;
                FacebookManager.Auth();
                yield return new WaitUntil(() => _facebookAuth);
            }
        }
        else
        {
            Debug.Log("---> Offline Mode");
            // When the login failed, _userId and _userName are still null here.
            PlayerResolver.ResolveProfile(this, _userId, _userName);
            yield return new WaitUntil(() => PlayerResolver.IsDone);
        }

        IsDone = true;
        LoadMenu();
    }

    private void OnFacebookFinishSignIn(object sender, Facebook.Unity.AccessToken e)
    {
        _facebookAuth = true;
    }

    public void ShowPopUp(DecisionTexts localTexts, DecisionTexts cloudTexts)
    {
        Popup.Show(localTexts, cloudTexts);
    }

    private void OnZenvetorInitialized()
    {
        _localizationInitialized = true;
    }
    
    private void LoadMenu()
    {
        SceneManager.LoadScene(1);
    }
}
