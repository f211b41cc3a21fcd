/*
 * Holds the player's per-car stats. The constructor sets the static instance and builds one
 * CarData for each entry of XGameConfigs.instance.cars, so the configs must be loaded first. Each
 * CarData copies its configured colour and stores each stat as the base value plus the upgrade
 * level times the per-level step, so updateCarProperty must be called again after a level changes
 * in LocalDB.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's cars as shown in the garage: one CarData per configured car, by index.
/// </summary>
public class XUser
{
    public static XUser instance;

    List<CarData> carDatas = new List<CarData>();

    public XUser()
    {
        instance = this;
        for (int i = 0, len = XGameConfigs.instance.cars.Count; i < len; i++)
        {
            carDatas.Add(new CarData(i));
        }
    }

    /// <summary>
    /// The live list is returned, not a copy, so changes made through it change this user's data.
    /// </summary>
    public List<CarData> getCarDataList()
    {
        return carDatas;
    }

    public CarData GetCarData(int carIdx)
    {
        // carIdx is the position in the config's car list; an index outside it throws
        // ArgumentOutOfRangeException.
        return carDatas[carIdx];
    }

    /// <summary>
    /// A car's paint and its stats with its upgrade levels.
    /// </summary>
    public class CarData
    {
        public Color color;
        public float TopSpeed;
        public float Acc;
        public float NosSpeed;
        public float Handle;

        int carIdx;

        public CarData(int carIdx)
        {
            this.carIdx = carIdx;
            color = XGameConfigs.instance.cars[carIdx].color;
            updateCarProperty();
        }

        public void updateCarProperty()
        {
            XGameConfigs cfg = XGameConfigs.instance;
            XGameConfigs.Car car = cfg.cars[carIdx];
            // For example, topSpeed 200 at level 3 with topSpeedPerLevel 5 gives 215, and level 0
            // gives the base value.
            TopSpeed = car.topSpeed + (LocalDB.getCarTopSpeedLevel(carIdx) * cfg.topSpeedPerLevel);
            Acc = car.acc + (LocalDB.getCarAccLevel(carIdx) * cfg.accPerLevel);
            NosSpeed = car.nosSpeed + (LocalDB.getCarNosSpeedLevel(carIdx) * cfg.nosSpeedPerLevel);
            Handle = car.handle + (LocalDB.getCarHandleLevel(carIdx) * cfg.handlePerLevel);
        }
    }
}
