/*
 * Fills asset-bundle fields on the shared car configs from extra-data JSON, then checks that a
 * car's bundle file opens from the SD-card bundle path. On success it records the car in LocalDB
 * and broadcasts LoadABcarSuccess. One lazily created component survives scene loads, and abIsDone
 * carries the latest result. Parsing should come before loadGetNew, or abpkgName stays empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Asset bundle cars: their settings from the extra data and their bundles from the SD card.
/// </summary>
public class LoadAB_Car : MonoBehaviour
{
    private static LoadAB_Car instance;

    public static LoadAB_Car Instance
    {
        get
        {
            // The first access builds a persistent GameObject; the static field then returns that
            // same component on every later call.
            if (instance == null)
            {
                GameObject go = new GameObject("LoadAB_Car");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<LoadAB_Car>();
            }
            return instance;
        }
    }

    public bool abIsDone;

    public void ParseAB_CarJsonData(List<JSONObject> list)
    {
        if (list == null)
        {
            return;
        }
        for (int i = 0, len = list.Count; i < len; i++)
        {
            JSONObject item = list[i];
            string carName = item["CarName"].str;
            // Matching is by exact name, so every car with that name is updated, and JSON entries
            // that match no car are ignored.
            for (int j = 0, carLen = XGameConfigs.instance.cars.Count; j < carLen; j++)
            {
                XGameConfigs.Car car = XGameConfigs.instance.cars[j];
                if (car.name == carName)
                {
                    // The JSON number arrives as a float, and the cast drops any fraction.
                    car.HotNum = (int)item["HotNum"].n;
                    car.abpkgName = item["AbpkgName"].str;
                    car.otherpkgName = item["OtherpkgName"].str;
                    car.CarModelmg = item["CarModelImg"].str;
                }
            }
        }
    }

    public IEnumerator loadGetNew(int carIdx)
    {
        XGameConfigs.Car car = XGameConfigs.instance.cars[carIdx];
        AssetBundle bundle = AssetBundle.LoadFromFile(XGlobal.XReadOnly.SD_card_ABPath + car.abpkgName);
        abIsDone = bundle != null;
        if (abIsDone)
        {
            LocalDB.UpDateAB_car(car.name, true);
            // The bundle is opened only to prove it loads, then released with its loaded assets
            // kept. On failure nothing is recorded or sent.
            bundle.Unload(false);
            MsgFacade.sendMsg(MsgFacade.MsgType.LoadABcarSuccess);
        }
        // Every step runs before the first yield, so one MoveNext finishes the work.
        yield break;
    }
}
