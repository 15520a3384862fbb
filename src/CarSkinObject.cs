/*
 * Drives one car slot in the skin list. Init shows a price label for a Closed car, or a toggle for
 * an Opened or Selected one. Action selects an owned car, buys a coin-priced one, or starts a
 * rewarded ad for an ad-priced one. For ad cars the price is the number of ads still to watch;
 * each reward lowers it by one and reports it to CarSkinController. At zero the car becomes
 * Selected and a car achievement may be recorded.
 */
using BraroRix.Ads;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Achievements;
using Utilities.Profile;

public class CarSkinObject : MonoBehaviour
{
    private SkinState _state;
    public Toggle Toggle;
    public GameObject BuyText;

    private int _price;
    private PriceType _type;

    private int _index;

    private CarSkinController _controller;

    // The slot whose ad is showing.
    private static CarSkinObject _watching;

    /// <summary>
    /// Only ad-priced slots subscribe; this reads _type as Init last set it.
    /// </summary>
    private void OnEnable()
    {
        if(_type == PriceType.Ads)
            AdsManager.Instance.OnRewarded += OnAdRewarded;
    }

    private void OnAdRewarded(object sender, System.EventArgs e)
    {
        // Only the reward of this slot's own ad counts.
        if (_watching != this) return;
        _watching = null;
        // Example: a car stored with price 3 drops to 2 and is saved with its current state. On
        // the third reward the price reaches 0, and a second UpdateStore call marks the car
        // Selected.
        _price--;
        _controller.UpdateStore(_index, _price, _state);
        if (_price == 0)
        {
            _controller.UpdateStore(_index, _price, SkinState.Selected);
            if (AchievementManager.Instance.GetNeededType(ValueType.Cars) != null) 
                AchievementManager.Instance.OnAchievementAction(ValueType.Cars, true);
        }
    }

    private void OnDisable()
    {
        AdsManager.Instance.OnRewarded -= OnAdRewarded;
    }

    public void Init(int index, int price, PriceType priceType, SkinState state)
    {
        _index = index;
        _type = priceType;
        _state = state;

        _price = price;
        
        switch (_state)
        {
            case SkinState.Closed:
                Toggle.gameObject.SetActive(false);
                BuyText.SetActive(true);
                BuyText.GetComponentInChildren<Text>().text = _price.ToString();
                break;
            case SkinState.Opened:
                Toggle.gameObject.SetActive(true);
                BuyText.SetActive(false);
                Toggle.isOn = false;
                break;
            case SkinState.Selected:
                Toggle.gameObject.SetActive(true);
                BuyText.SetActive(false);
                Toggle.isOn = true;
                break;
        }

        // Looks up the controller on each Init so that rewards and purchases report back to the
        // scene's CarSkinController.
        _controller = FindObjectOfType<CarSkinController>();
    }


    public void Action()
    {
        if (_state == SkinState.Selected) return;
        if (_state == SkinState.Opened)
        {
            _controller.UpdateStore(_index, 0, SkinState.Selected);
        }
        else
        {
            if (_type == PriceType.Ads)
            {
                WatchAd();
            }
            else
            {
                Buy();
            }
        }
    }

    private void Buy()
    {
        // The first callback calls the controller's OnPaymentReject. The second selects the car at
        // price 0 and may record a car achievement.
        PlayerProfile.RemoveCoins(_price, true, 
            () => { _controller.OnPaymentReject(); }, 
            () =>
            {
                _controller.UpdateStore(_index, 0, SkinState.Selected);
                if (AchievementManager.Instance.GetNeededType(ValueType.Cars).HasValue)
                    AchievementManager.Instance.OnAchievementAction(ValueType.Cars, true);
            });
    }

    private void WatchAd()
    {
        // When no menu ad is ready, an info popup is shown; the ad request still follows.
        if (!AdsManager.Instance.IsAdInMenuReady)
        {
            FindObjectOfType<InfoPopup>().Show(InfoPopup.InfoType.Ads);
        }
        
        _watching = this;
        AdsManager.Instance.ShowRewardAd(ShowingPlace.Store);
    }
}
