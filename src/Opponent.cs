/*
 * Shows a rival's picture and score on a platform as the player's session score nears it.
 * UpdateOpponent loads a rival and starts tracking. Each frame, Update compares the two scores and
 * pops the panel in or out around a 500-point gap. Once the gap drops under 100 it slides the
 * platform along Z until the player passes, then raises OnFinishOpponent.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Opponent : MonoBehaviour
{
    public RectTransform MovePlatform;

    public GameObject Data;

    public RawImage PlayerImage;

    public Text Score;

    public Vector3 StartPos;

    public event EventHandler OnFinishOpponent;

    private Session _session;

    private bool _startMove;
    private long _score;

    private bool _isTracking;

    private void Awake() => _session = UnityEngine.Object.FindObjectOfType<Session>();

    /// <summary>
    /// Updating opponent csore and image
    /// </summary>
    /// <param name="texture2D"></param>
    /// <param name="score"></param>
    public void UpdateOpponent(Texture2D texture2D, string score)
    {
        _isTracking = true;
        // long.Parse throws on text that is not a whole number.
        _score = long.Parse(score);
        _startMove = false;

        // Puts the platform back at its start position for the new rival.
        MovePlatform.localPosition = StartPos;
        PlayerImage.texture = texture2D;
        Score.text = score;
    }

    public void Show() => StartCoroutine(ShowData());

    public void Hide() => Data.SetActive(false);

    private void Update()
    {
        if (!_isTracking)
            return;

        long deltaScore = _score - _session.CurrentScore;//display when our score near opponent

        CheckOpponent(deltaScore);

        // A gap of exactly 500 changes nothing. Show runs only while the panel is hidden, and
        // ShowData activates the panel at once, so the pop-in starts only once.
        if (deltaScore < 500 && !Data.activeInHierarchy)
        {
            Show();
        }else if(deltaScore > 500 && Data.activeInHierarchy)
        {
            Hide();
        }

        if (_startMove)
        {
            // Maps a gap of 100..0 to 0..1. A gap of 50 gives 0.5, so z = 7.35 + 0.5 * (-30.35) ≈
            // -7.8; a gap of 0 or less gives 1.
            float time = Mathf.InverseLerp(100, 0, deltaScore);

            MovePlatform.localPosition = new Vector3(MovePlatform.localPosition.x, MovePlatform.localPosition.y, Mathf.Lerp(7.35f, -23f, time));

            if(time >= 1)
            {
                _startMove = false;
                // Done with this rival: the next UpdateOpponent starts the checks again.
                _isTracking = false;

                OnFinishOpponent?.Invoke(null, null);
            }
        }
    }

    private IEnumerator ShowData()
    {
        Data.SetActive(true);

        float timer = 0;

        // Scale rises to twice full size halfway through, then settles at 1, about one second in
        // all.
        AnimationCurve curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(.5f, 2f), new Keyframe(1, 1));

        while (timer <= 1)
        {
            float scale = curve.Evaluate(timer);

            Data.transform.localScale = new Vector3(scale, scale, scale);

            timer += Time.deltaTime;
            yield return null;
        }
    }

    private void CheckOpponent(long delta)
    {
        // Once set, _startMove stays true until the platform finishes, even if the gap grows
        // again.
        if(delta < 100)
        {
            _startMove = true;
        }
    }
}
