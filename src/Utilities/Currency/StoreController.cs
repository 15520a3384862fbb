/*
 * Drives the coin store screen: it shows localized prices and the rewarded-ad coin amount, fades
 * top and bottom overlays as the list scrolls, and turns ad rewards and store purchases into
 * coins. BuyProduct remembers the chosen product and forwards a store key to PurchaseManager. When
 * PurchaseManager raises OnPurchase, OnPurchase uses that remembered product to pick the coin
 * amount and update achievements. Handlers are attached in OnEnable and detached in OnDisable and
 * OnDestroy, so rewards and purchases reach this screen only while it is enabled.
 */
using System;
using System.Collections.Generic;
using BraroRix.Ads;
using BraroRix.Purchasing;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Achievements;
using Utilities.Profile;
using Analytics = UnityEngine.Analytics;
using ValueType = Utilities.Achievements.ValueType;

namespace Utilities.Currency
{
    public class StoreController : MonoBehaviour
    {
        public UIMainMenu MainMenuUI;
        
        public Image TopAlpha;
        public Image BottomAlpha;

        //Content
        public RectTransform Content;
        
        private const float Height = 183.7f;
        private const float LineHeight = 10.3f; //1 coin height
        
        private PurchaseManager _purchaseManager;
        private AdsManager _adsManager;

        /// <summary>
        /// Set only by BuyProduct and read by OnPurchase, so any OnPurchase event grants coins for
        /// the last product passed to BuyProduct.
        /// </summary>
        private Product _possiblePurchase;

        public Button WatchButton;
        public Text RewardAdText;
        
        public Text[] TextData;

        private void UpdateContent()
        {
            // Sizes the scroll content to six item rows plus one coin line: 183.7 × 6 + 10.3 =
            // 1112.5, keeping the current width.
            float totalHeight = Height * 6 + LineHeight;
            Content.sizeDelta = new Vector2(Content.sizeDelta.x, totalHeight);
        }

        private void Awake()
        {
            // Read once here, so a reward value changed by a later RemoteSettings fetch only shows
            // when this object is created again.
            RewardAdText.text = RemotePlayer.Reward.ToString();

            _purchaseManager = FindObjectOfType<PurchaseManager>();
            _adsManager = FindObjectOfType<AdsManager>();
            
            // TextData index i shows the price of product index i, so the array order must match
            // PurchaseManager's product order. Each space becomes a line break, so a multi-word
            // price wraps onto separate lines.
            for (int i = 0; i < TextData.Length; i++)
            {
                TextData[i].text = _purchaseManager.GetLocalPrice(i).Replace(' ', '\n');
            }
        }

        private void Update()
        {
            // The top overlay fades in over the first 50 units of scroll: y = 25 gives alpha 0.5,
            // y ≥ 50 gives 1, and y ≤ 0 gives 0.
            float alpha = Mathf.Lerp(0, 1, Mathf.Clamp01(Content.anchoredPosition.y / 50));
            TopAlpha.color = new Color(1, 1, 1, alpha);

            // The bottom overlay fades out over 210 units: y = 105 gives 0.5, and y ≥ 210 gives 0.
            float bottomAlpha = Mathf.Lerp(1, 0, Mathf.Clamp01(Content.anchoredPosition.y / 210));
            BottomAlpha.color = new Color(1, 1, 1, bottomAlpha);
        }
        
        private void OnEnable()
        {
            Analytics.AnalyticsEvent.ScreenVisit("Store", new Dictionary<string, object>() { { "Platform", "Android" } });
            
            // Awake has already found both managers, because Unity runs Awake before OnEnable on
            // the same object.
            _adsManager.OnRewarded += OnRewarded;
            _purchaseManager.OnPurchase += OnPurchase;

            // Ad readiness is checked only on enable, so the button does not change while the
            // screen stays open.
            WatchButton.interactable = _adsManager.IsAdInMenuReady;
        }

        private void OnDisable()
        {
            _purchaseManager.OnPurchase -= OnPurchase;
            _adsManager.OnRewarded -= OnRewarded;
        }
        
        /// <summary>
        /// Repeats the removal done in OnDisable; removing a handler that is no longer attached
        /// leaves the event unchanged.
        /// </summary>
        private void OnDestroy()
        {
            _purchaseManager.OnPurchase -= OnPurchase;
            _adsManager.OnRewarded -= OnRewarded;
        }
        
        private void OnRewarded(object sender, EventArgs e)
        {
            // The true flag makes PlayerProfile push the new coin total to Firebase when the game
            // is online.
            PlayerProfile.AddCoins(RemotePlayer.Reward, true);
            if (MainMenuUI)
            {
                MainMenuUI.UpdateData();
            }
        }
        
        public void RestorePurchases()
        {
            _purchaseManager.RestorePurchases();
        }

        public void WatchAd()
        {
            Analytics.AnalyticsEvent.AdOffer(true,
                !_adsManager.IsUnityAds ? Analytics.AdvertisingNetwork.AdMob : Analytics.AdvertisingNetwork.UnityAds);
            
            _adsManager.ShowRewardAd(ShowingPlace.Store);
        }
        
        public void BuyProduct(int product)
        {
            Analytics.AnalyticsEvent.StoreItemClick(Analytics.StoreType.Premium, ((Product)product).ToString());
            
            // Stored before the purchase starts, so OnPurchase can tell which pack was bought.
            _possiblePurchase = (Product) product;
            string key = "";
            switch ((Product)product)
            {
                case Product.coin1:
                    key = "coins1";
                    break;
                case Product.coin2:
                    key = "coins2";
                    break;
                case Product.coin3:
                    key = "coins3";
                    break;
                case Product.coin4:
                    key = "coins4";
                    break;
                case Product.coin5:
                    key = "coins5";
                    break;
            }
            
            _purchaseManager.BuyProduct(key);
        }

        private void OnPurchase(object sender, EventArgs e)
        {
            int count = 0;
            
            // Pack sizes are coin1 100, coin2 500, coin3 1200, coin4 2500 and coin5 10000; coin5
            // also counts one Sponsor action.
            switch (_possiblePurchase)
            {
                case Product.coin1:
                    count = 100;
                    break;
                case Product.coin2:
                    count = 500;
                    break;
                case Product.coin3:
                    count = 1200;
                    break;
                case Product.coin4:
                    count = 2500;
                    break;
                case Product.coin5:
                    count = 10000;
                    
                    var type = AchievementManager.Instance.GetNeededType(ValueType.Sponsor);
                    // Achievement actions are reported only when GetNeededType returns a type for
                    // that value kind.
                    if (type != null)
                    {
                        AchievementManager.Instance.OnAchievementAction(ValueType.Sponsor, 1);
                    }
                    
                    break;
            }

            if (_possiblePurchase != Product.none)
            {
                var type = AchievementManager.Instance.GetNeededType(ValueType.Packs);
                if (type != null)
                {
                    AchievementManager.Instance.OnAchievementAction(ValueType.Packs, true);
                }   
            }
            
            if (count > 0)
            {
                var type = AchievementManager.Instance.GetNeededType(ValueType.Coins);
                if (type != null)
                {
                    // Reports the total after this purchase, before AddCoins applies it; e.g. 300
                    // coins plus a coin2 pack gives 800.
                    AchievementManager.Instance.OnAchievementAction(ValueType.Coins, PlayerProfile.Player.Coins + count);
                }   
                
                // No launch ad for AdsTimerWhenPurchase days, stored as PlayerResolver.RegisterPlayer stores it.
                PlayerPrefs.SetString("AvaliableAds", DateTime.Now.AddDays(RemotePlayer.AdsTimerWhenPurchase).ToShortDateString());
            }
            
            // Runs even when count is 0, which still saves the profile.
            PlayerProfile.AddCoins(count, true);
            if (MainMenuUI)
            {
                MainMenuUI.UpdateData();   
            }
        }
    }
}
