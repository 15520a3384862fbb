/*
 * Keeps the car-skin store record in PlayerPrefs under "StoreSetup" as JSON, holding a price,
 * price type and state per car. On first run it builds the record from the profile's car states
 * and the remote prices, and it refreshes the prices whenever the remote settings changed.
 * CarSkinObject slots call UpdateStore to change one entry. That call saves the record, copies the
 * states into the player profile, refreshes the main menu and re-runs Init. Init pushes each entry
 * into the slot with the same index and counts the owned cars.
 */
using System.Collections.Generic;
using Services.Firebase;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Profile;

[System.Serializable]
public struct CarData
{
    public int Price;
    public PriceType Type;
    public SkinState State;

    /// <summary>
    /// Copies only the price and price type and keeps State, so a remote price change never resets
    /// what the player has opened or selected.
    /// </summary>
    public void Merge(CarData other)
    {
        Price = other.Price;
        Type = other.Type;
    }
}

public class CarSkinController : MonoBehaviour
{
    public List<CarSkinObject> Skins;
    List<SkinState> _state;
    private CarStoreData _storeData;
    public UIMainMenu MainMenu;

    public Text TotalCars;
    public Text CarsInCollection;

    public Button StoreButton;

    private void OnEnable()
    {
        var result = UnityEngine.Analytics.AnalyticsEvent.ScreenVisit(UnityEngine.Analytics.ScreenName.Inventory);
        if (result != UnityEngine.Analytics.AnalyticsResult.Ok)
            Debug.LogWarning("[Analytics Error] " + (int)result);
    }

    private void Awake()
    {
        PreInit();
        Init();
    }
    
    private void PreInit()
    {
        TotalCars.text = Services.GameSettings.CarAmount.ToString();
        CarStoreData model;
        // On first run, entry 0 is free and priced in coins, while entries 1 and 2 take the remote
        // prices; each state comes from the profile's Cars list at the same index.
        if(!PlayerPrefs.HasKey("StoreSetup"))
        {
            _storeData = new CarStoreData
            {
                Data = new List<CarData>
                {
                    new CarData{Price = 0, State = (SkinState)PlayerProfile.Player.Cars[0], Type = PriceType.Coins},
                    new CarData{Price = RemotePlayer.Price1, State = (SkinState)PlayerProfile.Player.Cars[1], Type = (PriceType)RemotePlayer.PriceType1},
                    new CarData{Price = RemotePlayer.Price2, State = (SkinState)PlayerProfile.Player.Cars[2], Type = (PriceType)RemotePlayer.PriceType2},
                }
            };
            PlayerPrefs.SetString("StoreSetup", JsonUtility.ToJson(_storeData));
        }
        else
        {
            _storeData = JsonUtility.FromJson<CarStoreData>(PlayerPrefs.GetString("StoreSetup"));
        }
        
        if (RemotePlayer.IsSettingsChanged)
        {
            model = new CarStoreData()
            {
                Data = new List<CarData>
                {
                    new CarData{Price = 0, State = (SkinState)PlayerProfile.Player.Cars[0], Type = PriceType.Coins},
                    new CarData{Price = RemotePlayer.Price1, State = (SkinState)PlayerProfile.Player.Cars[1], Type = (PriceType)RemotePlayer.PriceType1},
                    new CarData{Price = RemotePlayer.Price2, State = (SkinState)PlayerProfile.Player.Cars[2], Type = (PriceType)RemotePlayer.PriceType2},
                }
            };
            
            // Each entry is copied, merged and written back because CarData is a struct. The loop
            // runs over the three model entries, so the saved list must hold at least three.
            for (int i = 0; i < model.Data.Count; i++)
            {
                var d = _storeData.Data[i];
                d.Merge(model.Data[i]);
                _storeData.Data[i] = d;
            }
            PlayerPrefs.SetString("StoreSetup", JsonUtility.ToJson(_storeData));
        }
    }

    public void UpdateStore(int id, int price, SkinState newState)
    {
        // Selecting a car first demotes the entry that is currently Selected to Opened, so a
        // single Selected entry remains; the loop stops at the first match.
        if (newState == SkinState.Selected)
        {
            for (int i = 0; i < _storeData.Data.Count; i++)
            {
                var data = _storeData.Data[i];
                if (data.State == SkinState.Selected)
                {
                    data.State = SkinState.Opened;
                    _storeData.Data[i] = data;
                    break;
                }
            }
        }

        var model = _storeData.Data[id];
        model.Price = price;
        model.State = newState;
        _storeData.Data[id] = model;
        
        PlayerPrefs.SetString("StoreSetup", JsonUtility.ToJson(_storeData));

        // Rebuilds the profile's Cars list from every entry's state in store order, so index i
        // means the same car in both lists.
        var states = new List<int>();
        
        
        foreach (var data in _storeData.Data)
        {
            states.Add((int)data.State);
        }

        PlayerProfile.Player.Cars = states;
        
        PlayerProfile.Save(PlayerFields.Cars, true);
            
        MainMenu.UpdateData();
        Init();
    }

    /// <summary>
    /// Runs the store button's click handlers as if it were tapped.
    /// </summary>
    public void OnPaymentReject()
    {
        StoreButton.onClick.Invoke();
    }

    /// <summary>
    /// Counts every entry that is not Closed as part of the collection; for example, Selected,
    /// Opened and Closed gives 2. Skins must have at least as many slots as the store has entries.
    /// </summary>
    private void Init()
    {
        int carsInCollection = 0;
        for (int i = 0; i < _storeData.Data.Count; i++)
        {
            if (_storeData.Data[i].State != SkinState.Closed) carsInCollection++;
            Skins[i].Init(i, _storeData.Data[i].Price, _storeData.Data[i].Type, _storeData.Data[i].State);
        }

        CarsInCollection.text = carsInCollection.ToString();
    }
}
