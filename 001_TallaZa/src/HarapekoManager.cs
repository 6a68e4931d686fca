/*
 * Manages one Harapeko character. It loads the player's Harapeko state from the server and draws a
 * lottery when a shop stock icon is clicked in the player's own Loft. It then downloads the asset
 * bundle, spawns the character and opens dialogs as the character changes state. The player's and
 * a visited friend's model data are kept apart and chosen by scene. Initialize hooks game events
 * once. Scene switches reset the character and then either reload from the server or resume the
 * stored data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using TallaZa.Data;

public class HarapekoManager : MonoBehaviour
{
    /// <summary>
    /// Sets how many seconds before the deadline the notification fires; e.g. 3600 s left schedules
    /// it in 3000 s.
    /// </summary>
    private const int NOTIFY_BEFORE_DEADLINE_SECONDS = 600;

    private const string PREFAB_HARAPEKO_PATH = "Prefab/Harapeko/HarapekoKun";

    public HarapekoIcon harapekoIconPrefab;

    public bool debug;

    private static HarapekoManager instance;

    /// <summary>
    /// Creates the manager from the game manager's prefab on first access; later accesses return
    /// that same object.
    /// </summary>
    public static HarapekoManager Instance {
        get {
            if (instance == null) {
                instance = SE9UnityTools.InstantiateWithOriginalName<HarapekoManager>(
                    LSGameManager.Instance.harapekoManagerPrefab
                );
            }
            return instance;
        }
    }

    private Harapeko harapekoPrefab;
    private HarapekoIcon harapekoIcon;

    public Harapeko ActiveHarapeko {
        get;
        private set;
    }

    public PlayerHarapekoModelData MyHarapekoModelData {
        get;
        private set;
    }

    public PlayerHarapekoModelData FriendHarapekoModelData {
        get;
        private set;
    }

    private bool initialized;
    /// <summary>
    /// Set only by LoadHarapekoFromServer; while false, the lottery is blocked and each switch into
    /// a player scene retries the load.
    /// </summary>
    private bool loadingSucceeded;
    private bool creatingHarapekoToServer;
    // bundle DLをしている時にtrue
    private bool loadingAssetBundle;

    /// <summary>
    /// The street handler warns the player through the starting panel when loading failed, naming
    /// the first Harapeko of the active series for the player's language. It shows nothing when
    /// there is no series or no Harapeko.
    /// </summary>
    public void Initialize() {
        if (initialized) {
            return;
        }
        initialized = true;

        BuildingManager.Instance.OnShopStockIconClicked += HandleOnShopStockIconClicked;
        LSGameManager.Instance.OnSceneSwitched += HandleOnSceneSwitched;
        LSGameManager.Instance.OnMovedToStreet += () => {
            if (!loadingSucceeded) {
                Localization loc = Localization.instance;
                LSUserLanguage lang = LSGameManager.GameContext.Player.Language;
                HarapekoSeries series = LSGameManager.GameContext.HarapekoSeries.GetActiveHarapekoSeries(lang);

                if (series == null) {
                    return;
                }
                
                HarapekoData harapekoData = series.Harapekos.FirstOrDefault();

                if (harapekoData == null) {
                    return;
                }

                string title = string.Format(loc.Get("HarapekoLoadingFailedTitle"), harapekoData.Name);
                string message = string.Format(loc.Get("HarapekoLoadingFailedMessage"), harapekoData.Name);

                LSStartingPanel.AddDialogMessageToQueue(title, message, null);
            }
        };
    }

    public void LoadHarapekoFromServer(Action<bool> callback) {
        // A null callback becomes a no-op. A successful reply with no Harapeko still counts as
        // loaded and leaves MyHarapekoModelData unchanged.
        callback = callback ?? SE9UnityTools.Noop<bool>;

        APISingletonModel<GetHarapekoInfoAPI>.Instance.Call(
            LSGameManager.GameContext.Player,
            resp => {
                if (!resp.Succeeded) {
                    Debug.LogError("get harapeko info failed.");
                    loadingSucceeded = false;
                    callback(false);
                    return;
                }

                if (resp.PlayerHarapeko == null) {
                    Debug.Log("there are no harapekos.");
                } else {
                    MyHarapekoModelData = resp.PlayerHarapeko;
                    // Each successful load with data subscribes to that data's updates so the
                    // notification is rescheduled when it changes.
                    MyHarapekoModelData.OnUpdated += MyHarapekoDataUpdated;

                    UpdateLocalNotification();
                }

                loadingSucceeded = true;
                callback(true);
            }
        );
    }

    public void SetFriendHarapeko(PlayerHarapekoModelData friendHarapekoModelData) {
        FriendHarapekoModelData = friendHarapekoModelData;
    }

    private void HandleOnShopStockIconClicked(BuildingController bldgController) {
        // A draw happens only after a successful load, when no character is active or the active
        // one is in NoHarapeko, and only in the player's own Loft.
        if (!loadingSucceeded) {
            return;
        }

        if (ActiveHarapeko != null && ActiveHarapeko.State != HarapekoObjectState.NoHarapeko) {
            return;
        }

        if (!LSGameManager.IsPlayerScene || LSGameManager.CurrentScene != scenes_id.Loft) {
            return;
        }

        HarapekoData lotteryResult;
        // A Harapeko appears only when the draw returns data.
        if ((lotteryResult = DrawHarapekoLot()) != null) {
            LetHarapekoAppear(lotteryResult);
        }
    }

    private HarapekoData DrawHarapekoLot() {
        TallaZa.Data.StreetContext streetContext = LSGameManager.GameContext.Street;
        Player self = streetContext.Player;
        HarapekoSeries series = 
            streetContext.HarapekoSeries.GetActiveHarapekoSeries(self.Language);

        if (series == null) {
            return null;
        }
        
        return series.DrawHarapekoLot();
    }

    public void LetHarapekoAppear(HarapekoData harapekoData) {
        // loadingAssetBundle prevents overlapping downloads; the callback clears it whatever the
        // outcome.
        if (loadingAssetBundle) {
            Debug.LogWarning("now, loading asset bundle.");
            return;
        }

        if (harapekoData == null) {
            Debug.LogWarning("harapekoData null");
            return;
        }

        loadingAssetBundle = true;

        LSAssetBundleDownloader downloader = new LSAssetBundleDownloader();
        downloader.Download(harapekoData.AssetBundleData, (succeeded, exp) => {
            loadingAssetBundle = false;

            // These checks run again after the download because the player may have left the Loft
            // or gained a Harapeko while waiting.
            if (!LSGameManager.IsPlayerScene || LSGameManager.CurrentScene != scenes_id.Loft) {
                return;
            }

            if (MyHarapekoModelData != null) {
                Debug.LogWarning("only one HARAPEKO can appear as same time.");
                return;
            }

            if (succeeded) {
                // Reuses the character object if one was already created.
                if (ActiveHarapeko == null) {
                    ActiveHarapeko = InstantiateHarapeko();
                }
                ActiveHarapeko.ComeIntoStreet(harapekoData);
            } else {
                Debug.LogWarning("asset bundle download failed.");
            }
        });
    }

    /// <summary>
    /// Loads the prefab from Resources once and caches it. Each new character is placed under the
    /// foreground characters with a reset transform and wired to all six lifecycle events. The icon
    /// is created only once, under the static 2D UI camera.
    /// </summary>
    private Harapeko InstantiateHarapeko() {
        if (harapekoPrefab == null) {
            harapekoPrefab = Resources.Load<GameObject>(PREFAB_HARAPEKO_PATH).GetComponent<Harapeko>();
        }

        Harapeko created = Instantiate(harapekoPrefab) as Harapeko;
        created.transform.parent = LSGameManager.Instance.ForegroundCharacters.transform;
        SE9UnityTools.ResetTransform(created.transform);

        created.OnClick += HarapekoClicked;
        created.OnCameIntoStreet += HarapekoCameIntoStreet;
        created.OnFallingDownStarted += HarapekoFallingDownStarted;
        created.OnStayingStarted += HarapekoStayingStarted;
        created.OnFinished += HarapekoFinished;
        created.OnTimedUp += HarapekoTimedUp;

        if (harapekoIcon == null) {
            harapekoIcon = Instantiate(harapekoIconPrefab) as HarapekoIcon;
            harapekoIcon.transform.parent = LSGameManager.Instance.StaticUI2dCamera.transform;
            SE9UnityTools.ResetTransform(harapekoIcon.transform);
        }

        return created;
    }

    /// <summary>
    /// Adopts the arriving character's data as the player's own, subscribes to its updates,
    /// schedules the notification and shows the appearance panel.
    /// </summary>
    private void HarapekoCameIntoStreet(Harapeko harapeko) {
        if (harapeko == null || harapeko.PlayerHarapekoData == null) {
            return;
        }
        MyHarapekoModelData = harapeko.PlayerHarapekoData;
        MyHarapekoModelData.OnUpdated += MyHarapekoDataUpdated;
        UpdateLocalNotification();

        var panel = SE9UIManager.CreateWindow<LSPanelAppearHarapeko>(string.Empty, true);
        panel.MasterHarapeko = harapeko.PlayerHarapekoData.MasterData;
        SE9UIManager.ShowWindow(panel, false, true);
    }

    private void HarapekoClicked(Harapeko harapeko) {
        Debug.Log("harapeko clicked");

        SoundManager.Instance.PlaySe(SoundManager.SeType.se20);

        // A click opens the dialog only in the Staying state; in other states it just plays the
        // sound.
        if (harapeko.State == HarapekoObjectState.Staying) {
            UpdateAndOpenHarapekoDialog(harapeko.PlayerHarapekoData);
        }
    }

    /// <summary>
    /// Uses the player's data in a player scene and the friend's data elsewhere; nothing opens if
    /// that data is null.
    /// </summary>
    public void UpdateAndOpenHarapekoDialog() {
        PlayerHarapekoModelData harapekoData;

        if (LSGameManager.IsPlayerScene) {
            harapekoData = MyHarapekoModelData;
        } else {
            harapekoData = FriendHarapekoModelData;
        }

        if (harapekoData != null) {
            UpdateAndOpenHarapekoDialog(harapekoData);
        }
    }

    public void UpdateAndOpenHarapekoDialog(PlayerHarapekoModelData harapekoData) {
        if (harapekoData == null) {
            Debug.LogWarning("harapeko data is null.");
            return;
        }
        
        // Starts a server refresh and opens the dialog at once; the dialog coroutine waits while
        // NowUpdating is true before filling it.
        harapekoData.UpdateFromServer(true, true, null);

        OpenHarapekoDialog(harapekoData, null);
    }

    public void OpenHarapekoDialog(
        PlayerHarapekoModelData harapekoData,
        Action<bool, PlayerHarapekoModelData> callback = null) {
        StartCoroutine(_OpenHarapekoDialog(harapekoData, callback));
    }

    /// <summary>
    /// Shows an empty dialog first and checks once per frame until the data stops updating. It then
    /// either swaps in an error dialog whose OK retries the refresh, or fills the dialog with the
    /// data. callback gets true only on the filled path.
    /// </summary>
    private System.Collections.IEnumerator _OpenHarapekoDialog(
        PlayerHarapekoModelData harapekoData,
        Action<bool, PlayerHarapekoModelData> callback = null) {
        callback = callback ?? SE9UnityTools.Noop<bool, PlayerHarapekoModelData>;

        if (harapekoData == null) {
            Debug.LogWarning("harapeko data is null.");
            callback(false, harapekoData);
            yield break;
        }

        var dialog = SE9UIManager.CreateWindow<LSHarapekoDialog>(string.Empty, true);
        dialog.ResetDialog();
        dialog.Show(false);

        // まだアップデート中なら待つ
        while (harapekoData.NowUpdating) {
            yield return null;
        }

        if (harapekoData.LastUpdateError != null) {
            // Unity objects compare equal to null once destroyed, so this also covers a dialog
            // closed during the wait.
            if (dialog != null) {
                dialog.Close();
            }
            var error = SE9UIManager.CreateWindow<LSHarapekoErrorDialog>(string.Empty, true);
            error.SetDialog(LSHarapekoErrorDialog.DialogType.Top);
            error.OnOkClick = () => {
                UpdateAndOpenHarapekoDialog(harapekoData);
            };
            SE9UIManager.ShowWindow(error, false, false);
            callback(false, harapekoData);
        } else {
            if (dialog != null) {
                dialog.PlayerHarapeko = harapekoData;
                dialog.SetDialog(LSHarapekoDialog.HarapekoDialogType.Default);
                callback(true, harapekoData);
            }
        }
    }

    private void HarapekoFallingDownStarted(Harapeko harapeko) {
        Debug.Log("harapeko falling down started");

        SE9UIManager.CloseWindow<LSPanelAppearHarapeko>();
    }

    /// <summary>
    /// Reaching the staying state opens the dialog without a server refresh.
    /// </summary>
    private void HarapekoStayingStarted(Harapeko harapeko) {
        Debug.Log("harapeko staying started");

        OpenHarapekoDialog(harapeko.PlayerHarapekoData);
    }

    private void HarapekoFinished(Harapeko harapeko) {
        // Clears the player slot or the friend slot, depending on the finished data's friend flag.
        if (harapeko != null && harapeko.PlayerHarapekoData != null) {
            if (harapeko.PlayerHarapekoData.IsFriendHarapeko) {
                FriendHarapekoModelData = null;
            } else {
                MyHarapekoModelData = null;
            }
        }

        CloseAllHarapekoWindows();
    }

    private void HarapekoTimedUp(Harapeko harapeko) {
        CloseAllHarapekoWindows();
    }

    public void CloseAllHarapekoWindows() {
        SE9UIManager.CloseWindow<LSHarapekoDialog>();
        SE9UIManager.CloseWindow<LSHarapekoCallFriendsDialog>();
        SE9UIManager.CloseWindow<LSHarapekoEatDialog>();
        SE9UIManager.CloseWindow<LSHarapekoCallFriendsDialog>();
        SE9UIManager.CloseWindow<LSHarapekoConfirmDialog>();
        SE9UIManager.CloseWindow<LSHarapekoErrorDialog>();
        SE9UIManager.CloseWindow<LSHarapekoExchangeDialog>();
        SE9UIManager.CloseWindow<LSHarapekoExchangeInfomationDialog>();
        SE9UIManager.CloseWindow<LSHarapekoFriendCallConfirmOverlap>();
        SE9UIManager.CloseWindow<LSHarapekoHistoryDialog>();
        SE9UIManager.CloseWindow<LSHarapekoThanksDialog>();
    }

    /// <summary>
    /// A character that is arriving or leaving is finished first, and any character is reset. In a
    /// player scene with no successful load, a load starts and nothing is resumed. Otherwise, only
    /// the Loft resumes the player's or the friend's data.
    /// </summary>
    private void HandleOnSceneSwitched() {
        if (ActiveHarapeko != null) {
            if (ActiveHarapeko.State == HarapekoObjectState.ComingIntoStreet ||
                ActiveHarapeko.State == HarapekoObjectState.GoingAwayWithFilledStomach ||
                ActiveHarapeko.State == HarapekoObjectState.GoingAwayWithUnfilledStomach) {
                ActiveHarapeko.Finish();
            }

            ActiveHarapeko.Reset();
        }

        if (LSGameManager.IsPlayerScene && !loadingSucceeded) {
            LoadHarapekoFromServer(null);
            return;
        }

        PlayerHarapekoModelData harapekoModelData = null;
        if (LSGameManager.CurrentScene == scenes_id.Loft) {
            if (LSGameManager.IsPlayerScene) {
                harapekoModelData = MyHarapekoModelData;
            } else {
                harapekoModelData = FriendHarapekoModelData;
            }
        }

        if (harapekoModelData != null) {
            ResumeHarapekoObject(harapekoModelData);
        }
    }

    private void ResumeHarapekoObject(PlayerHarapekoModelData harapekoModelData) {
        if (ActiveHarapeko == null) {
            ActiveHarapeko = InstantiateHarapeko();
        }

        ActiveHarapeko.Resume(harapekoModelData);
    }

    /**
     * ハラペコの場所に移動
     * 
     * ハラペコがいない時はfalseを返す
     */
    public bool FocusHarapeko() {
        // The scene switch happens before the check, so a false result can still follow a switch
        // to the Loft.
        if (LSGameManager.CurrentScene != scenes_id.Loft) {
            LSGameManager.Instance.SwitchScene(scenes_id.Loft, true, null, false, null);
        }
        if (ActiveHarapeko == null || !ActiveHarapeko.gameObject.activeInHierarchy) {
            return false;
        }
        Transform cameraTrans = LSGameManager.Instance.main3dCamera.transform;
        Vector3 pos = cameraTrans.position;
        // Only the camera's X moves, to the character's world X.
        pos.x = ActiveHarapeko.transform.position.x;
        cameraTrans.position = pos;
        return true;
    }

    public IEnumerable<HarapekoRewardMessageContainer> GetUnfixedRewardsAsMessage() {
        // A deferred projection that copies the player ids and the retry fields of each matching
        // local record into a message.
        return GetLocalDataWithUnfixedRewards()
            .Select(localData => {
                HarapekoRewardMessageContainer message = new HarapekoRewardMessageContainer();
                message.PlayerId = localData.PlayerId;
                message.PlayerHarapekoId = localData.PlayerHarapekoId;

                message.RequestedTime = localData.RewardRequestedTimeToRetry;
                message.RewardType = localData.RewardTypeToRetry;
                message.RewardItem = localData.RewardItemToRetry;

                return message;
            });
    }

    public IEnumerable<PlayerLocalHarapeko> GetLocalDataWithUnfixedRewards() {
        PlayerLocalHarapekoSet localDatas = LSGameManager.GameContext.Street.PlayerLocalHarapekos;

        // Keeps records that have rewards to retry and whose reward status is
        // RequestedButNotConnected; the filter runs when the result is enumerated.
        return localDatas
            .Where(x => x.HasRewardsToRetry)
            .Where(x => x.RewardsStatus == player_local_harapekos_rewards_status.RequestedButNotConnected);
    }

    private void MyHarapekoDataUpdated(PlayerHarapekoModelData harapekoData) {
        UpdateLocalNotification();
    }

    /// <summary>
    /// Removes the old notification first, so each call leaves at most one. A new one is registered
    /// only for a Hungry Harapeko whose deadline is more than ten minutes away. E.g. a deadline 25
    /// minutes away gives 1500 s left and a notification in 900 s, while 8 minutes away gives a
    /// negative value and no notification.
    /// </summary>
    private void UpdateLocalNotification() {
        LSLocalNotificationManager.Instance.RemoveNotification(NotifyType.HarapekoLimit);

        if (MyHarapekoModelData == null) {
            return;
        }

        int myLimitRemainingSec = (int)(MyHarapekoModelData.LimitDateTime - LSDateTime.LocalNow).TotalSeconds;
        int notifyRemainingSec = myLimitRemainingSec - NOTIFY_BEFORE_DEADLINE_SECONDS;

        if (MyHarapekoModelData.Status == PlayerHarapekoStatus.Hungry && notifyRemainingSec > 0) {
            LSLocalNotificationManager.Instance.RegisterNotification(
                NotifyType.HarapekoLimit,
                MyHarapekoModelData.Name,
                notifyRemainingSec,
                false
            );
        }
    }
}
