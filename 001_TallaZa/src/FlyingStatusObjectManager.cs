/*
 * Animates one reward icon (star, melody or coin) from a point on a game object into the UI layer.
 * When the motion ends, it either credits the player or runs the caller's callback, then returns
 * the icon to a shared pool. A lazily built static pool keeps every icon under one child panel of
 * the static UI 2D camera. StartFlyingFrom is the usual entry point: it takes an instance from the
 * pool, sets its type and coin tag, maps the source position into UI world space and calls
 * StartFlying. StartFlying wires the end callback into StatusMotion and starts the motion.
 */
using System;
using System.Linq;
using UnityEngine;
using TallaZa.Data;
using EVVEVEX;
using TallaZa;

public class FlyingStatusObjectManager : MonoBehaviour
{
    private const string PREFAB_PATH = "Prefab/FlyingStatusEntity/FlyingStatusObject";

    /// <summary>
    /// Shared by every instance. The end-of-motion callbacks save into this field directly, so it
    /// must already exist; that holds for any instance obtained through Get.
    /// </summary>
    private static SE9GenericObjectPool<FlyingStatusObjectManager> objectPool;
    private static GameObject objectPoolGO;

    private static SE9GenericObjectPool<FlyingStatusObjectManager> ObjectPool
    {
        get
        {
            // The pool is rebuilt when either the pool or its parent object is missing. A
            // destroyed parent compares equal to null in Unity, so this yields a fresh pool and
            // parent rather than handing out children of a destroyed object.
            if (objectPool == null || objectPoolGO == null)
            {
                var staticUI2dCameraGO = LSGameManager.Instance.StaticUI2dCamera;

                objectPoolGO = NGUITools.AddChild(staticUI2dCameraGO);
                objectPoolGO.name = "FlyingStatusObjectPool";
                // The pool root takes the UI camera's layer and gets its own UIPanel, so pooled
                // icons are drawn by that camera.
                objectPoolGO.layer = staticUI2dCameraGO.layer;
                objectPoolGO.AddComponent<UIPanel>();

                // Loaded once per pool build and captured by CreateLogic, so each new instance is
                // cloned from this same prefab.
                var melodyPrefab = Resources.Load(PREFAB_PATH, typeof(GameObject)) as GameObject;

                objectPool = new SE9GenericObjectPool<FlyingStatusObjectManager>();
                objectPool.CreateLogic = () =>
                {
                    var instance = NGUITools.AddChild(objectPoolGO, melodyPrefab);
                    var flyingObject = instance.GetOrAddComponent<FlyingStatusObjectManager>();
                    return flyingObject;
                };
                objectPool.SaveLogic = (entity) =>
                {
                    // Saved instances are only deactivated, not reset; StartFlyingFrom reactivates
                    // them and reassigns type and tag on reuse.
                    entity.gameObject.SetActive(false);
                    return entity;
                };
                objectPool.DestroyLogic = (entity) =>
                {
                    Destroy(entity.gameObject);
                };
            }

            return objectPool;
        }
    }

    private FlyingObjectType flyingObjectType;
    private StatusMotion statusMotion;
    /// <summary>
    /// Holds the tag from the last StartFlyingFrom call; it is passed to AddCoin only for Coin
    /// rewards.
    /// </summary>
    private string coinHistoryTag;

    public Vector3 StartPositionInWorld { get; set; }

    void Awake()
    {
        statusMotion = this.gameObject.GetOrAddComponent<StatusMotion>();
    }

    public static FlyingStatusObjectManager Get()
    {
        return ObjectPool.Get();
    }

    public static FlyingStatusObjectManager StartFlyingFrom(GameObject go, FlyingObjectType type, Action OnStatusMotionEnd = null, Camera cameraForGO = null, string coinHistoryTag = null)
    {
        // A coin flight without a tag is logged and given an empty string, so the flight still
        // runs.
        if (type == FlyingObjectType.Coin && coinHistoryTag == null)
        {
            Debug.LogError("coinHistoryTag must be specified if type == Coin");
            coinHistoryTag = string.Empty;
        }

        // convert start position from 3d to 2d
        if (cameraForGO == null)
        {
            // Without an explicit camera, the camera that renders the source object's layer is
            // used for the projection.
            cameraForGO = NGUITools.FindCameraForLayer(go.layer);
        }

        var fsoManager = FlyingStatusObjectManager.Get();
        fsoManager.flyingObjectType = type;
        fsoManager.coinHistoryTag = coinHistoryTag;
        fsoManager.gameObject.SetActive(true);

        // The position goes through screen space: world point to screen pixels with the source
        // camera, then back to world with the UI camera. The z value is then forced to 0 so the
        // icon lies on the UI plane.
        var screenPoint = cameraForGO.WorldToScreenPoint(go.transform.position);
        var worldPoint = LSGameManager.Instance.StaticUI2dCamera.camera.ScreenToWorldPoint(screenPoint);

        fsoManager.StartPositionInWorld = new Vector3(worldPoint.x, worldPoint.y, 0.0f);
        fsoManager.StartFlying(OnStatusMotionEnd);

        return fsoManager;
    }

    public void StartFlying(Action OnStatusMotionEndSpecialProcess = null)
    {
        this.transform.position = StartPositionInWorld;

        // Both callback paths end by saving this instance to the pool, so a caller's callback
        // replaces the default reward crediting but not the recycling.
        if (OnStatusMotionEndSpecialProcess == null)
        {
            statusMotion.onStatusMotionEnd = () =>
            {
                OnStatusMotionEndDefaultProcess();
                FlyingStatusObjectManager.objectPool.Save(this);
            };
        }
        else
        {
            statusMotion.onStatusMotionEnd = () =>
                            {
                                OnStatusMotionEndSpecialProcess();

                                FlyingStatusObjectManager.objectPool.Save(this);
                            };
        }

        statusMotion.StartMotion(flyingObjectType);
    }

    private void OnStatusMotionEndDefaultProcess()
    {
        // Each finished icon credits exactly one unit; any other type credits nothing.
        switch (flyingObjectType)
        {
            case FlyingObjectType.Star:
                LSGameManager.GameContext.Player.AddExperience(1);
                break;
            case FlyingObjectType.Melody:
                LSGameManager.GameContext.Player.AddMelody(1);
                break;
            case FlyingObjectType.Coin:
                LSGameManager.GameContext.Player.AddCoin((ProtectedInteger)1, coinHistoryTag);
                break;
        }
    }

    public void StopFlying()
    {
        // Ends the motion through StatusMotion; whether the end callback and the pool save then
        // run depends on StatusMotion.
        statusMotion.FinishAction();
    }
}
