/*
 * Shows the end-of-run score and coins, plus a friends ranking built from Facebook when the player
 * is signed in. GetData starts three async fetches: the friends list, the player's own picture and
 * the shared leaderboard. It also starts WaitFriends, which waits for all three to arrive.
 * WaitFriends then fetches each friend's photo and score in parallel coroutines, counted through
 * _doneCount, under a 10-second timeout. Finally it sorts the results, the player included, and
 * builds one UI row per entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;
using Facebook.Unity;
using Services;
using Services.Utilities;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Utilities.Profile;
using Debug = UnityEngine.Debug;

namespace UI
{
    /// <summary>
    /// Holds one ranking row: display name, 64-pixel photo and high score.
    /// </summary>
    public struct Friend
    {
        public string UserName;
        public Texture2D Photo;
        public long Score;

        public Friend(string userName, Texture2D photo, long score)
        {
            UserName = userName;
            Photo = photo;
            Score = score;
        }
    }

    public class ScorePopup : MonoBehaviour
    {
        public Text ScoreResult;
        public Text TotalCoins;
        public GameObject NoConnection;
        public GameObject FriendsUI;
        public RectTransform FriendUIParent;
        public List<Friend> Friends;
        public Animator Blink;

        private List<object> FriendList;
        private bool _isLeaderBoardFetched;
        private bool _isLeaderBoardReady;
        private int _friendsCount;
        private int _doneCount;
        private bool _timeOut;
        private Texture2D _myPic;
        private Session _session;

        /// <summary>
        /// Session has to be in the scene. The token handler is added on every enable and removed
        /// on disable, so it fires only while the popup is shown.
        /// </summary>
        private void OnEnable()
        {
            _session = FindObjectOfType<Session>();
            if (_session.IsHighScoreReached)
            {
                Blink.SetTrigger("Blink");
            }

            ScoreResult.text = _session.CurrentScore.ToString();
            TotalCoins.text = PlayerProfile.Player.Coins.ToString();
            FacebookManager.OnTokenReceived += OnFacebookSignIn;
            GetData();
        }

        private void OnDisable()
        {
            FacebookManager.OnTokenReceived -= OnFacebookSignIn;
        }

        /// <summary>
        /// A sign-in while the popup is open hides the no-connection notice and fetches the data
        /// again.
        /// </summary>
        private void OnFacebookSignIn(object sender, AccessToken e)
        {
            if (FB.IsLoggedIn)
            {
                NoConnection.SetActive(false);
                GetData();
            }
            else
            {
                NoConnection.SetActive(true);
            }
        }

        public void GetData()
        {
            // Without a signed-in Facebook session nothing is fetched, and only the no-connection
            // notice shows.
            if (FB.IsInitialized && FB.IsLoggedIn)
            {
                StartCoroutine(WaitFriends());
                LeaderboardManager.Instance.GetLeaderBoard(LeaderBoardFetched);
                FB.API("/me/friends", HttpMethod.GET, res =>
                {
                    // A failed or canceled request sets an empty list, so WaitFriends ends without
                    // building rows.
                    if (!string.IsNullOrEmpty(res.Error) || res.Cancelled)
                    {
                        FriendList = new List<object>();
                        return;
                    }
                    var responseObject = Json.Deserialize(res.RawResult) as Dictionary<string, object>;
                    FriendList = (List<object>)responseObject["data"];
                });

                FB.API("/me/picture?height=64&width=64", HttpMethod.GET, GetMyPic);
            }
            else
            {
                NoConnection.SetActive(true);
            }
        }

        private void GetMyPic(IGraphResult result)
        {
            if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
            {
                _myPic = result.Texture;
            }
            else
            {
                // A failed picture request falls back to a white texture, so the wait in
                // WaitFriends still ends.
                _myPic = Texture2D.whiteTexture;
            }
        }

        private void LeaderBoardFetched()
        {
            _isLeaderBoardFetched = true;
        }

        IEnumerator WaitFriends()
        {
            // If any of the three never arrives this keeps waiting; a failed friends or picture
            // request gives no friends or a white picture.
            yield return new WaitUntil(() =>
                FriendList != null &&
                _isLeaderBoardFetched
                && _myPic != null);
            var count = 0;
            _doneCount = 0;
            _timeOut = false;
            _friendsCount = FriendList.Count;
            Friends = new List<Friend>(_friendsCount);
            // Old rows are removed before any new ones are built.
            foreach (Transform row in FriendUIParent)
            {
                Destroy(row.gameObject);
            }
            // With no friends, no rows are built, not even one for the player.
            if (_friendsCount == 0)
            {
                yield break;
            }
            foreach (Dictionary<string, object> friend in FriendList)
            {
                StartCoroutine(GetFriendPhotoAndScore(friend["name"].ToString(), friend["id"].ToString()));
                count++;
            }
            // Each GetFriendPhotoAndScore raises _doneCount by one. The wait ends when all have
            // finished or after 10 seconds.
            StartCoroutine(TimeoutTimer());
            yield return new WaitUntil(() => _doneCount == count || _timeOut);
            // The player's own row is added after all friends, so a score tie can still place it
            // anywhere after sorting.
            Friends.Add(new Friend(PlayerProfile.Player.UserName, _myPic, PlayerProfile.Player.HighScore));
            if (_timeOut)
            {
                Debug.LogError("Get friends timeout") ;
                Friends.Clear();
                FriendList.Clear();
            }
            else
            {
                // Negating the comparison sorts by score in descending order. For example, friends
                // with 120 and 40 and the player with 80 give the rows 1: 120, 2: 80, 3: 40.
                Friends.Sort(((s1, s2) => -s1.Score.CompareTo(s2.Score)));
                SetupFriends();
            }
        }

        void SetupFriends()
        {
            for (int index = 0; index < Friends.Count; index++)
            {
                FriendUI friendUI = Instantiate(FriendsUI, FriendUIParent, false).GetComponent<FriendUI>();
                // Ranks start at 1. Only the first word of the name is shown, and the row is
                // flagged as the player's when the name matches PlayerProfile.Player.UserName.
                friendUI.SetData((index + 1).ToString(), Friends[index].Photo
                    , Friends[index].UserName.Split(' ')[0]
                    , Friends[index].Score.ToString()
                    , Friends[index].UserName == PlayerProfile.Player.UserName);
            }
        }

        IEnumerator TimeoutTimer()
        {
            yield return new WaitForSeconds(10);
            // The timeout counts only if some friend has not finished after 10 seconds.
            _timeOut = _doneCount < _friendsCount;
        }

        IEnumerator GetFriendPhotoAndScore(string userName, string id)
        {
            Texture2D photo;
            using (UnityWebRequest webRequest = UnityWebRequestTexture.GetTexture
                ("https://graph.facebook.com/" + id + "/picture?width=64&height=64"))
            {
                yield return webRequest.SendWebRequest();
                // A failed photo request gives a white texture.
                photo = string.IsNullOrEmpty(webRequest.error) ? DownloadHandlerTexture.GetContent(webRequest) : Texture2D.whiteTexture;
            }

            long score = 0;
            // The score comes from the leaderboard entry whose FacebookId matches the friend's id.
            // With no match, or a value that does not parse, the score stays 0.
            foreach (Dictionary<string, object> val in LeaderboardManager.Instance.LeaderBoard.Values)
            {
                if (id == val["FacebookId"].ToString())
                {
                    long.TryParse(val["HighScore"].ToString(), out score);
                    break;
                }
            }

            var friend = new Friend(userName, photo, score);
            Friends.Add(friend);
            _doneCount++;
        }

        public void ConnectFacebook()
        {
            if (FacebookManager.IsInitialized)
            {
                FacebookManager.Auth();
            }
        }

        public void InviteFriends()
        {
            if (FacebookManager.IsInitialized)
            {
                FacebookManager.Invite();
            }
        }
    }
}
