using System;
using System.Collections.Generic;

/// <summary>
/// The car store as kept in PlayerPrefs ("StoreSetup"), one entry per car.
/// </summary>
[Serializable]
public class CarStoreData
{
    public List<CarData> Data;
}
