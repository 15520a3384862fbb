/*
 * Holds game tuning values (ad timers, two car prices and price types, a reward amount and a
 * UseAdmob float) in static properties, so other classes can read them without a reference. Awake
 * fills them from values cached in PlayerPrefs, or from the inspector defaults on first run, and
 * then subscribes to Unity RemoteSettings. Each completed fetch overwrites them from the server,
 * again falling back to the defaults, and writes them to the cache only when the server reports a
 * change. The PlayerPrefs keys and the RemoteSettings keys differ for the prices and the reward,
 * so both methods must keep the same mapping.
 */
using UnityEngine;

public class RemotePlayer : MonoBehaviour
{
    public int DefaultPriceCar1Type;

    /// <summary>
    /// Set to true once a fetch reports changed settings; nothing here resets it.
    /// </summary>
    public static bool IsSettingsChanged = false;
    
    public static float UseAdmob { get; private set; }
    public static int Reward { get; private set; }
    public static int Price1 { get; private set; }
    public static int Price2 { get; private set; }
    public static int PriceType1 { get; private set; }
    public static int PriceType2 { get; private set; }
    public static int AdsTimerWhenRegister { get; private set; }
    public static int AdsTimerWhenPurchase { get; private set; }

    public float DefaultUseAdmob = 0.5f;
    public int DefaultReward = 5;
    public int DefaultPriceCar1 = 2000;
    public int DefaultPriceCar2 = 10;
    public int DefaultPriceCar2Type = 1;
    public int DefaultAdsTimerWhenRegister = 3;
    public int DefaultAdsTimerWhenPurchase = 7;

    private void Awake()
    {
        AdsTimerWhenRegister = PlayerPrefs.HasKey("AdsTimerWhenRegister")
            ? PlayerPrefs.GetInt("AdsTimerWhenRegister")
            : DefaultAdsTimerWhenRegister;
        
        AdsTimerWhenPurchase = PlayerPrefs.HasKey("AdsTimerWhenPurchase")
            ? PlayerPrefs.GetInt("AdsTimerWhenPurchase")
            : DefaultAdsTimerWhenPurchase;
        
        Price1 = PlayerPrefs.HasKey("Car1_Price")
            ? PlayerPrefs.GetInt("Car1_Price")
            : DefaultPriceCar1;

        Price2 = PlayerPrefs.HasKey("Car2_Price")
            ? PlayerPrefs.GetInt("Car2_Price")
            : DefaultPriceCar2;

        PriceType1 = PlayerPrefs.HasKey("Car1_PriceType")
            ? PlayerPrefs.GetInt("Car1_PriceType")
            : DefaultPriceCar1Type;
        
        PriceType2 = PlayerPrefs.HasKey("Car2_PriceType")
            ? PlayerPrefs.GetInt("Car2_PriceType")
            : DefaultPriceCar2Type;
            
        UseAdmob = PlayerPrefs.HasKey("UseAdmob")
            ? PlayerPrefs.GetFloat("UseAdmob")
            : DefaultUseAdmob;

        Reward = PlayerPrefs.HasKey("RewardAds")
            ? PlayerPrefs.GetInt("RewardAds")
            : DefaultReward;

        // From here on, each completed RemoteSettings fetch calls RemoteSettingsOnCompleted on
        // this instance.
        UnityEngine.RemoteSettings.Completed += RemoteSettingsOnCompleted;
    }

    /// <summary>
    /// The statics take the server value or the inspector default on every completion, even when
    /// settingsChanged is false; only the PlayerPrefs write-back waits for a reported change. A key
    /// missing on the server gives its default, e.g. Reward becomes DefaultReward 5 when
    /// RewardValue is absent.
    /// </summary>
    private void RemoteSettingsOnCompleted(bool wasUpdatedFromServer, bool settingsChanged, int serverResponse)
    {
        AdsTimerWhenRegister = UnityEngine.RemoteSettings.GetInt("AdsTimerWhenRegister", DefaultAdsTimerWhenRegister);
        AdsTimerWhenPurchase = UnityEngine.RemoteSettings.GetInt("AdsTimerWhenPurchase", DefaultAdsTimerWhenPurchase);
        
        Price1 = UnityEngine.RemoteSettings.GetInt("Price_Car_1", DefaultPriceCar1);
        Price2 = UnityEngine.RemoteSettings.GetInt("Price_Car_2", DefaultPriceCar2);

        PriceType1 = UnityEngine.RemoteSettings.GetInt("Price_Car1_Type", DefaultPriceCar1Type);
        PriceType2 = UnityEngine.RemoteSettings.GetInt("Price_Car2_Type", DefaultPriceCar2Type);
        
        Reward = UnityEngine.RemoteSettings.GetInt("RewardValue", DefaultReward);
        
        UseAdmob = UnityEngine.RemoteSettings.GetFloat("UseAdmob", DefaultUseAdmob);

        if (settingsChanged)
        {
            IsSettingsChanged = true;
            
            // Written under the cache keys that Awake reads, e.g. Price_Car_1 from the server is
            // stored as Car1_Price, so the next launch starts from these values.
            UnityEngine.PlayerPrefs.SetInt("Car1_Price", Price1);
            UnityEngine.PlayerPrefs.SetInt("Car2_Price", Price2);

            UnityEngine.PlayerPrefs.SetInt("Car1_PriceType", PriceType1);
            UnityEngine.PlayerPrefs.SetInt("Car2_PriceType", PriceType2);

            UnityEngine.PlayerPrefs.SetInt("RewardAds", Reward);

            UnityEngine.PlayerPrefs.SetFloat("UseAdmob", UseAdmob);

            UnityEngine.PlayerPrefs.SetInt("AdsTimerWhenPurchase", AdsTimerWhenPurchase);
            UnityEngine.PlayerPrefs.SetInt("AdsTimerWhenRegister", AdsTimerWhenRegister);
            
            UnityEngine.PlayerPrefs.Save();
        }

        // With no RemoteSettings keys available, a new fetch is requested; its completion runs
        // this handler again.
        if (UnityEngine.RemoteSettings.GetCount() == 0)
        {
            UnityEngine.RemoteSettings.ForceUpdate();
        }
    }
}
