/*
 * Lets the player call vehicles from a built station, with a cooldown stored in the player's
 * building data as NextRecoveredTime. Start looks up the station data and reads the cooldown
 * length from the building level. If a call is not yet possible, it schedules EnableCalling with
 * Invoke for the remaining time. Call spawns the drawn vehicles into the street as one group,
 * restarts the cooldown and reschedules. EnableCalling ends the cooldown, refreshes the icon and
 * raises StateChanged. A station without data is marked invalid and ignores WaitNext,
 * EnableCalling and Call.
 */
using System;
using System.Collections.Generic;
using TallaZa.Data;
using UnityEngine;

public class VehicleStation : MonoBehaviour
{
    /// <summary>
    /// Cooldown length in seconds, read once in Start from the current level data. It is 100 when
    /// that data is missing or not positive.
    /// </summary>
    float intervalSeconds;
    bool isValid = true;
    bool started;
    VehicleStationData vehicleStationData;

    BuildingController controller;
    VehicleStationIconController iconController;
    SE9PrefabObjectPool vehiclePool;

    public event Action<VehicleStation> StateChanged;

    /// <summary>
    /// Method name passed to Invoke and CancelInvoke to schedule EnableCalling.
    /// </summary>
    string INVOKE_ENABLE_CALLING = "EnableCalling";

    public TimeSpan TimeToNext
    {
        get
        {
            if(IsCallable)
            {
                return new TimeSpan(0);
            }

            // Remaining cooldown on the JapanNow clock. Example: a cooldown ending 90 s from now
            // yields 90 s, which WaitNext uses as the Invoke delay.
            return scheduledTimeToEnableVehicleCall - LSDateTime.JapanNow;
        }
    }

    public bool IsCallable
    {
        get
        {
            // Callable only while player data is loaded, the building is constructed and the
            // cooldown end has passed.
            return LSGameManager.CurrentData == DataType.Player &&
                    controller.PlayerBuildingData.IsConstructed &&
                    scheduledTimeToEnableVehicleCall <= LSDateTime.JapanNow;
        }
    }

    DateTime scheduledTimeToEnableVehicleCall
    {
        get
        {
            var playerBuilding = controller.PlayerBuildingData;
            DateTime? dateTime = playerBuilding.NextRecoveredTime;
            if(dateTime == null)
            {
                // Reading this fills an unset time with now, so a station without a stored time
                // starts out callable. Reading also writes the building data.
                playerBuilding.NextRecoveredTime = LSDateTime.JapanNow; // 未設定なら現在時刻に設定
            }
            return playerBuilding.NextRecoveredTime.Value;
        }
        set
        {
            controller.PlayerBuildingData.NextRecoveredTime = value;
        }
    }

    public VehicleStationData VehicleStationData
    {
        get
        {
            // Returns null without caching when the controller or its building data is missing, so
            // a later read tries the lookup again.
            if(controller == null || controller.BuildingData == null)
            {
                return null;
            }

            if(vehicleStationData == null)
            {
                var building = controller.BuildingData;
                vehicleStationData = LSGameManager.GameContext.VehicleStationData.FindByBuildingId(building.Id);
            }
            return vehicleStationData;
        }
    }

    public string VehicleName
    {
        get
        {
            if (VehicleStationData == null)
            {
                return string.Empty;
            }

            return VehicleStationData.VehicleName;
        }
    }

    public int NumMarbleToShortenRecoveryTime
    {
        get
        {
            var data = VehicleStationData;
            if (data == null)
            {
                Debug.LogWarning("Vehicle Station data not set.");
                return 0;
            }

            return data.GetNumMerbleToShortenRecoveryTime(controller.PlayerBuildingData.Level);
        }
    }

    void Awake()
    {
        controller = GetComponent<BuildingController>();
    }

    void Start()
    {
        started = true;
        if(VehicleStationData == null)
        {
            isValid = false;
            return;
        }

        PlayerBuilding plalyerBuilding = controller.PlayerBuildingData;
        LevelBuilding levelData = plalyerBuilding.NowLevelData;
        if (levelData != null && 0 < levelData.RecoveryTime)
        {
            intervalSeconds = levelData.RecoveryTime;
        }
        else
        {
            SE9Logger.LogWarning("recoverry_time of VehicleStation is not set.");
            intervalSeconds = 100f;
        }

        iconController = GetComponent<VehicleStationIconController>();
        iconController.UpdateCallVehicleIcon();
        if(!IsCallable)
        {
            WaitNext();
        }
    }

    void WaitNext()
    {
        if (!isValid)
        {
            return;
        }

        // Cancelling first leaves at most one EnableCalling pending.
        CancelInvoke(INVOKE_ENABLE_CALLING);
        Invoke(INVOKE_ENABLE_CALLING, (float)TimeToNext.TotalSeconds);
    }

    public void EnableCalling()
    {
        if (!isValid)
        {
            return;
        }

        CancelInvoke(INVOKE_ENABLE_CALLING);
        // Moving the cooldown end to now makes IsCallable true for a constructed building.
        scheduledTimeToEnableVehicleCall = LSDateTime.JapanNow;

        iconController.UpdateCallVehicleIcon();
        OnStateChanged();
    }

    public void Call()
    {
        if(!isValid)
        {
            return;
        }

        SE9Logger.LogDebug(string.Format("call vehicle"));
        LSGameManager.GameContext.Street.PlayerActivities.Call(controller.BuildingData, 1);
        APISingletonModel<LogActionAPI>.Instance.LogVehicleCalled(controller.BuildingData);
        var parent = LSGameManager.Instance.ForegroundCharacters.transform;
        var vehicles = new List<Vehicle>();
        
        var targets = vehicleStationData.DrawVehiclesLotToCall();
        foreach (var target in targets)
        {
            var vehicle = target.GetFromPoolOrCreate(parent);
            vehicles.Add(vehicle);
        }

        // vehiclesパラメータを登録した後に到着処理を開始する
        for (var i=0;i<vehicles.Count;i++)
        {
            // Every vehicle gets the complete list plus its index, so any member can later
            // retarget the whole group.
            vehicles[i].ComeIntoStreet(this,vehicles,i);
        }

        // The cooldown restarts from now, and WaitNext schedules the next EnableCalling
        // intervalSeconds later.
        scheduledTimeToEnableVehicleCall = LSDateTime.JapanNow.AddSeconds(intervalSeconds);
        WaitNext();
        iconController.UpdateCallVehicleIcon();
    }

    void OnStateChanged()
    {
        if(StateChanged != null)
        {
            StateChanged(this);
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // On resume after Start, the timer is rebuilt from the stored wall-clock time, because
        // Invoke delays count game time rather than real time. If the cooldown already elapsed,
        // calling is enabled at once.
        if (started && !pauseStatus)
        {
            CancelInvoke(INVOKE_ENABLE_CALLING);
            if (IsCallable)
            {
                EnableCalling();
            }
            else
            {
                WaitNext();
            }
        }
    }
}
