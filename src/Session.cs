/*
 * Runs a play session. It resets speed and score on start, ramps GameMovement.Speed up, counts
 * score faster as speed grows, credits coins to the profile and achievements, and on end saves
 * coins and records a new high score. Awake sends the start event, builds the opponent manager and
 * clears the playing and tutorial flags. StartGameNow, which StartTrigger calls, begins play.
 * Setting isTutorial also locks or frees the PlayerController, so one must exist in the scene.
 */
using UnityEngine;
using System.Collections;
using Utilities.Profile;
using Utilities.Achievements;
using Services.Firebase;
using UnityEngine.Analytics;

/// <summary>
/// Manage Gameplay. Count scores
/// </summary>
public class Session : MonoBehaviour
{
    public bool IsHighScoreReached;
    private const float MIN_SPEED = 0.5f;
    private float _timer;

    [HideInInspector]
    public long CurrentScore;
    private int _collectedCoins;

    private Game.OpponentManager _opponentManager;

    /// <summary>
    /// Static so Tutorial can toggle it. The setter stores the flag and also switches the
    /// controller's move constraints.
    /// </summary>
    private static bool _isTutorial;
    public static bool isTutorial
    {
        get
        {
            return _isTutorial;
        }
        set
        {
            _isTutorial = value;
            FindObjectOfType<PlayerController>().Constrains = _isTutorial ? PlayerController.MoveConstrains.BlockEverything : PlayerController.MoveConstrains.Allow;
        }

    }

    private void Awake()
    {
        AnalyticsEvent.GameStart();
        _opponentManager = new Game.OpponentManager(this, FindObjectOfType<Opponent>());
        PlayerController.IsPlaying = false;
        isTutorial = false;
    }

    public void StartGameNow()
    {
        PlayerController.IsPlaying = true;
        GameMovement.Speed = 1;
        GameMovement.Boost = false;
        _timer = .0f;
        CurrentScore = 0;
        // A tutorial run ramps to speed 3; a normal run ramps to 12.
        StartCoroutine(isTutorial ? SpeedUpSlow(3f) : SpeedUpSlow(12));
    }

    /// <summary>
    /// Ramps from 1 to the target over about four seconds, since timer gains a quarter per second,
    /// then sets the target exactly.
    /// </summary>
    private IEnumerator SpeedUpSlow(float target)
    {
        float timer = 0;
        while (timer < 1)
        {
            GameMovement.Speed = Mathf.Lerp(1, target, timer);
            timer += Time.deltaTime / 4;
            yield return null;
        }
        GameMovement.Speed = target;
    }

    private void OnDestroy()
    {
        AudioController.Instance.DisableMusic();
    }

    private void Update()
    {
        // No score is counted before start or during the tutorial.
        if (PlayerController.IsPlaying && !isTutorial)
        {
            _timer += Time.deltaTime;
            // The divisor is speed minus 0.5, clamped to 0.5 through 20. At speed 1, it clamps to
            // 0.5, giving a point every 0.5 seconds. At speed 12, it is 11.5, giving a point about
            // every 0.022 seconds. The timer resets to zero, so at most one point is added per
            // Update.
            if (_timer > .25f / Mathf.Clamp(GameMovement.Speed - MIN_SPEED, MIN_SPEED, 20))
            {
                _timer = 0;
                CurrentScore++;
            }
        }
    }

    public void ShowRewardAd()
    {
        // Freezes game time before requesting the rewarded ad.
        Time.timeScale = 0;
        BraroRix.Ads.AdsManager.Instance.ShowRewardAd(BraroRix.Ads.ShowingPlace.InGame);
    }

    /// <summary>
    /// A positive amount credits coins. A zero or negative amount is a payment of its absolute
    /// value, made only if the player has enough coins, and then triggers the save-screen action.
    /// For example, Buy(-50) with 80 coins leaves 30.
    /// </summary>
    public void Buy(int amount)
    {
        if (amount > 0)
        {
            PlayerProfile.AddCoins(amount);
            AnalyticsEvent.ItemAcquired(AcquisitionType.Soft, "Receive coins", amount, "Coin", PlayerProfile.Player.Coins);
        }
        else
        {
            if (PlayerProfile.Player.Coins >= Mathf.Abs(amount))
            {
                PlayerProfile.Player.Coins += amount;
                AnalyticsEvent.ItemSpent(AcquisitionType.Soft, "Revive payment", Mathf.Abs(amount), "Coin", PlayerProfile.Player.Coins);
                FindObjectOfType<PopupInGameManager>().OnSaveScreenAction();
            }
        }
    }

    /// <summary>
    /// Increments both the run's count and the profile total. Achievements receive the values only
    /// when the manager is initialized and a matching type is requested.
    /// </summary>
    public void AddCoin()
    {
        _collectedCoins++;
        PlayerProfile.Player.Coins++;
        if (AchievementManager.IsInitialized)
        {
            if (AchievementManager.Instance.GetNeededType(ValueType.CoinsInGame).HasValue)
            {
                AchievementManager.Instance.OnAchievementAction(ValueType.CoinsInGame, _collectedCoins, false, false);
            }

            if (AchievementManager.Instance.GetNeededType(ValueType.Coins).HasValue)
            {
                AchievementManager.Instance.OnAchievementAction(ValueType.Coins, PlayerProfile.Player.Coins, true, true);
            }
        }
    }

    public void EndSession()
    {
        AnalyticsEvent.GameOver();
        // Saves coins on every end, before the high-score check.
        PlayerProfile.Save(PlayerFields.Coins, true);
        // The comparison is strict, so tying the high score does not set IsHighScoreReached.
        if (CurrentScore > PlayerProfile.Player.HighScore)
        {
            IsHighScoreReached = true;
            PlayerProfile.UpdateHighScore(CurrentScore);

            AnalyticsEvent.Custom("Update Highscore", new System.Collections.Generic.Dictionary<string, object>
        {
            { "Player's High Score", CurrentScore.ToString()}
        });
        }
    }
}
