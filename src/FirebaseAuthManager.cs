/*
 * Signs users into Firebase Authentication with an email credential derived from a user id, or
 * with a Play Games auth code, and caches the user in a static field. The nested Linker attaches
 * Play Games or Facebook credentials to that cached user. The auth handle and the user are static,
 * so every instance shares them. The Auth property initializes the handle lazily on first access.
 */
using Firebase.Auth;
using Services.Firebase;
using System;
using UnityEngine;

public class FirebaseAuthManager
{
    public FirebaseAuth Auth 
    { 
        get
        {
            if (_auth == null)
            {
                Init();
            }

            return _auth;
        }
    }
    /// <summary>
    /// When nothing is cached, the getter reads _auth directly, so Auth must have been accessed
    /// first or this throws.
    /// </summary>
    public static FirebaseUser User
    {
        get
        {
            if (_user == null)
            {
                _user = _auth.CurrentUser;
            }

            return _user;
        }

        set 
        { 
            _user = value; 
        }
    }
    /// <summary>
    /// Checks only the cached field, not Firebase itself. It stays false until User is assigned or
    /// the User getter has cached CurrentUser.
    /// </summary>
    public bool IsSignedIn => _user != null;
    private const string EMAIL_DOMAIN = "@firebase.com";

    private static FirebaseAuth _auth;
    private static FirebaseUser _user;

    private void Init()
    {
        _auth = FirebaseAuth.DefaultInstance;
    }
    public void SignInViaEmail(string userId)
    {
        if (userId.Contains(":"))
        {
            userId = userId.Replace(':', '.');
        }

        var credential = Linker.GetEmailCredential(userId);

        Auth.SignInWithCredentialAsync(credential).ContinueWith(task => {
            // A faulted task only logs the inner exception's message.
            if (task.IsFaulted)
            {
                Debug.LogError(task.Exception.InnerException.Message);
            }
            if (task.IsCompleted)
            {
                OnSignIn(task.Result);
            }
        });

    }

    public void SignInViaGooglePlay(string authCode)
    {
        Debug.Log("Calling credential.");
        Auth.SignInWithCredentialAsync(PlayGamesAuthProvider.GetCredential(authCode)).Await(user => OnSignIn(user));
    }

    /// <summary>
    /// A null user is ignored and leaves any cached user unchanged.
    /// </summary>
    private void OnSignIn(FirebaseUser user, Action<FirebaseUser> onComplete = null)
    {
        if (user != null)
        {
            Debug.Log("Signed in. User: " + user.UserId);
            User = user;
            onComplete?.Invoke(User);
        }
    }

    public static class Linker
    {
        public static Credential GetEmailCredential(string userid)
        {
            // The email is the lowercased id plus the fixed domain, and the password is the id
            // with its original case.
            return EmailAuthProvider.GetCredential(userid.ToLower() + EMAIL_DOMAIN, userid);
        }

        public static void LinkViaGooglePlay(string authCode, Action<FirebaseUser> onComplete = null, Action<string> onError = null)
        {
            LinkWithCredential(PlayGamesAuthProvider.GetCredential(authCode), onComplete, onError);
        }

        public static void LinkByFacebook(string accessToken, Action<FirebaseUser> onComplete = null, Action<string> onError = null)
        {
            LinkWithCredential(FacebookAuthProvider.GetCredential(accessToken), onComplete, onError);
        }

        /// <summary>
        /// Returns silently without calling onError when nobody is signed in. On success the linked
        /// user replaces the cached one.
        /// </summary>
        private static void LinkWithCredential(Credential credential, Action<FirebaseUser> onComplete = null, Action<string> onError = null)
        {
            var currentUser = User;

            if(currentUser == null)
            {
                return;
            }

            currentUser.LinkWithCredentialAsync(credential).Await(user =>
            {
                User = user;
                onComplete?.Invoke(user);
            },
            onError);
        }
    }
}
