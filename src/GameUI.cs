/*
 * Each frame, hides the score and coin labels during the tutorial and writes the session's current
 * score and the profile's coin count into them.
 */
using UnityEngine;
using UnityEngine.UI;
using Utilities.Profile;

public class GameUI : MonoBehaviour
{
    public Session ThisSession;
    public Text Score;
    public Text Coins;

    private void Update()
    {
        Score.gameObject.SetActive(!Session.isTutorial);
        Coins.gameObject.SetActive(!Session.isTutorial);
        Score.text = ThisSession.CurrentScore.ToString();
        Coins.text = PlayerProfile.Player.Coins.ToString();
    }
}
