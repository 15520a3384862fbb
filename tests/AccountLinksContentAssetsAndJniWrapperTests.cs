// Public calls nothing in the game calls (account links, content assets, the JNI wrapper),
// through the game's classes in this process (RulesTests' data folder and network).
using System;
using System.Threading;
using BraroRix.Ads;
using Com.Google.Android.Gms.Common.Api;
using Com.Google.Android.Gms.Games;
using Game;
using Game.Car;
using Services.Firebase;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs in the xUnit collection "InProcess", so it never runs at the same time as the other
    /// classes in that collection. That matters because these tests read and reset the static
    /// FirebaseAuthManager.User.
    /// </summary>
    [Collection("InProcess")]
    public class AccountLinksContentAssetsAndJniWrapperTests
    {
        /// <summary>
        /// An empty Result subclass that exists only to give Games_BaseGamesApiMethodImpl a type
        /// argument.
        /// </summary>
        private class AnyResult : Result { }

        /// <summary>
        /// Resets the shared static user first, so the wait and the returned id belong to this
        /// sign-in and not to whoever signed in before.
        /// </summary>
        private static string SignInByEmail(FirebaseAuthManager auth, string userId)
        {
            FirebaseAuthManager.User = null;
            auth.SignInViaEmail(userId);
            // Gives up after 10000 ms, so a sign-in that never finishes fails here instead of as a
            // null reference on the next line.
            Assert.True(SpinWait.SpinUntil(() => auth.IsSignedIn, 10000));
            return FirebaseAuthManager.User.UserId;
        }

        [Fact]
        public void EmailSignInFoldsColonsAndCaseAndLinkedCredentialsSignInToTheSameUser()
        {
            // A new key on each run keeps the email, auth code and token below away from users
            // made by earlier runs.
            var key = Guid.NewGuid().ToString("N");
            var auth = new FirebaseAuthManager();
            var user = SignInByEmail(auth, "Links:" + key);
            // The two emails differ only in the colon and the case, and both must sign in to one
            // user.
            Assert.Equal(user, SignInByEmail(auth, "links." + key));

            string linked = null, facebook = null;
            FirebaseAuthManager.Linker.LinkViaGooglePlay("authcode-" + key, u => linked = u.UserId);
            FirebaseAuthManager.Linker.LinkByFacebook("token-" + key, u => facebook = u.UserId);
            Assert.Equal(user, linked);
            Assert.Equal(user, facebook);
            // With the static user cleared, signing in by the linked auth code must land on the
            // first user again.
            FirebaseAuthManager.User = null;
            auth.SignInViaGooglePlay("authcode-" + key);
            Assert.Equal(user, FirebaseAuthManager.User.UserId);

            // Another user cannot take over a linked credential: the error callback gets why, the user stays.
            var other = SignInByEmail(auth, "other-" + key);
            string error = null;
            // Only the error callback sets error, and the message it receives is compared word for
            // word below.
            FirebaseAuthManager.Linker.LinkByFacebook("token-" + key, u => linked = u.UserId, e => error = e);
            Assert.Equal("This credential is already associated with a different user account.", error);
            Assert.Equal(other, FirebaseAuthManager.User.UserId);
            // The Await extension passes a faulted task's exception message to onError, so error
            // becomes "Timed out.".
            System.Threading.Tasks.Task.FromException(new TimeoutException("Timed out.")).Await(onError: e => error = e);
            Assert.Equal("Timed out.", error);
        }

        [Fact]
        public void ContentAssetsTakeTheirDataStructsAndTheJniWrapperCreatesItsJavaObject()
        {
            var ids = ScriptableObject.CreateInstance<AdmobAdsIds>();
            // Each of the six fields gets a distinct value, so the ordered comparison below
            // catches any value copied into the wrong property.
            ids.ParseData(new AdmobAdsData
            {
                AppId_Android = "a1", AppId_IOS = "i1", InterstitialAdsIds_Android = "a2",
                InterstitialAdsIds_IOS = "i2", RewardAdsIds_Android = "a3", RewardAdsIds_IOS = "i3"
            });
            Assert.Equal(new[] { "a1", "i1", "a2", "i2", "a3", "i3" },
                new[] { ids.AppIdAndroid, ids.AppIdIos, ids.InterstitialAndroid, ids.InterstitialIos, ids.RewardAndroid, ids.RewardIos });

            var cars = new GameObject[3];
            var garage = ScriptableObject.CreateInstance<Garage>();
            garage.ParseData(new CarsData(cars));
            Assert.Same(cars, garage.Cars);
            // ParseData rejects a data struct of the wrong type with an InvalidCastException.
            Assert.Throws<InvalidCastException>(() => garage.ParseData(new AdmobAdsData()));

            GameObject[] powerUps = new GameObject[1], obstacles = new GameObject[2], moved = new GameObject[3], environment = new GameObject[4];
            var sky = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            var world = ScriptableObject.CreateInstance<GameWorld>();
            // The checks below require each array and the sprite to be kept as the same instance,
            // while the two materials are told apart by name.
            world.ParseData(new WorldData(null, powerUps, obstacles, moved, environment, sky, new Material("Road"), new Material("Earth")));
            Assert.Same(moved, world.MovedObjects);
            Assert.Same(environment, world.Environment);
            Assert.Same(obstacles, world.Obstacles);
            Assert.Same(powerUps, world.PowerUps);
            Assert.Same(sky, world.Sky);
            Assert.Equal(new[] { "Road", "Earth" }, new[] { world.Road.name, world.Earth.name });

            // The client wraps an arbitrary nonzero pointer. The call must make its own Java
            // object, so its RawObject is neither zero nor the client's.
            var client = new GoogleApiClient(new IntPtr(7));
            var call = new Games_BaseGamesApiMethodImpl<AnyResult>(client);
            Assert.NotEqual(IntPtr.Zero, call.RawObject);
            Assert.NotEqual(client.RawObject, call.RawObject);
        }
    }
}
