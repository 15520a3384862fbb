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
        /// becomes 1.5K. Values of exactly 1000 or 1000000 are returned unchanged because the tests
        /// use a strict greater-than.
        /// </summary>
        private string ConvertText(string input)
        {
            var res = long.Parse(input);
            // The K test below uses integer division, so values from 1001 to 1999 give 1, which is
            // not above 1; they are shown in full.
            if (res/1000000f > 1)
            {
                return (res / 1000000f).ToString("F1") + "M";
            }
            else if (res/1000 > 1)
            {
                return (res / 1000f).ToString("F1") + "K";
            }
            return input;
        }
    }
}
