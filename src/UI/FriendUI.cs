/*
 * Fills one leaderboard row with its rank, picture, name and score. The four-argument SetData
 * writes the values as given. The five-argument one also shortens the score through ConvertText,
 * hides the picture when none is given and recolours the row when it is the player's.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class FriendUI : MonoBehaviour
    {
        public Text Id;
        public RawImage Pic;
        public Text Name;
        public Text Score;
        public Image Background;
        public Color Selected;
        
        public void SetData(string id, Texture2D pic, string userName, string score)
        {
            Id.text = id;
            Pic.texture = pic;
            Name.text = userName;
            Score.text = score;
        }
        
        public void SetData(string id, Texture2D pic, string userName, string score, bool isYou)
        {
            Id.text = id;
            Pic.texture = pic;
            Name.text = userName;
            Score.text = ConvertText(score);
            // A null picture hides the image object instead of leaving an empty texture on screen.
            if (pic == null)
            {
                Pic.gameObject.SetActive(false);
            }
            if (isYou)
            {
                Background.color = Selected;
                Id.color = Color.white;
                Name.color = Color.white;
                Score.color = Color.white;
            }
        }

        /// <summary>
        /// Shortens large scores to one decimal place, for example 2500000 becomes 2.5M and 1500
        /// becomes 1.5K; values below 1000 are shown in full.
        /// </summary>
        private string ConvertText(string input)
        {
            // long.Parse throws on an empty or non-numeric score string.
            var score = long.Parse(input);
            if (score/1000000f >= 1)
            {
                return (score / 1000000f).ToString("F1") + "M";
            }
            else if (score/1000f >= 1)
            {
                return (score / 1000f).ToString("F1") + "K";
            }
            // Scores under 1000 come back as the original string, not the parsed number.
            return input;
        }
    }
}
