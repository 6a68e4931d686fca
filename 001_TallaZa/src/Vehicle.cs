/*
 * Drives one pooled street vehicle through a visit. A station calls ComeIntoStreet with the whole
 * group; this sets the target station, configures downloaded BGM, places the vehicle just left of
 * the screen and generates passengers. Each frame the Animator receives the distance to the
 * target, the viewport x and whether a target exists. The public SetXPosition methods,
 * LetOffPassengers, OnArrive and OnFinish are entry points for movement and teardown. A click lets
 * the whole group retarget once to another station with the same station data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

[RequireComponent(typeof(Animator))]
public class Vehicle : MonoBehaviour
{
    /// <summary>
    /// Applied to localScale each time the vehicle is taken from the pool.
    /// </summary>
    public Vector3 scale = Vector3.one;
    public Vector3 initialOffset;
    /// <summary>
    /// Minimum x distance every vehicle in the group must still have to a station for a click to
    /// retarget to it.
    /// </summary>
    public float limitDistanceToChangeTargetStation;
    public bool debugAnimation;

    VehicleStation targetStation;
    Transform targetStationTrans;
    /// <summary>
    /// Set once the group has retargeted, by a click or by MarkAsTargetStationChanged. It is
    /// cleared only in OnGetFromPool.
    /// </summary>
    bool targetStationOnceChanged;

    Camera mainCamera;
    
    Animator animator;
    Transform cachedTrans;
    /// <summary>
    /// The whole group from the station's call, this vehicle included. A retarget moves every
    /// member together.
    /// </summary>
    List<Vehicle> vehiclesCalledTogether;

    public VehicleData VehicleData{ get; set; }

    void Awake()
    {
        animator = GetComponent<Animator>();
        cachedTrans = transform;
        // Subscribed once per instance and removed in OnDestroy. While the object is inactive,
        // OnFinish ignores the event.
        LSGameManager.Instance.OnSceneSwitched += OnFinish;
    }

    void OnDestroy()
    {
        var gameManager = LSGameManager.Instance;
        if (gameManager != null)
            gameManager.OnSceneSwitched -= OnFinish;
    }

    void OnGetFromPool()
    {
        // mainCamera is set here and then used by Update, CalcAppearanceLocalPosition and the
        // viewport positioning methods.
        mainCamera = LSGameManager.Instance.main3dCamera.camera;
        NGUITools.SetLayer(gameObject, LayerMask.NameToLayer("Foreground3D"));
        cachedTrans.localScale = scale;
        cachedTrans.rotation = Quaternion.identity;

        targetStationOnceChanged = false;
        // Fires Reset and clears any OnMelodyGotten trigger still pending from a previous use.
        animator.SetTrigger("Reset");
        animator.ResetTrigger("OnMelodyGotten");
    }

    void OnSaveToPool()
    {
        // Drops the station, data and group references while the vehicle sits in the pool.
        targetStation = null;
        targetStationTrans = null;
        VehicleData = null;
        vehiclesCalledTogether = null;
    }

    void Update()
    {
        // With debugAnimation set, Animator parameters are not updated here.
        if(debugAnimation)
        {
            return;
        }

        UpdateAnimationParameter();
    }

    void UpdateAnimationParameter()
    {
        if(targetStationTrans != null)
        {
            // Positive while the station lies at a greater local x than the vehicle.
            var distanceToStation = targetStationTrans.localPosition.x - cachedTrans.localPosition.x;
            animator.SetFloat("distanceToStation", distanceToStation);
        }

        var viewportPos = mainCamera.WorldToViewportPoint(cachedTrans.position);
        animator.SetFloat("viewportX", viewportPos.x);
        animator.SetBool("existsTargetStation", targetStation != null);
    }

    public void ComeIntoStreet(VehicleStation targetStation, IEnumerable<Vehicle> vehiclesCalledTogether, int numFromHead)
    {
        this.targetStation = targetStation;
        targetStationTrans = targetStation.transform;
        // Copied to a list so the stored group does not follow later changes to the caller's
        // sequence.
        this.vehiclesCalledTogether = vehiclesCalledTogether.ToList();
        
        var downloadedBGMPlayer = GetComponent<LSDownloadedBGMPlayer>();
        // The BGM player is added on demand and reused on later visits. Vehicles without BGM
        // disable an existing player and set its id to -1.
        if(VehicleData.HasBGM())
        {
            if(downloadedBGMPlayer == null)
            {
                downloadedBGMPlayer = gameObject.AddComponent<LSDownloadedBGMPlayer>();
            }

            downloadedBGMPlayer.audioDataID = VehicleData.BGMAudioClipId.Value;
            downloadedBGMPlayer.enabled = true;
        }
        else
        {
            if(downloadedBGMPlayer != null)
            {
                downloadedBGMPlayer.audioDataID = -1;
                downloadedBGMPlayer.enabled = false;
            }
        }
        
        // CalcAppearanceLocalPosition reads mainCamera, so OnGetFromPool must have run first.
        transform.localPosition = CalcAppearanceLocalPosition();

        // The generator is whichever component implements IVehiclePassengerGenerator. Without one,
        // only an error is logged and the vehicle carries no passengers.
        var generator = GetComponent(typeof(IVehiclePassengerGenerator)) as IVehiclePassengerGenerator;
        if(generator == null)
        {
            Debug.LogError("passenger generator is NULL!");
        }
        else
        {
            generator.GeneratePassengers(this);
        }

        // Pushes the parameters now, together with this vehicle's index in the group, instead of
        // waiting for the next Update.
        UpdateAnimationParameter();
        animator.SetInteger("numFromHead", numFromHead);
    }

    public void LetOffPassengers()
    {
        Debug.Log("Vehicle let off passengers");

        if(debugAnimation)
        {
            return;
        }

        // Each child container lets off its own passenger, possibly after its own delay.
        var containers = GetComponentsInChildren<VehiclePassengerContainer>();
        foreach (var container in containers)
        {
            container.LetOffPassenger();
        }
    }

    public virtual void OnArrive()
    {
        Debug.Log("Vehicle on arrive.");
    }

    public void OnFinish()
    {
        // Inactive vehicles return here, so a scene switch neither saves nor destroys them.
        if(!gameObject.activeSelf)
        {
            return;
        }
        Debug.Log("Vehicle on finish.");
        
        if(debugAnimation)
        {
            return;
        }
        
        // Vehicles that carry a pool generatee component are saved back to the pool; others are
        // destroyed.
        var pooleeGenerator = GetComponent<SE9PrefabObjectPoolGeneratee>();
        if(pooleeGenerator == null)
        {
            Object.Destroy(gameObject);
        }
        else
        {
            pooleeGenerator.Save();
        }
    }

    public void SetXPositionByViewport(float viewportX)
    {
        var worldPos = cachedTrans.position;
        // Keeps the current depth and height and changes only the viewport x, e.g. 0.5 for the
        // screen center.
        var viewPos = mainCamera.WorldToViewportPoint(worldPos);
        viewPos.x = viewportX;
        cachedTrans.position = mainCamera.ViewportToWorldPoint(viewPos);
    }

    public void SetXPositionFromTargetStation(float x)
    {
        if(targetStationTrans == null)
        {
            return;
        }
        
        cachedTrans.SetTransformLocalPositionX(targetStationTrans.localPosition.x + x);
    }

    public void SetXPositionFromScreenCenter(float x)
    {
        var worldPos = cachedTrans.position;
        var viewPos = mainCamera.WorldToViewportPoint(worldPos);
        viewPos.x = 0.5f;
        var screenCenterWorldPos = mainCamera.ViewportToWorldPoint(viewPos);
        // The screen center is converted into the parent's local space, so x acts as an offset
        // from the center along the street.
        var localPos = cachedTrans.parent.InverseTransformPoint(screenCenterWorldPos);
        cachedTrans.SetTransformLocalPositionX(localPos.x + x);
    }

    public void SetXPositionFromLeftEndSection(float x)
    {
        // x is an offset from the position of the lowest section number.
        var endSectionNo = LSSectionManager.Instance.MinimumSectionNumber;
        var endSectionXPos = LSMoveObjectUtil.ConvertSectionNumberToXPosition(endSectionNo);
        cachedTrans.SetTransformLocalPositionX(endSectionXPos + x);
    }

    void OnClick()
    {
        Debug.Log("Vehicle on click.");
        if(TryChangeTargetStation())
        {
            FlyingStatusObjectManager.StartFlyingFrom(gameObject, FlyingObjectType.Melody);
            animator.SetTrigger("OnMelodyGotten");
        }
    }

    /// <summary>
    /// ターゲットの駅の変更を試みる
    /// </summary>
    /// <returns>変更が行われたらtrue、そうでない場合false</returns>
    bool TryChangeTargetStation()
    {
        // Only one retarget per group, because the flag is set on every member below.
        if(targetStationOnceChanged)
        {
            return false;
        }

        // Candidates are all stations under buildings whose station data equals the current
        // target's, the current target included.
        var targetCandidates = FindVehicleStations().ToArray();
        if(targetCandidates.Length == 0)
        {
            return false;//変更しない
        }

        VehicleStation farthestStation = null;
        // Stations are tried in ascending x, and the first one that every group vehicle is far
        // enough from is chosen. Example: with a limit of 5, vehicles at x 0 and 3, and stations
        // at 4, 10 and 20, station 4 fails for the vehicle at 0 (distance 4). Station 10 passes
        // for both (distances 10 and 7), so 10 is chosen.
        foreach(var station in targetCandidates.OrderBy(x => x.transform.localPosition.x))
        {
            Func<Vehicle, bool> check = x => x.CanChangeTargetStation(station);
            if(vehiclesCalledTogether.Compact().All(check))
            {
                farthestStation = station;
                break;
            }
        }

        if(farthestStation == null)
        {
            return false;//変更しない
        }

        foreach (var vehicle in vehiclesCalledTogether)
        {
            vehicle.targetStation = farthestStation;
            vehicle.targetStationTrans = farthestStation.transform;

            // ターゲットの駅を自分で変更した後に、また勝手に変更されないように。
            vehicle.targetStationOnceChanged = true;
        }

        return true;
    }

    /// <summary>
    /// デモ用や、演出用で無理やりターゲットを移動された時に呼ぶ
    /// </summary>
    public void MarkAsTargetStationChanged()
    {
        targetStationOnceChanged = true;
    }

    bool CanChangeTargetStation(VehicleStation newStation)
    {
        // Negative when the station is behind the vehicle, so with a non-negative limit, stations
        // already passed are rejected.
        var distance = newStation.transform.localPosition.x - cachedTrans.localPosition.x;
        if(distance < limitDistanceToChangeTargetStation)//近すぎる
        {
            return false;
        }

        return true;
    }

    IEnumerable<VehicleStation> FindVehicleStations()
    {
        var buildings = LSGameManager.Instance.buildings;

        var validTargetStationData = targetStation.VehicleStationData;
        // get targets
        return buildings.GetComponentsInChildren<VehicleStation>().Where(x => x.VehicleStationData == validTargetStationData);
    }
    
    Vector3 CalcAppearanceLocalPosition()
    {
        // A fixed point in parent space sets the depth and screen height of the entry point.
        var appearancePoint = transform.parent.TransformPoint(new Vector3(0 , 0 , 212f));
        var appearingViewportPoint = mainCamera.WorldToViewportPoint(appearancePoint);
        
        // Viewport x -0.3 lies 30% of the screen width left of the visible area, so the vehicle
        // starts off screen. initialOffset is then added in parent-local space.
        var leftEndWorldPos = mainCamera.ViewportToWorldPoint(new Vector3(-0.3f, appearingViewportPoint.y, appearingViewportPoint.z));
        var leftEndLocalPos = transform.parent.InverseTransformPoint(leftEndWorldPos);
        leftEndLocalPos += initialOffset;
        return leftEndLocalPos;
    }
}
