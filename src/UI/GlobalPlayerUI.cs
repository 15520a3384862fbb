/*
 * Fills one text-only leaderboard row with rank, name and score, and highlights it with Selected
 * and white text when it is the player's; colours are only set here, so a reused row keeps its
 * highlight.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class GlobalPlayerUI : MonoBehaviour
    {
        public Text Id;
        public Text Name;
        public Text Score;
        public Image Background;
        public Color Selected;

        public void SetData(string id, string userName, string score, bool isYou)
        {
            Id.text = id;
            Name.text = userName;
            Score.text = score;
            if (isYou)
            {
                Background.color = Selected;
                Id.color = Color.white;
                Name.color = Color.white;
                Score.color = Color.white;
            }
        }
    }
}
