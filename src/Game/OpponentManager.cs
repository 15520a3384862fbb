/*
 * Builds a list of Facebook friends with their leaderboard high scores and photos, and feeds it
 * one entry at a time to an Opponent display. The constructor starts the friends request and the
 * leaderboard fetch, plus a WaitFriends coroutine that waits for both. WaitFriends then starts one
 * photo-and-score coroutine per friend, waits for all of them, pads a short list with placeholder
 * scores, sorts it and shows the first entry. Each OnFinishOpponent event makes Setup step to the
 * next friend, going from the lowest score up, and hides the Opponent after the last.
 */
using Facebook.Unity;
using UnityEngine;
using MiniJSON;
using System.Collections.Generic;
using System.Collections;
using Services;
using UnityEngine.Networking;

namespace Game
{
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

	public class OpponentManager
	{
		#region Variables

		private bool _isLeaderBoardFetched;
		private Opponent _opponent;
		public List<Friend> Friends;

		private List<object> FriendList;

		private MonoBehaviour _behaviour;
		private int _friendsCount;
		private int _doneCount;
		private int _currentIndex;

		#endregion

		public OpponentManager(MonoBehaviour behaviour, Opponent opponent)
		{
			_behaviour = behaviour;
			// When Facebook isn't initialized, the user isn't logged in, or the game is offline,
			// nothing starts: Friends stays null and no event is hooked.
			if (!FB.IsInitialized || !FB.IsLoggedIn || GameManager.OfflineMode) return;

			// The coroutine starts before FriendList and the leaderboard flag are set; its
			// WaitUntil keeps it idle until both the request callback and LeaderBoardFetched have
			// run.
			_behaviour.StartCoroutine(WaitFriends());
			_opponent = opponent;
			_opponent.OnFinishOpponent += Setup;
			LeaderboardManager.Instance.GetLeaderBoard(LeaderBoardFetched);
			FB.API(
				"/me/friends",
				HttpMethod.GET, result =>
				{
					if (!string.IsNullOrEmpty(result.Error) || result.Cancelled)
					{
						// An empty list rather than null still releases the wait in WaitFriends
						// after a failed or cancelled request.
						FriendList = new List<object>();
						return;
					}
					var dictionary = (Dictionary<string, object>) Json.Deserialize(result.RawResult);

					FriendList = (List<object>) dictionary["data"];
				}
			);
		}

		private void Setup(object sender, System.EventArgs e)
		{
			// _currentIndex starts at Friends.Count and counts down, and the list is sorted high
			// to low, so the lowest score is shown first; e.g. 6 entries show indexes 5 down to 0,
			// and the next call hides the Opponent.
			_currentIndex--;
			if (_currentIndex < 0)
			{
				_opponent.Hide();
				return;
			}

			_opponent.UpdateOpponent(Friends[_currentIndex].Photo, Friends[_currentIndex].Score.ToString());
		}

		private void LeaderBoardFetched()
		{
			_isLeaderBoardFetched = true;
		}

		private IEnumerator WaitFriends()
		{
			yield return new WaitUntil(()=> FriendList != null && _isLeaderBoardFetched);

			var count = 0;
			_doneCount = 0;
			_friendsCount = FriendList.Count; 
			Friends = new List<Friend>(_friendsCount);
			foreach (Dictionary<string, object> friend in FriendList)
			{
				_behaviour.StartCoroutine(
					GetFriendPhotoAndScore(friend["name"].ToString(), friend["id"].ToString(), count++));
			}

			// Each photo coroutine increments _doneCount once, even for friends without a score, so
			// this waits for all of them.
			yield return new WaitUntil(() => _doneCount == count);

			if (Friends.Count < 5)
			{
				// Fewer than 5 scored friends get five placeholders at 2500 steps above the last
				// added score; e.g. last score 1000 gives 3500, 6000, 8500, 11000 and 13500. The
				// list isn't sorted yet, so "last" means the most recently added entry.
				var lastScore = Friends.Count > 0 ? Friends[Friends.Count - 1].Score : 0;
				for (var i = 1; i <= 5; i++)
				{
					Friends.Add(new Friend(string.Empty, null, lastScore + 2500 * i));
				}
			}

			// The negated comparison sorts by score, highest first.
			Friends.Sort((s1, s2) => -s1.Score.CompareTo(s2.Score));
			_currentIndex = Friends.Count;

			Setup(null, null);
		}

		private IEnumerator GetFriendPhotoAndScore(string userName, string id, int listId)
		{
			Texture2D texture;
			using (UnityWebRequest photo =
				UnityWebRequestTexture.GetTexture("https://graph.facebook.com/" + id + "/picture?width=64&height=64"))
			{
				yield return photo.SendWebRequest();
				texture = string.IsNullOrEmpty(photo.error) ? DownloadHandlerTexture.GetContent(photo) : null;
			}

			// score stays 0 when the id isn't on the leaderboard or HighScore doesn't parse, and
			// such a friend is left out of Friends.
			long score = 0;
			foreach (Dictionary<string, object> entry in LeaderboardManager.Instance.LeaderBoard.Values)
			{
				if (id == entry["FacebookId"].ToString())
				{
					long.TryParse(entry["HighScore"].ToString(), out score);
					break;
				}
			}

			if (score > 0)
			{
				var friend = new Friend(userName, texture, score);
				Friends.Add(friend);
			}

			// The counter goes up after the add, so WaitFriends resumes only once each friend's
			// entry, if there is one, is already in Friends.
			_doneCount++;
		}
	}
}
