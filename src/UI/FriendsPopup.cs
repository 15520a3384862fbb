/*
 * Drives the leaderboard popup: a global top list and, when signed in to Facebook, a friends list.
 * On enable or on a new sign-in, state is reset and GetData requests the leaderboard and, if
 * logged in, the friend list and the player's picture, then starts ShowGlobal while WaitFriends
 * runs alongside. The coroutines coordinate only through shared fields: _isLeaderBoardFetched,
 * _friendList, _myPic, _doneCount, _timeOut and _isFriendsDone. WaitFriends starts one
 * GetFriendPhotoAndScore per friend and waits for all of them or a ten-second timeout. ShowGlobal
 * then builds the friend rows, copies up to 100 leaderboard entries into _players and creates the
 * global rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.MiniJSON;
using Facebook.Unity;
using Services;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Networking;
using UnityEngine.UI;
using Utilities;
using Utilities.Profile;
using Debug = UnityEngine.Debug;

namespace UI
{
    /// <summary>
    /// Name and high score copied from one leaderboard entry, read by GenerateGlobal to fill a
    /// global row.
    /// </summary>
    public struct GlobalPlayer
    {
        public readonly string Name;
        public readonly long Score;

        public GlobalPlayer(string name, long score)
        {
            Name = name;
            Score = score;
        }
    }

    public class FriendsPopup : MonoBehaviour
    {
        /// <summary>
        /// Number of ranked global rows; a player outside them gets one extra row labelled "..."
        /// after them.
        /// </summary>
        private const int LeaderBoardAmount = 100;

        [Header("Buttons")]
        public GameObject GlobalActive; 
        public GameObject GlobalInactive;
        public GameObject FriendActive;
        public GameObject FriendInactive;

        [Header("Controls")]
        public FriendUI FriendUI; 
        public RectTransform FriendsParent, GlobalParent;
        public ScrollRect FriendScroll, GlobalScroll;

        [Header("Labels")]
        public GameObject NoFriends, NoConnection;
        public ParticleSystem Loading;
        public Texture2D DefaultImage;

        /// <summary>
        /// The player plus each friend with photo and score; null until WaitFriends creates it,
        /// then appended to by the GetFriendPhotoAndScore coroutines.
        /// </summary>
        private List<Friend> _friends;
        private List<GlobalPlayer> _players;
        /// <summary>
        /// Raw entries of the Graph friends response; null until the request answers, empty when it
        /// fails or is cancelled.
        /// </summary>
        private List<object> _friendList;
        
        private bool _isLeaderBoardFetched;
        /// <summary>
        /// _friendsCount is the number of friends returned; _doneCount counts finished entries and
        /// starts at 1 for the player's own entry.
        /// </summary>
        private int _friendsCount, _doneCount;
        private bool _timeOut, _isFriendsDone;

        /// <summary>
        /// Static and not reset in OnEnable, so a picture from an earlier open is kept until a new
        /// request replaces it.
        /// </summary>
        private static Texture2D _myPic;

        /// <summary>
        /// Every per-fetch field is reset here because an earlier open may have left them set, and
        /// the waits in the coroutines depend on them starting null, false or zero.
        /// </summary>
        private void OnEnable()
        {
            AnalyticsEvent.ScreenVisit(ScreenName.Leaderboard);
            _friends = null;
            _players = null;
            _friendList = null;
            _isLeaderBoardFetched = false;
            _friendsCount = 0;
            _doneCount = 0;
            _timeOut = false;
            _isFriendsDone = false;
            SwitchToGlobal();
            GlobalActive.SetActive(true);
            GlobalInactive.SetActive(false);
            FriendActive.SetActive(false);
            FriendInactive.SetActive(true);
            GetData();
            // Subscribing lets a later Facebook login reload both lists while the popup is open.
            FacebookManager.OnTokenReceived += OnFacebookSignIn;
        }

        /// <summary>
        /// Reloads only when the token arrives with FB logged in, repeating OnEnable's reset after
        /// clearing the old rows.
        /// </summary>
        private void OnFacebookSignIn(object sender, AccessToken e)
        {
            if (FB.IsLoggedIn)
            {
                // Stops the previous fetch's coroutines so they don't add friends or rows to the
                // freshly reset lists.
                StopAllCoroutines();
                Clean();
                _friends = null;
                _players = null;
                _friendList = null;
                _isLeaderBoardFetched = false;
                _friendsCount = 0;
                _doneCount = 0;
                _timeOut = false;
                _isFriendsDone = false;
                SwitchToGlobal();
                GlobalActive.SetActive(true);
                GlobalInactive.SetActive(false);
                FriendActive.SetActive(false);
                FriendInactive.SetActive(true);
                GetData();
            }
        }

        /// <summary>
        /// Unsubscribes to match OnEnable and destroys every row, so the next open builds both
        /// lists anew.
        /// </summary>
        private void OnDisable()
        {
            FacebookManager.OnTokenReceived -= OnFacebookSignIn;
            foreach (var child in GlobalParent)
            {
                Destroy(((Transform) child).gameObject);
            }

            foreach (var child in FriendsParent)
            {
                Destroy(((Transform) child).gameObject);
            }
        }

        /// <summary>
        /// Only shows the global scroll and hides both status labels; the tab button objects are
        /// left as they are.
        /// </summary>
        public void SwitchToGlobal()
        {
            NoConnection.SetActive(false);
            NoFriends.SetActive(false);
            GlobalScroll.gameObject.SetActive(true);
            FriendScroll.gameObject.SetActive(false);
        }

        public void SwitchToFriends()
        {
            // Without a Facebook login the friends scroll shows the NoConnection label in place of
            // rows.
            if (!FB.IsLoggedIn)
            {
                NoConnection.SetActive(true);
                GlobalScroll.gameObject.SetActive(false);
                FriendScroll.gameObject.SetActive(true);
                return;
            }
            // A list is still null while WaitFriends has not finished; the friends scroll is then
            // shown as it is, and filled when ShowGlobal ends.
            if (_friendList?.Count == 0 || _friends?.Count == 0)
            {
                GlobalScroll.gameObject.SetActive(false);
                FriendScroll.gameObject.SetActive(true);
                NoFriends.SetActive(true);
                return;
            }
            GlobalScroll.gameObject.SetActive(false);
            FriendScroll.gameObject.SetActive(true);
        }

        /// <summary>
        /// Starts the loading effect and both fetches at once; ShowGlobal waits on their callbacks
        /// before building anything.
        /// </summary>
        private void GetData()
        {
            Loading.Play();
            // OnFetchLeaderBoard only raises _isLeaderBoardFetched; the entries themselves are
            // read from LeaderboardManager.Instance.LeaderBoard.
            LeaderboardManager.Instance.GetLeaderBoard(OnFetchLeaderBoard);
            if (FB.IsInitialized && FB.IsLoggedIn)
            {
                StartCoroutine(WaitFriends());
                // A failed request gives an empty list; WaitFriends stays blocked until this
                // callback sets _friendList.
                FB.API("/me/friends", HttpMethod.GET, result =>
                {
                    if (!string.IsNullOrEmpty(result.Error) || result.Cancelled)
                    {
                        _friendList = new List<object>();
                        return;
                    }
                    // The response is read as an object whose "data" array holds friend objects,
                    // each with the "name" and "id" keys used in WaitFriends.
                    var dict = (Dictionary<string, object>) Json.Deserialize(result.RawResult);
                    _friendList = (List<object>) dict["data"];
                });
                // The player's 64x64 picture; GetMyPic sets _myPic in both of its branches, which
                // is what WaitFriends waits for.
                FB.API("/me/picture?height=64&width=64", HttpMethod.GET, GetMyPic);
            }
            StartCoroutine(ShowGlobal());
        }

        /// <summary>
        /// On error or cancel DefaultImage is stored, so a failed request still releases the wait
        /// in WaitFriends.
        /// </summary>
        private void GetMyPic(IGraphResult result)
        {
            if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
            {
                _myPic = result.Texture;
            }
            else
            {
                _myPic = DefaultImage;
            }
        }

        /// <summary>
        /// Picks one of four layouts from the leaderboard size and the player's position (-1 when
        /// absent). Over 100 entries with the player outside the top 100: 100 rows plus a "..." row
        /// for the player. Over 100 with the player inside: 100 rows, the player's highlighted. Up
        /// to 100 and absent: every row plus a "..." row. Up to 100 and present: every row, the
        /// player's highlighted and given _myPic.
        /// </summary>
        private void GenerateGlobal()
        {
            // Compared directly with the 0-based row index i, so a position of 3 highlights the
            // row labelled 4.
            var currentIndex = LeaderboardManager.Instance.GetPlayerPosition(PlayerProfile.Player.UserName);

            //>100 && not found
            if (LeaderboardManager.Instance.LeaderBoard.Count > LeaderBoardAmount &&
                (currentIndex >= LeaderBoardAmount || currentIndex == -1))
            {
                // Runs to 100 inclusive: indexes 0-99 are the top entries and index 100 is the
                // player's extra row.
                for (int i = 0; i < LeaderBoardAmount + 1; i++)
                {
                    if (i == LeaderBoardAmount)
                    {
                        var global = Instantiate(FriendUI, GlobalParent).GetComponent<FriendUI>();
                        global.SetData("...", _myPic, PlayerProfile.Player.UserName,
                            PlayerProfile.Player.HighScore.ToString(), true);
                    }
                    else
                    {
                        var global = Instantiate(FriendUI, GlobalParent).GetComponent<FriendUI>();
                        // _players holds exactly the first 100 entries in this case, so i below
                        // 100 always has an entry.
                        global.SetData((i + 1).ToString(), DefaultImage, _players[i].Name,
                            _players[i].Score.ToString(), false);
                    }
                }
            }//more than 100, found
            else if (LeaderboardManager.Instance.LeaderBoard.Count > LeaderBoardAmount &&
                     currentIndex < LeaderBoardAmount)
            {
                for (int i = 0; i < LeaderBoardAmount; i++)
                {
                    var global =  Instantiate(FriendUI, GlobalParent).GetComponent<FriendUI>();
                    global.SetData((i+1).ToString(), DefaultImage, _players[i].Name,
                        _players[i].Score.ToString(), i == currentIndex);
                }
            }
            else if (LeaderboardManager.Instance.LeaderBoard.Count <= LeaderBoardAmount &&
                     currentIndex == -1)
            {
                // Inclusive bound: with 7 entries, indexes 0-6 are ranked rows and index 7 is the
                // player's "..." row.
                for (int i = 0; i <= LeaderboardManager.Instance.LeaderBoard.Count; i++)
                {
                    if (i == LeaderboardManager.Instance.LeaderBoard.Count)
                    {
                        var global = Instantiate(FriendUI, GlobalParent).GetComponent<FriendUI>();
                        global.SetData("...", _myPic, PlayerProfile.Player.UserName,
                            PlayerProfile.Player.HighScore.ToString(), true);
                    }
                    else
                    {
                        var global = Instantiate(FriendUI, GlobalParent).GetComponent<FriendUI>();
                        global.SetData((i + 1).ToString(), DefaultImage, _players[i].Name,
                            _players[i].Score.ToString(), false);
                    }
                }
            }
            else if (LeaderboardManager.Instance.LeaderBoard.Count <= LeaderBoardAmount &&
                     currentIndex != -1)
            {
                for (int i = 0; i < LeaderboardManager.Instance.LeaderBoard.Count; i++)
                {
                    var global = Instantiate(FriendUI, GlobalParent).GetComponent<FriendUI>();
                    // Only the player's own row gets _myPic; every other row uses DefaultImage.
                    global.SetData((i+1).ToString(), i == currentIndex ? _myPic : DefaultImage, _players[i].Name,
                        _players[i].Score.ToString(), i == currentIndex);
                }
            }
        }

        /// <summary>
        /// Waits until the leaderboard has arrived and, when logged in, until WaitFriends has
        /// finished, so friend rows exist before the global ones and before the loading effect
        /// stops.
        /// </summary>
        private IEnumerator ShowGlobal()
        {
            yield return new WaitUntil(() => _isLeaderBoardFetched);
            if (FB.IsLoggedIn)
            {
                // WaitFriends sets _isFriendsDone on an empty friend list, after every friend has
                // finished, or after its timeout.
                yield return new WaitUntil(() => _isFriendsDone);
            }
            // _friendsCount stays 0 when not logged in or with no friends, so no friend rows are
            // built then.
            if (_friendsCount > 0)
            {
                SetupFriends();
            }
            _players = new List<GlobalPlayer>();
            // Over 100 entries only the first 100 in LeaderBoard's enumeration order are copied;
            // that order sets the ranks shown.
            if (LeaderboardManager.Instance.LeaderBoard.Count > LeaderBoardAmount)
            {
                var i = 0;
                foreach (var player in LeaderboardManager.Instance.LeaderBoard)
                {
                    if (i == LeaderBoardAmount)
                    {
                        break;
                    }
                    // Each entry value is a dictionary whose "HighScore" is parsed as a long; a
                    // non-numeric value throws here.
                    _players.Add(new GlobalPlayer(player.Key, long.Parse(((Dictionary<string, object>) player.Value)["HighScore"].ToString())));
                    i++;
                }
            }
            else
            {
                foreach (var player in LeaderboardManager.Instance.LeaderBoard)
                {
                    // Either branch adds the entry with its parsed HighScore, so every entry is
                    // copied whether or not it matches a friend.
                    if (FB.IsLoggedIn && _friends != null &&
                        string.IsNullOrEmpty(_friends.FirstOrDefault(friend =>
                            friend.UserName == player.Key &&
                            friend.Score == long.Parse(((Dictionary<string, object>) player.Value)["HighScore"].ToString()))
                            .UserName))
                    {
                        var value = (Dictionary<string, object>) player.Value;
                        _players.Add(new GlobalPlayer(player.Key, long.Parse(value["HighScore"].ToString())));
                    }
                    else
                    {
                        var value = (Dictionary<string, object>) player.Value;
                        _players.Add((new GlobalPlayer(player.Key, long.Parse(value["HighScore"].ToString()))));
                    }
                }
            }
            GenerateGlobal();
            Loading.Stop();
            // The friends tab, tapped while the lists were loading, shows the friends now.
            if (FriendActive.activeSelf)
            {
                SwitchToFriends();
                yield break;
            }
            // Otherwise the global tab stays in view.
            GlobalScroll.gameObject.SetActive(true);
            FriendScroll.gameObject.SetActive(false);
        }

        /// <summary>
        /// Ranks follow _friends order, which WaitFriends has sorted by score, highest first; only
        /// the first word of each name is shown, and the row whose name equals the player's user
        /// name is highlighted.
        /// </summary>
        private void SetupFriends()
        {
            for (int i = 0; i < _friends.Count; i++)
            {
                var friend = Instantiate(FriendUI, FriendsParent).GetComponent<FriendUI>();
                var position = (i + 1).ToString();
                var photo = _friends[i].Photo;
                var userName = _friends[i].UserName.Split(' ')[0];
                friend.SetData(position, photo, userName, $"{_friends[i].Score}",
                    _friends[i].UserName == PlayerProfile.Player.UserName);
            }
        }

        /// <summary>
        /// Builds the friends list: the player comes first, then one photo and score request is
        /// started per friend, and completion is counted in _doneCount.
        /// </summary>
        private IEnumerator WaitFriends()
        {
            yield return new WaitUntil(() => _friendList != null && _isLeaderBoardFetched);
            
            // With no friends the player's own entry is never built and _friends stays null, so
            // SwitchToFriends shows the empty state from _friendList alone.
            _friendsCount = _friendList.Count;
            if (_friendsCount == 0)
            {
                _isFriendsDone = true;
                yield break;
            }
            
            // The player's own picture (DefaultImage when its request fails) must have arrived before
            // their entry is built; this wait has no timeout.
            yield return new WaitUntil(() => _myPic != null);
            object self;
            long myScore;
            // A player missing from the leaderboard, or with an unparsable HighScore, gets a score
            // of 0.
            if (LeaderboardManager.Instance.LeaderBoard.TryGetValue(PlayerProfile.Player.UserName, out self))
            {
                long.TryParse(((Dictionary<string, object>) self)["HighScore"].ToString(), out myScore);
            }
            else
            {
                myScore = 0;
            }
            // Capacity covers the player plus every friend.
            _friends = new List<Friend>(_friendsCount + 2);
            var friend = new Friend(PlayerProfile.Player.UserName, _myPic, myScore);
            _friends.Add(friend);
            // count starts at 1 for the player's own entry, so the wait ends when _doneCount equals
            // the number of friends plus one.
            var count = 1;
            _doneCount = 1;
            
            // Each coroutine appends its friend when its download finishes, so _friends is in
            // completion order until the sort below.
            foreach (var friendEntry in _friendList)
            {
                var dict = (Dictionary<string, object>)friendEntry;
                StartCoroutine(GetFriendPhotoAndScore(dict["name"].ToString(), dict["id"].ToString()));
                count++;    
            }
            StartCoroutine(TimeoutTimer());
            // Ends when every started request has added its friend, or when TimeoutTimer sets
            // _timeOut.
            yield return new WaitUntil(() => _doneCount == count || _timeOut);
            if (_timeOut)
            {
                // Both lists are emptied on timeout, so SwitchToFriends takes its NoFriends branch
                // and SetupFriends builds no rows from the cleared list.
                NoConnection.SetActive(true);
                Debug.LogError("Get friends timeout");
                _friends.Clear();
                _friendList.Clear();
            }
            else
            {
                // The negated comparison sorts highest first: scores 5, 20 and 10 become 20, 10
                // and 5, the player's entry included.
                _friends.Sort((s1, s2) => -s1.Score.CompareTo(s2.Score));
            }
            // Releases the second wait in ShowGlobal.
            _isFriendsDone = true;
        }

        /// <summary>
        /// Friends without a matching FacebookId in the leaderboard get a score of 0, and a failed
        /// picture download gets DefaultImage.
        /// </summary>
        private IEnumerator GetFriendPhotoAndScore(string userName, string id)
        {
            Texture2D pic;
            using (var webRequest = UnityWebRequestTexture.GetTexture($"https://graph.facebook.com/{id}/picture?width=64&height=64"))
            {
                yield return webRequest.SendWebRequest();
                pic = string.IsNullOrEmpty(webRequest.error) ? DownloadHandlerTexture.GetContent(webRequest) : DefaultImage;
            }
            long score = 0;
            // Linear search matching the Graph id against each entry's "FacebookId"; every entry
            // is expected to have that key.
            foreach (var entry in LeaderboardManager.Instance.LeaderBoard.Values)
            {
                var dict = (Dictionary<string, object>) entry;
                if (id == dict["FacebookId"].ToString())
                {
                    long.TryParse(dict["HighScore"].ToString(), out score);
                    break;
                }
            }
            var friend = new Friend(userName, pic, score);
            // Coroutines run on Unity's main thread, so these appends and the counter increase
            // need no locking.
            _friends.Add(friend);
            _doneCount++;
        }

        /// <summary>
        /// Started once per WaitFriends run; the check happens ten seconds later.
        /// </summary>
        private IEnumerator TimeoutTimer()
        {
            yield return new WaitForSeconds(10);
            // _doneCount starts at 1 for the player, so the flag is set while any friend response is
            // missing.
            _timeOut = _doneCount <= _friendsCount;
        }
        
        /// <summary>
        /// Callback handed to GetLeaderBoard; releases the waits in ShowGlobal and WaitFriends.
        /// </summary>
        private void OnFetchLeaderBoard()
        {
            _isLeaderBoardFetched = true;
        }
        
        /// <summary>
        /// Starts Facebook login only when FacebookManager is initialized; the popup reloads when
        /// OnTokenReceived is raised with FB logged in.
        /// </summary>
        public void ConnectFacebook()
        {
            if (FacebookManager.IsInitialized)
            {
                FacebookManager.Auth();
            }
        }

        /// <summary>
        /// Does nothing unless FacebookManager is initialized and the user is logged in.
        /// </summary>
        public void InviteFriends()
        {
            if (!FacebookManager.IsInitialized || !FB.IsLoggedIn)
            {
                return;
            }

            FacebookManager.Invite();
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame, so the removed rows still count as
        /// children until then.
        /// </summary>
        private void Clean()
        {
            foreach (var child in FriendsParent)
            {
                Destroy(((Transform) child).gameObject);
            }

            foreach (var child in GlobalParent)
            {
                Destroy(((Transform) child).gameObject);
            }
        }
    }
}
