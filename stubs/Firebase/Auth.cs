// Stand-in for Firebase Authentication (Firebase.Auth): signing in with a credential gives the user the
// credential is linked to, or a new user whose id is a short hash of provider and key. Links are kept in
// auth.json in the data folder ({"<provider>:<key>": "<user id>"}), so a later sign-in with a linked
// credential gives the same user. Sign-in and linking need the network.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Firebase.Auth
{
    public class Credential
    {
        internal Credential(string provider, string key) { Provider = provider; Key = key; }

        public string Provider { get; }
        internal string Key { get; }
        internal string Id => Provider + ":" + Key;
    }

    public static class EmailAuthProvider
    {
        public static Credential GetCredential(string email, string password) => new Credential("password", email);
    }

    public static class PlayGamesAuthProvider
    {
        public static Credential GetCredential(string serverAuthCode) => new Credential("playgames.google.com", serverAuthCode);
    }

    public static class FacebookAuthProvider
    {
        public static Credential GetCredential(string accessToken) => new Credential("facebook.com", accessToken);
    }

    public class FirebaseAuth
    {
        public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();

        public FirebaseUser CurrentUser { get; private set; }

        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            try
            {
                var userId = Links.Resolve(credential, null);
                return Task.FromResult(CurrentUser = new FirebaseUser(userId));
            }
            catch (FirebaseException e) { return Task.FromException<FirebaseUser>(e); }
        }
    }

    public class FirebaseUser
    {
        internal FirebaseUser(string userId) { UserId = userId; }

        public string UserId { get; }

        public Task<FirebaseUser> LinkWithCredentialAsync(Credential credential)
        {
            try
            {
                Links.Resolve(credential, UserId);
                return Task.FromResult(this);
            }
            catch (FirebaseException e) { return Task.FromException<FirebaseUser>(e); }
        }
    }

    internal static class Links
    {
        /// <summary>The user a credential belongs to; with linkTo, links it to that user (an error when it is someone else's).</summary>
        internal static string Resolve(Credential credential, string linkTo)
        {
            if (!Stubs.Device.NetworkReachable)
                throw new FirebaseException("A network error has occurred.");
            if (string.IsNullOrEmpty(credential?.Key))
                throw new FirebaseException("The supplied auth credential is malformed or has expired.");
            lock (DataFile.Gate)
            {
                var links = Stubs.Device.Load("auth.json") as JsonObject ?? new JsonObject();
                var owner = (string)links[credential.Id];
                if (owner != null && linkTo != null && owner != linkTo)
                    throw new FirebaseException("This credential is already associated with a different user account.");
                if (owner == null)
                {
                    var hash = SHA256.HashData(Encoding.UTF8.GetBytes(credential.Id));
                    links[credential.Id] = owner = linkTo ?? Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
                    Stubs.Device.Save("auth.json", links);
                }
                return owner;
            }
        }
    }
}
