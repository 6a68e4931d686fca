/*
 * Manages a workshop's item generation display: a pooled progress bar above the building,
 * completion handling and a local notification for the finish time. Start binds the building's
 * PlayerBuilding and, in the player's own scene, starts the timer for any item in progress or
 * done. The bar's end event calls CompleteItem. CompleteItem advances the building status, then
 * either reuses the bar for a reserved item or returns it to the pool, and refreshes the icon.
 * Resuming the app and shortened generation times both refresh the bar through
 * UpdateItemGeneratingStatusBar.
 */
using System;
using System.Collections;
using TallaZa.Data;
using UnityEngine;

public class LSWorkShopController : MonoBehaviour
{
    private readonly Vector3 PROGRESS_BAR_POSITION = new Vector3(-95, 500, -1);
    
    public Action OnWaitTimeChanged;
    
    private GameObject progressBarObject;
    
    private BuildingController buildingController;
    
    public PlayerBuilding PlayerBuilding
    {
        get; private set;
    }
    
    /// <summary>
    /// These three accessors return null while no building is bound, so callers can test the item
    /// alone.
    /// </summary>
    public PlayerItem CurrentGeneratingPlayerItem
    {
        get
        {
            if (PlayerBuilding == null)
            {
                return null;
            }
            return PlayerBuilding.CurrentGeneratingPlayerItem;
        }
    }

    public PlayerItem GeneratingPlayerItem
    {
        get
        {
            if (PlayerBuilding == null)
            {
                return null;
            }
            return PlayerBuilding.GeneratingPlayerItem;
        }
    }

    public PlayerItem ReservationGeneratingPlayerItem
    {
        get
        {
            if (PlayerBuilding == null)
            {
                return null;
            }
            return PlayerBuilding.ReservationGeneratingPlayerItem;
        }
    }

	#region MonoBehaviour Override

    void Awake()
    {
        // Looked up once here; CompleteItem, GetWorkShopLevel and the bar update use it without a
        // null check.
        buildingController = GetComponent(typeof(BuildingController)) as BuildingController;
    }
	
	// Use this for initialization
	private void Start()
    {
        progressBarObject = null;

        if (buildingController != null)
        {
            PlayerBuilding = buildingController.PlayerBuildingData;
        }

        if (LSGameManager.IsPlayerScene)
        {
            if (this.PlayerBuilding.IsGeneratingItem() || this.PlayerBuilding.HasGenerationCompletedItem())
            {
                StartItemGenerateTimer();
            }
        }
        if (PlayerBuilding != null)
        {
            // Paired with the removal in OnDestroy.
            PlayerBuilding.ItemGenerationTimeShortened += PlayerBuilding_ItemGenerationTimeShortened;
        }
    }
    
	#endregion
    
	
    public void StartItemGenerateTimer()
    {
        //enable pro progress bar
        if (PlayerBuilding == null || CurrentGeneratingPlayerItem == null)
        {
            Debug.LogWarning("there are no generating items.");
            return;
        }
        
        // An item that has already finished skips the bar and completes at once.
        if (PlayerBuilding.IsGeneratingItem())
        {
            if (progressBarObject != null)
            {
                UpdateItemGeneratingStatusBar();
            }
            else
            {
                // The bar is stored before UpdateItemGeneratingStatusBar runs. That method calls
                // back into this one whenever progressBarObject is null, so this order avoids a
                // loop.
                progressBarObject = BuildingManager.Instance.GetPoolObject(ObjectPoolType.progressBar);
                progressBarObject.transform.parent = gameObject.transform;

                progressBarObject.transform.localPosition = PROGRESS_BAR_POSITION;
                progressBarObject.transform.localScale = Vector3.one;

                ProgressBar prb = progressBarObject.GetComponent<ProgressBar>();

                UpdateItemGeneratingStatusBar();
                prb.OnProgressEnd += CompleteItem;
                LSGameManager.Instance.SavePlayerData();
            }
        }
        else
        {
            CompleteItem();
        }
    }

    public void CompleteItem(ProgressBar sender = null)
    {
        // Retagged as Craft on every call, even when no status changes.
        gameObject.tag = "Craft";

        PlayerItem generatedItem = null;
        // GeneratingItem becomes GeneratingItemCompleted, and ReservationGeneratingItem becomes
        // ReservationGeneratingItemCompleted; any other status is left as it is and nothing counts
        // as generated.
        if (buildingController.PlayerBuildingData.Status == player_buildings_status.GeneratingItem)
        {
            buildingController.PlayerBuildingData.Status = player_buildings_status.GeneratingItemCompleted;
            generatedItem = GeneratingPlayerItem;
        }
        else if (buildingController.PlayerBuildingData.Status == player_buildings_status.ReservationGeneratingItem)
        {
            buildingController.PlayerBuildingData.Status = player_buildings_status.ReservationGeneratingItemCompleted;
            generatedItem = ReservationGeneratingPlayerItem;
        }

        // If a reserved item is waiting, a finished normal item passes the status to the
        // reservation, and the same bar, still hooked to this method, is animated for it.
        // Otherwise the bar is unhooked and returned to the pool.
        if (ReservationGeneratingPlayerItem != null && buildingController.PlayerBuildingData.Status == player_buildings_status.GeneratingItemCompleted)
        {
            buildingController.PlayerBuildingData.Status = player_buildings_status.ReservationGeneratingItem;
            UpdateItemGeneratingStatusBar();
        }
        else if (progressBarObject != null)
        {
            progressBarObject.GetComponent<ProgressBar>().OnProgressEnd -= CompleteItem;
            BuildingManager.Instance.SavePoolObject(ObjectPoolType.progressBar, progressBarObject);
            progressBarObject = null;
        }
        
        buildingController.OnItemGenerationCompleted();

        // The icon is refreshed only when a status actually changed to completed.
        if (generatedItem != null)
        {
            BuildingIconController buildingIcon = GetComponent<BuildingIconController>();
            buildingIcon.UpdateIcon();
        }
    }
    
    public void UpdateItemGeneratingStatusBar()
    {
        if (progressBarObject == null)
        {
            StartItemGenerateTimer();
            return;
        }
        
        int level = buildingController.PlayerBuildingData.Level;
        PlayerItem playerItem = CurrentGeneratingPlayerItem;
        
        ProgressBar prb = progressBarObject.GetComponent<ProgressBar>();
        
        PlayerBuilding playerBuilding = buildingController.PlayerBuildingData;
        
        if (prb != null && playerItem != null)
        {
            // The progress fraction is scaled to percent, so 0.4 gives 40. The remaining time is
            // at least 0.1 seconds, so a finished item still animates briefly to 100.
            var toProgress = playerItem.GetProgressForGenerating(level) * 100f;
            
            var remainTime = Mathf.Max(0.1f, (float)playerItem.GetRemainingTimeForGenerating(playerBuilding.Level));
            
            prb.ExecuteUpdateWithAnimation(toProgress, 100, remainTime, true);
            
            if (OnWaitTimeChanged != null)
            {
                OnWaitTimeChanged.Invoke();
            }
            
            // スケジュール通知登録
            int itemId = GetGeneratingItemId();
            
            // GetGeneratingItemId returns 0 when there is no current item.
            if (itemId != 0)
            {
                // Rounded up for the notification: 12.3 seconds becomes 13.
                int remainTimeInt = Mathf.CeilToInt(remainTime);
                
                Item item = LSGameManager.GameContext.Items.Get(itemId);
                
                SE9Singleton<LSLocalNotificationManager>.Instance.RegisterNotificationAndUpdateNotificationOnPlaying(
                    NotifyType.CraftCreate, item.Id, item.Name, remainTimeInt, true
                );
            }
        }
    }
 
    private void OnApplicationPause(bool isPause)
    {
        // Runs only on resume, and not for buildings shown from a friend's street.
        if (!isPause && PlayerBuilding != null && !PlayerBuilding.IsOwnedByFriendStreet())
        {
            UpdateItemGeneratingStatusBar();
        }
    }
    
    public void ShortenGenerateItemWaitTime(int decreamentTime)
    {
        if (PlayerBuilding != null)
        {
            if (PlayerBuilding.IsGeneratingItem())
            {
                if (CurrentGeneratingPlayerItem == null)
                {
                    return;
                }

                // The bar is not touched here; PlayerBuilding_ItemGenerationTimeShortened
                // refreshes it when the building raises that event.
                PlayerBuilding.ShortenGeneratingTime(decreamentTime);
            }
        }
    }
    
    public int GetGeneratingItemId()
    {
        if (CurrentGeneratingPlayerItem == null)
        {
            return 0;
        }
        
        return CurrentGeneratingPlayerItem.ItemId;
    }

    public int GetWorkShopLevel()
    {
        return buildingController.PlayerBuildingData.Level;
    }
    
    private IEnumerator GeneratedItemIcon_Click(GameObject sender)
    {
        // Acquires the finished item and saves, then waits 2 seconds before refreshing the
        // building icon.
        if (PlayerBuilding.HasGenerationCompletedItem())
        {
            PlayerBuilding.AcquireGeneratedItem();
            LSGameManager.Instance.SavePlayerData();
                
            yield return new WaitForSeconds(2f);

            BuildingIconController bic = GetComponent<BuildingIconController>();
            bic.UpdateIcon();
        }
    }

    private void PlayerBuilding_ItemGenerationTimeShortened(PlayerBuilding obj)
    {
        // Skips the refresh while this component is disabled or its object is inactive.
        if (enabled && gameObject != null && gameObject.activeInHierarchy)
        {
            UpdateItemGeneratingStatusBar();
        }
    }

    private void OnDestroy()
    {
        if (PlayerBuilding != null)
        {
            PlayerBuilding.ItemGenerationTimeShortened -= PlayerBuilding_ItemGenerationTimeShortened;
        }
    }
}
