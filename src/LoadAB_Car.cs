using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Extra (asset bundle) cars: takes their settings from the extra data's "AB_Cars" and loads a
/// car's bundle from the SD card once its app has put it there. Made on first use and kept across
/// scene loads.
/// </summary>
public class LoadAB_Car : MonoBehaviour
{
    private static LoadAB_Car instance;

    public static LoadAB_Car Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("LoadAB_Car");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<LoadAB_Car>();
            }
            return instance;
        }
    }

    /// <summary>Whether the last loadGetNew found the car's bundle.</summary>
    public bool abIsDone;

    /// <summary>
    /// Sets HotNum, abpkgName, otherpkgName and CarModelmg of each car named by an entry's
    /// "CarName". A null list (no "AB_Cars" in the data) changes nothing.
    /// </summary>
    public void ParseAB_CarJsonData(List<JSONObject> list)
    {
        if (list == null)
        {
            return;
        }
        foreach (JSONObject item in list)
        {
            string carName = item["CarName"].str;
            foreach (XGameConfigs.Car car in XGameConfigs.instance.cars)
            {
                if (car.name == carName)
                {
                    car.HotNum = (int)item["HotNum"].n;
                    car.abpkgName = item["AbpkgName"].str;
                    car.otherpkgName = item["OtherpkgName"].str;
                    car.CarModelmg = item["CarModelImg"].str;
                }
            }
        }
    }

    /// <summary>
    /// Loads the car's bundle; when it is there the car is recorded as downloaded and
    /// LoadABcarSuccess is sent. abIsDone holds the outcome.
    /// </summary>
    public IEnumerator loadGetNew(int carIdx)
    {
        XGameConfigs.Car car = XGameConfigs.instance.cars[carIdx];
        AssetBundle bundle = AssetBundle.LoadFromFile(XGlobal.XReadOnly.SD_card_ABPath + car.abpkgName);
        abIsDone = bundle != null;
        if (abIsDone)
        {
            LocalDB.UpDateAB_car(car.name, true);
            bundle.Unload(false);
            MsgFacade.sendMsg(MsgFacade.MsgType.LoadABcarSuccess);
        }
        yield break;
    }
}
