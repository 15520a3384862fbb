/*
 * Each time it is enabled, the popup offers to continue the session for a rising coin price, or
 * once for free through a rewarded ad. It shows a countdown from the static Time.
 */
using BraroRix.Ads;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class SavePopup : MonoBehaviour
    {
        public static float Time;

        public Text Price;
        public Button Button;
        public Button FreeButton;
        public Text TimerText;
        public Session CurrentSession;

        private bool _firstTime = true;
        private bool _isAdClicked;
        private int _currentPrice = 50;
        private int _activationTimes;

        /// <summary>
        /// Every enable recomputes the price. Once the ad button has been clicked, later enables
        /// hide it.
        /// </summary>
        private void OnEnable()
        {
            UpdatePrice();
            FreeButton.interactable = AdsManager.Instance.IsAdInGameReady;

            if (_isAdClicked == false)
            {
                // The old listener is replaced, so repeated enables do not stack ad calls on one
                // click.
                if (FreeButton.interactable)
                {
                    FreeButton.onClick.RemoveAllListeners();
                    FreeButton.onClick.AddListener(() =>
                    {
                        CurrentSession.ShowRewardAd();
                        _isAdClicked = true;
                    });
                }
            }
            else
            {
                FreeButton.gameObject.SetActive(false);
            }
        }

        private void Update()
        {
            // The time is rounded up, so 3.2 shows as "4!".
            TimerText.text = Mathf.CeilToInt(Time) + "!";
        }

        public void UpdatePrice()
        {
            _currentPrice = IncreasePrice();
            Price.text = _currentPrice.ToString();
            Button.onClick.RemoveAllListeners();
            Button.onClick.AddListener(Buy);
        }

        /// <summary>
        /// The session gets the price as a negative amount.
        /// </summary>
        private void Buy()
        {
            CurrentSession.Buy(-_currentPrice);
        }

        /// <summary>
        /// The first call keeps the starting 50, and each later call doubles it: three enables give
        /// 50, 100, then 200.
        /// </summary>
        private int IncreasePrice()
        {
            if (_firstTime)
            {
                _firstTime = false;
                return _currentPrice;
            }
            _currentPrice *= 2;
            return _currentPrice;
        }
    }
}
