/*
 * Runs the life cycle of player missions in the current street from a repeating timer that starts
 * with Initialize and fires every 0.2 seconds. Each tick turns master missions active at the
 * current time into candidate records, moves candidates to waiting once their wait time has
 * passed, aborts records whose activable period is over, and checks active missions for goal or
 * timeout. Goal-met records are held in playerMissionsWaitingGoal until a goal dialog chain
 * processes the goal and plays the congratulation conversation that completes the mission.
 * Timeouts go through a continue-or-abort dialog that isTimeoutAction limits to one at a time.
 * Local notifications are rescheduled whenever a record changes state. Awake must run before
 * Initialize, and Initialize before any tick does work.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using BrookNovak.Collections;

using TallaZa.Data;



using System.Linq;

using UnityEngine;
using Debug = UnityEngine.Debug;


/// <summary>
/// 1つのミッションに対するゲームライフサイクルを管理するコンポーネント
/// </summary>
public class MissionManager : MonoBehaviour
{
    /// <summary>
    /// Localization keys for the extra notice shown after the reward-items dialog when a reward
    /// contains a Takarakuji ticket and a TakarakujiSeller building exists. The message is
    /// formatted with that building's name.
    /// </summary>
    private const string TAKARAKUJI_REWARD_DIALOG_TITLE = "Common_Takarakuji";
    private const string TAKARAKUJI_REWARD_DIALOG_MESSAGE = "Takarakuji_MissionRewardMessage";

    public enum WaitingMissionDirection
    {
        Left,
        Right
    }

    public const int MAX_NOW_MISSIONS = 5;
    /// <summary>
    /// Interval in seconds for InvokeRepeating of MissionUpdate, which gives five ticks per second.
    /// ProcessMissionGoal also waits this long before it dismisses its loading animation.
    /// </summary>
    private const float MISSION_UPDATE_DURATION = 0.2f;

    /// <summary>
    /// Subtracted from TimedOutAt to get the reminder time. For example, a deadline of 18:00:00
    /// gives a reminder at 16:30:00.
    /// </summary>
    private const int NOTIFY_BEFORE_DEADLINE_SECONDS = 5400;//    default = 5400는 1시간30분 전

    #region --event--

    /// <summary>
    /// OnInitialized fires at the end of Initialize. OnMissionWaited fires once for each candidate
    /// turned to waiting. OnMissionGoal fires after a goal has been processed.
    /// </summary>
    public event Action OnInitialized;
    /// <summary>
    /// Receives the record fetched again by id after activation, not the instance that Activate
    /// returned.
    /// </summary>
    public event Action<PlayerMission> OnMissionActivated;
    public event Action OnMissionWaited;
    public event Action OnMissionGoal;
    /// <summary>
    /// Raised after CompleteMission, once the congratulation conversation has closed.
    /// </summary>
    public event Action<PlayerMission> OnClosingStageFinished;

    #endregion

    /// <summary>
    /// Guards MissionUpdate and CheckMissionCondition. Initialize sets it, and Reset clears it so
    /// that Initialize can run again.
    /// </summary>
    private bool IsInitialized = false;

    /// <summary>
    /// A Time.time deadline. Until it has passed, MissionUpdate skips CheckMissionsWaitingGoal, so
    /// goal dialogs are held back for 2 or 3 seconds after certain goals are met.
    /// </summary>
    private float skipCheckWaitingGoalUntil;

    /// <summary>
    /// 待機ミッションのポップアップを管理する
    /// </summary>
    private MissionPopUpManager popupManager;

    // HACK: 左アイコン管理はこのクラスが持つべきではない
    /// <summary>
    /// スプライトをゲームオブジェクトに追加して左にアイコンを表示するクラス
    /// </summary>
    public LeftIconManager leftIconManager;

    /// <summary>
    /// ミッションの条件判定を行うフレーム
    /// </summary>
    public bool isMissionCheckPoint = false;

    /// <summary>
    /// True while a timeout dialog or its marble flow is open. MissionTimeout then opens no second
    /// dialog, and CheckContinueMissions skips entirely. It is cleared on dialog close, on cancel,
    /// or when the wizard finishes.
    /// </summary>
    private bool isTimeoutAction;

    #region --MissionUpdate--
    /// <summary>
    /// The Time.frameCount of the last tick that did work, so MissionUpdate does its work at most
    /// once per frame.
    /// </summary>
    private int frameCount = 0;
    #endregion

    #region --CheckMissionForCandidate--
    /// <summary>
    /// 利用可能 candidate missions のキャッシュ
    /// </summary>
    private IntervalTree<Mission, DateTime> missionPeriodTree;
    #endregion

    #region --CheckCandidateForBeWaiting--
    /// <summary>
    /// Active records whose goals are met and that wait for the goal dialog. Members are compared
    /// with EntityIdEqualityComparer rather than by reference. SetLeftIcon and
    /// CheckMissionCondition skip them, and ProcessMissionGoal removes them.
    /// </summary>
    private readonly HashSet<PlayerMission> playerMissionsWaitingGoal = new HashSet<PlayerMission>(new EntityIdEqualityComparer<PlayerMission>());
    #endregion

    private GameContext context;
    private static MissionManager mInstance = null;

    #region 呼び出し元でのみ一時的に使用するコレクション

    /// <summary>
    /// Scratch lists, one per method. Each method takes its list, or creates one if the field is
    /// null, and in its finally block clears the list and stores it back. Every 0.2 second tick
    /// therefore reuses the lists, and an exception never leaves stale entries for the next call.
    /// </summary>
    private List<PlayerMission> _CheckCandidateForBeWaiting_missionsToChangeToWaiting;
    private List<PlayerMission> _CheckCandidateForBeWaiting_timeoutMissions;
    private List<PlayerMission> _CheckContinueMissions_timeoutMissions;
    private List<PlayerMission> _CheckWaitingMissions_timeoutMissions;
    private List<Mission> _CheckMissionsForCandidate_availableRegularMissions;
    private List<Mission> _CheckMissionsForCandidate_candidateMissions;
    private List<PlayerMission> _CheckMissionCondition_achievedMissions;
    private List<PlayerMission> _CheckMissionCondition_timeoutMissions;

    #endregion

    /// <summary>
    /// Returns the cached component. Otherwise it looks for any MissionManager in the scene, and if
    /// none exists it adds one to the GameObject named "System", creating that object when it is
    /// missing. The getter therefore never returns null.
    /// </summary>
    public static MissionManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = FindObjectOfType(typeof(MissionManager)) as MissionManager;
            }
            if (mInstance == null)
            {
                GameObject gameObj = GameObject.Find("System");
                if (gameObj == null)
                    gameObj = new GameObject("System");
                mInstance = gameObj.AddComponent<MissionManager>();
            }
            return mInstance;
        }
    }

    /// <summary>
    /// Caches the popup manager and the game context, then builds the interval tree once from the
    /// missions of the player's language. CheckMissionsForCandidate queries this tree by time.
    /// </summary>
    void Awake()
    {
        this.popupManager = SE9Singleton<MissionPopUpManager>.Instance;

        this.context = LSGameManager.GameContext;
        var player = context.Player;

        var missions = context.Missions.OfLanguage(player.Language);
        this.missionPeriodTree = new IntervalTree<Mission, DateTime>(missions);
    }

    /// <summary>
    /// Other code sets isMissionCheckPoint to ask for a check after this frame's updates.
    /// CheckMissionCondition clears the flag only when it gets past its early returns, so while it
    /// is not initialized or not in the player scene the request is retried every frame.
    /// </summary>
    void LateUpdate()
    {
        // 遅延実行
        if (isMissionCheckPoint)
        {
            LSGameManager.Instance.missionManager.CheckMissionCondition();
        }
    }

    /// <summary>
    /// Finds LeftIconPanel if no icon manager is assigned, then adds an icon for each active
    /// mission in order of start time, skipping those that already wait for their goal dialog.
    /// </summary>
    public void SetLeftIcon()
    {
        if (null == leftIconManager)
        {
            leftIconManager = GameObject.Find("LeftIconPanel").GetComponent<LeftIconManager>();
        }
        foreach (var item in context.Street.PlayerMissions.GetActiveMissionList().OrderBy(x => x.MissionStartDateTime))
        {
            if (playerMissionsWaitingGoal.Contains(item))
                continue;

            // The navigator character id is cast straight to LeftIconType, so the enum values must
            // equal the character ids. A mission with no navigator id throws here, because .Value
            // is read on a null Nullable.
            int characterID = item.Mission.NavigatorCharacterId.Value;
            leftIconManager.SetIcon((LeftIconType)characterID, item);
        }
    }

    /// <summary>
    /// A second call does nothing until Reset. Icons are set first, and then MissionUpdate is
    /// scheduled from time 0. The popup list is refilled, notifications are rescheduled for every
    /// record, and only then is IsInitialized set and OnInitialized raised.
    /// </summary>
    public void Initialize()
    {
        if (IsInitialized)
        {
            return;
        }
        SetLeftIcon();
        CheckMissionCondition();
        this.InvokeRepeating("MissionUpdate", 0, MISSION_UPDATE_DURATION);

        this.PopupInitialize();

        this.UpdateLocalNotifications();

        this.IsInitialized = true;

        if (OnInitialized != null)
            OnInitialized();
    }

    /// <summary>
    /// Cancels every pending Invoke on this component, MissionUpdate included, and resets the icons
    /// and popups. It leaves playerMissionsWaitingGoal and isTimeoutAction as they are.
    /// </summary>
    public void Reset()
    {
        if (!IsInitialized)
        {
            return;
        }
        this.CancelInvoke();
        this.leftIconManager.Reset();
        IsInitialized = false;
        //to avoid NullReferenceException on OnDestroy()
        if (popupManager != null)
        {
            popupManager.Reset();
        }
    }

    /// <summary>
    /// Rebuilds the popup list from scratch with every record that is currently waiting.
    /// </summary>
    private void PopupInitialize()
    {
        popupManager.Reset();

        var playerMissions = context.Street.PlayerMissions.GetWaitingMissionList();
        foreach (var item in playerMissions)
        {
            popupManager.AddMissionToPopUpList(item);
        }
    }

    /// <summary>
    /// The order of each tick matters. New candidates are created first, and candidates move to
    /// waiting before waiting timeouts are checked. Popups refresh next, and active missions are
    /// judged before WaitingContinue records get their dialogs. Goal and closing dialogs run only
    /// after the play button has been pushed, and only the goal dialog obeys the skip deadline.
    /// </summary>
    private void MissionUpdate()
    {
        if (!IsInitialized)
        {
            return;
        }

        if (this.frameCount == Time.frameCount)
            return;
        this.frameCount = Time.frameCount;

        this.CheckMissionsForCandidate();
        this.CheckCandidateForBeWaiting();
        this.CheckWaitingMissions();
        this.popupManager.PopUpUpdate();
        this.CheckMissionCondition();
        this.CheckContinueMissions();

        if (LSGameManager.WasPlayButtonPushed)
        {
            if (Time.time > skipCheckWaitingGoalUntil)
            {
                this.CheckMissionsWaitingGoal();
            }
            this.CheckMissionsWaitingClosingStage();
        }
    }

    private void OnApplicationQuit()
    {
        this.CancelInvoke();
    }

    /// <summary>
    /// Stops only the repeating tick. IsInitialized stays true, so Initialize will not restart the
    /// tick; only Reset followed by Initialize does.
    /// </summary>
    public void CancelMissionUpdate()
    {
        this.CancelInvoke("MissionUpdate");
    }


    /// <summary>
    /// Adds a player-mission record for the given master id, passing false as the second argument.
    /// </summary>
    public void RetainMissionAsCandidate(int mission_id)
    {
        context.Street.PlayerMissions.AddPlayerMissions(mission_id, false);
    }

    /// <summary>
    /// PlayerMissions の candidate ミッションの中から Wait になるものを調べる
    /// </summary>
    private void CheckCandidateForBeWaiting()
    {
        // Candidates are sorted into two lists first, and the changes are applied only after the
        // scan is done, so the scan never runs while ChangeToWaiting or AbortTimeOutMission alter
        // the record set.
        var missionsToChangeToWaiting = _CheckCandidateForBeWaiting_missionsToChangeToWaiting ?? new List<PlayerMission>();
        var timeoutMissions = _CheckCandidateForBeWaiting_timeoutMissions ?? new List<PlayerMission>();
        try
        {
            var playerMissions = context.Street.PlayerMissions;

            var candidateMissions = playerMissions.GetCandidateMissionList();
            for (int i = 0; i < candidateMissions.Count; i++)
            {
                var item = candidateMissions[i];
                // A candidate outside its activable period is aborted and never becomes waiting.
                if (!item.WithinActivablePeriod)
                {
                    timeoutMissions.Add(item);
                    continue;
                }
                var master = item.Mission;
                // For example, a record Created at 12:00:00 for a master with WaitTime 300 becomes
                // waiting at the first tick at or after 12:05:00 Japan time.
                var releaseTime = item.Created.AddSeconds(master.WaitTime);
                if (LSDateTime.JapanNow >= releaseTime)
                {
                    missionsToChangeToWaiting.Add(item);
                }
            }
            for (int i = 0; i < missionsToChangeToWaiting.Count; i++)
            {
                var item = missionsToChangeToWaiting[i];
                // Each promoted record raises OnMissionWaited and joins the popup list.
                context.Street.PlayerMissions.ChangeToWaiting(item.Id);
                if (OnMissionWaited != null)
                    OnMissionWaited();
                popupManager.AddMissionToPopUpList(item);
            }
            for (int i = 0; i < timeoutMissions.Count; i++)
            {
                AbortTimeOutMission(timeoutMissions[i]);
            }
        }
        finally
        {
            missionsToChangeToWaiting.Clear();
            _CheckCandidateForBeWaiting_missionsToChangeToWaiting = missionsToChangeToWaiting;
            timeoutMissions.Clear();
            _CheckCandidateForBeWaiting_timeoutMissions = timeoutMissions;
        }
    }

    /// <summary>
    /// 期限切れのミッションを回収し, 確認連絡を表示する
    /// </summary>
    public void CheckContinueMissions()
    {
        // Skipped while a timeout dialog is already up, so WaitingContinue records wait for the
        // flag to clear.
        if (isTimeoutAction)
            return;

        var timeoutMissions = _CheckContinueMissions_timeoutMissions ?? new List<PlayerMission>();
        try
        {
            var playerMissionSet = context.Street.PlayerMissions;

            // WaitingContinue records are timed-out missions whose dialog was blocked by an open
            // one. Passing them to MissionTimeout again offers that dialog once the earlier one
            // has closed.
            var candidateMissions = playerMissionSet.GetWaitingContinueList();
            for (int i = 0; i < candidateMissions.Count; i++)
            {
                var record = candidateMissions[i];
                if (record == null)
                    continue;
                if (record.Status == player_missions_status.WaitingContinue)
                {
                    timeoutMissions.Add(record);
                }
            }

            for (int i = 0; i < timeoutMissions.Count; i++)
            {
                // Only the first record opens a dialog, because it sets isTimeoutAction. The
                // others keep WaitingContinue and are retried on a later tick.
                MissionTimeout(timeoutMissions[i]);
            }
        }
        finally
        {
            timeoutMissions.Clear();
            _CheckContinueMissions_timeoutMissions = timeoutMissions;
        }
    }
    /// <summary>
    /// PlayerMissions に Wait のまま期限が終了しているものが無いか調べる
    /// </summary>
    private void CheckWaitingMissions()
    {
        var playerMissions = context.Street.PlayerMissions;

        var timeoutMissions = _CheckWaitingMissions_timeoutMissions ?? new List<PlayerMission>();
        try
        {
            // A waiting record that was never activated is aborted once it leaves its activable
            // period, the same rule CheckCandidateForBeWaiting applies to candidates.
            var waitingMissions = playerMissions.GetWaitingMissionList();
            for (int i = 0; i < waitingMissions.Count; i++)
            {
                var item = waitingMissions[i];
                if (item == null)
                    continue;
                if (!item.WithinActivablePeriod)
                {
                    timeoutMissions.Add(item);
                }
            }
            for (int i = 0; i < timeoutMissions.Count; i++)
            {
                AbortTimeOutMission(timeoutMissions[i]);
            }
        }
        finally
        {
            timeoutMissions.Clear();
            _CheckWaitingMissions_timeoutMissions = timeoutMissions;
        }

    }

    /// <summary>
    /// ActiveMissionsに登録し、これ以降アイコンやタイムをカウントする
    /// </summary>
    /// <param name="player_missions_id">PlayerMissions.id</param>
    public void ActivateMission(int player_missions_id)
    {
        // Activate turns the waiting record into an active one and returns it. The master's asset
        // bundle download starts right away, and the mission ids and goal activity checked below
        // get extra setup.
        var playerMission = context.Street.PlayerMissions.Activate(player_missions_id);
        var master = playerMission.Mission;
        Debug.Log("MISSION_ID = " + master.Id);
        var downloader = new LSMissionAssetBundleDownloader();
        downloader.Download(master);

        if (master.Id == 97)
        {
            MissionSpecialOrder.MakeShopFillCountToZero();
        }

        if (master.MissionGoals.Any() && master.MissionGoals.First().ActivityId == 44)
        {
            var salome = SalomeManager.Instance.Salome;
            salome.gameObject.SetActive(true);
            salome.Appear();
        }

        // Schedules the deadline reminder now that the record is active.
        UpdateLocalNotification(playerMission);

        if (OnMissionActivated != null)
            OnMissionActivated(context.Street.PlayerMissions.Get(player_missions_id));
    }

    /// <summary>
    /// Idempotent: a record already in the set is ignored. Its left icon is removed because the
    /// goal dialog takes over from it.
    /// </summary>
    public void OnMissionGoalConditionSatisfied(PlayerMission item)
    {
        if (playerMissionsWaitingGoal.Contains(item))
            return;

        playerMissionsWaitingGoal.Add(item);

        if (null != leftIconManager)
        {
            leftIconManager.RemoveIcon(item.Id);
        }

        var goals = item.Mission.MissionGoals;

        /* ミッションゴール目的のシーンによる例外 */

        // カネコ宅ではGoalSceneかConversationシーンに遷移しても何もしないため
        const int ROOM_KANEKO_ID = 28;
        // The dialog is held back by moving skipCheckWaitingGoalUntil forward. For example, at
        // Time.time 100 the goal dialog is not checked again until after 102.
        if (goals.Any(goal => goal.ActivityId == ROOM_KANEKO_ID))
        {
            this.skipCheckWaitingGoalUntil = Time.time + 2f;
            return;
        }

        // ボス戦会話シーンに遷移するまでに時間がかかる（遷移時にボスのUnitscriptやら背景をロードしている）ため
        const int CONVERSATION_ID = 35;
        if (goals.Any(goal => goal.ActivityId == CONVERSATION_ID))
        {
            this.skipCheckWaitingGoalUntil = Time.time + 3f;
            return;
        }

        /* /ミッションゴール目的のシーンによる例外 */
    }

    /// <summary>
    /// Handles only the first ads action event whose RequiredMissionId matches, because of the
    /// break. The request goes out asynchronously once the mid query calls back, with the mid if
    /// the query succeeded and without it if it failed.
    /// </summary>
    private void ChkLINEAdsActionMission(int missionId)
    {
        foreach (var lineAdsAction in context.LineAdsActionEvents)
        {
            if (lineAdsAction.RequiredMissionId == missionId)
            {
                string sno = string.Empty;
                SE9Singleton<LSHSPManager>.Instance.QueryMyMid(false, false)
                    .Callback((bool succeeded, string mid, object error) =>
                    {
                        if (!Application.isEditor)
                        {
                            HSPCore hspCore = HSPCore.GetInstance();
                            // Outside the editor the member number is read into sno. In the editor
                            // sno keeps its initial value.
                            sno = hspCore.GetMemberNo().ToString();
                        }
                        if (succeeded)
                        {
                            LineAdsSdkNativeBridge.RequestAction(mid, sno, lineAdsAction.ActionName);
                        }
                        else
                        {
                            LineAdsSdkNativeBridge.RequestAction(sno, lineAdsAction.ActionName);
                        }
                    });

                break;
            }
        }
    }


    /// <summary>
    /// If the play button has not been pushed, a window is shown or a sweets game is running, the
    /// method returns and leaves the status unchanged. The record stays active and timed out, so
    /// CheckMissionCondition hands it back on a later tick.
    /// </summary>
    public void MissionTimeout(PlayerMission item)
    {
        if (!LSGameManager.WasPlayButtonPushed ||
            SE9UIManager.AreAnyWindowsShown ||
            SweetsCatchGameController.InSession)
        {
            return;
        }
        // The status is set before the isTimeoutAction check, so a record blocked by an open
        // dialog becomes WaitingContinue and is picked up again by CheckContinueMissions.
        item.Status = player_missions_status.WaitingContinue;

        if (isTimeoutAction)
            return;
        isTimeoutAction = true;

        // A mission that cannot be continued is aborted at once and only an informational dialog
        // is shown. The timeout log is written one frame later.
        if (!item.CanContinue)
        {
            AbortTimeOutMission(item);
            SE9UnityTools.CallAfterFrames(1, () =>
            {
                var logAction = APISingletonModel<LogActionAPI>.Instance;
                logAction.LogMissionTimeOut((missions_id)item.MissionId);
                logAction.FlushLogs();
            }, this);
            var missionAbortDialog = SE9UIManager.CreateWindow<LSConfirmDialog>(string.Empty, true);
            missionAbortDialog.SetDialogType(ConfirmDialogType.Simple);
            missionAbortDialog.forceClose = false;
            missionAbortDialog.SetTitle(Localization.instance.Get("Mission_Abort_Title"));
            missionAbortDialog.SetMessage(string.Format(Localization.instance.Get("Mission_Abort_Message"), item.Mission.Title));
            missionAbortDialog.OnClose += () =>
            {
                isTimeoutAction = false;
            };
            missionAbortDialog.Show();
            return;
        }

        var missionContinueDialog = SE9UIManager.CreateWindow<LSConfirmDialog>(string.Empty, true);
        missionContinueDialog.forceClose = false;
        missionContinueDialog.SetDialogType(ConfirmDialogType.Continue);
        missionContinueDialog.SetTitle(Localization.instance.Get("Mission_Continue_Title"));
        // The localized message is formatted with the mission title, the "[MARBLE]" token and the
        // ContinueMarble cost as arguments 0, 1 and 2.
        missionContinueDialog.SetMessage(string.Format(Localization.instance.Get("Mission_Continue_Message"), item.Mission.Title, "[MARBLE]", item.Mission.ContinueMarble));
        missionContinueDialog.OnOkClick += ((_) =>
        {
            missionContinueDialog.forceClose = true;
            var marbleRequired = item.Mission.ContinueMarble;
            // OK spends ContinueMarble through the consumption wizard and skips its own
            // confirmation dialog, because this dialog has already asked. The continue is logged
            // only after the marbles have been consumed, and the flag clears when the wizard
            // finishes.
            var action = new LSMarbleMissionExpendMissionTimeAction(context, marbleRequired, item, LSGameManager.CurrentScene);
            var task = new LSMarbleConsumptionWizard(action, false);
            task.OnMarbleConsumed += (obj) =>
            {
                SE9UnityTools.CallAfterFrames(1, () =>
                {
                    var logAction = APISingletonModel<LogActionAPI>.Instance;
                    logAction.LogMissionContinued((missions_id)item.MissionId);
                    logAction.FlushLogs();
                }, this);
            };
            task.OnFinished += (LSMarbleConsumptionWizard obj) =>
            {
                isTimeoutAction = false;
            };
            task.SkipConsumptionConfirmDialog();
            task.Start();
        });
        // Cancel logs the timeout and then aborts the mission. An IOException from logging becomes
        // only a warning, and any other exception is reported; in both cases the abort still runs.
        missionContinueDialog.OnCancelClick += (_) =>
        {
            try
            {
                var logAction = APISingletonModel<LogActionAPI>.Instance;
                logAction.LogMissionTimeOut((missions_id)item.MissionId);
                logAction.FlushLogs();
            }
            catch (System.IO.IOException ex)
            {
                // Debug.LogExceptionで表示するとBackBone.OnReproccessErrorが登録されているとダメなので
                // Debug.LogWarningで表示する
                Debug.LogWarning("An IOException thrown while logging action: " + ex);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                LSErrorReport.OnUnexpectedException(ex);
            }
            
            //    キャンセルしたらミッションは中断
            AbortTimeOutMission(item);
            isTimeoutAction = false;
        };
        missionContinueDialog.OnClose += () =>
        {
            isTimeoutAction = false;
        };
        missionContinueDialog.Show();
    }

    /// <summary>
    /// Removes the icon and the activity keyed by the record id, then aborts the record. Its
    /// notification is cancelled because the record is no longer Active, and the popups are
    /// refreshed.
    /// </summary>
    public void AbortTimeOutMission(PlayerMission item)
    {
        leftIconManager.RemoveIcon(item.Id);
        context.Street.PlayerActivities.RemoveActivity(item.Id);
        context.Street.PlayerMissions.AbortTimeOutMission(item.Id);
        UpdateLocalNotification(item);//timeout needs cancel notification
        popupManager.PopUpUpdate();
    }

    /// <summary>
    /// ミッション完了ダイアログ（テキスト全体版）
    /// </summary>
    private void ShowDialogMissionGoal(PlayerMission playerMission)
    {
        // Works only in the player scene. A reward that is missing, or that has no non-item
        // rewards, skips this dialog and goes straight to the button handler with a null dialog.
        if (playerMission == null)
        {
            Debug.LogWarning("playerMission is null.");
            return;
        }

        if (!LSGameManager.IsPlayerScene)
            return;

        var mission = playerMission.Mission;
        var reward = mission.Reward;

        //  報酬が無いミッションは時たまあるので、その対応
        if (reward == null || !reward.HasRewardsWithoutItems)
        {
            StartCoroutine(OnMissionGoalDialogButtonClicked(null, playerMission));
            return;
        }

        var missionGoal = SE9UIManager.CreateWindow<LSDialogMissionGoal>();
        missionGoal.playerMission = playerMission;
        // The button starts the handler coroutine, and the dialog content is built by its own
        // coroutine after the window is shown.
        missionGoal.OnButtonClickEvent += (_1, _2) =>
        {
            StartCoroutine(OnMissionGoalDialogButtonClicked(missionGoal, playerMission));
        };
        SE9UIManager.ShowWindow(missionGoal);
        StartCoroutine(missionGoal.ConstructDialog());
    }

    /// <summary>
    /// ミッション完了ダイアログのボタンが押されたとき（テキスト全体版）
    /// </summary>
    private IEnumerator OnMissionGoalDialogButtonClicked(LSDialogMissionGoal dialog, PlayerMission playerMission)
    {
        // When the reward has items, the work passes to the items dialog, which processes the goal
        // itself. Otherwise the goal is processed here, but only while the record is still Active,
        // so records on the closing stage are not processed twice.
        var masterMission = playerMission.Mission;
        if (masterMission == null)
        {
            Debug.LogWarning("mission deleted?");
            yield break;
        }
        var reward = masterMission.Reward;
        if (reward != null && reward.HasRewardItems)
        {
            this.ShowDialogMissionGoalItems(playerMission);
        }
        else
        {
            if (playerMission.Status == player_missions_status.Active)
            {
                yield return StartCoroutine(this.ProcessMissionGoal(playerMission));
            }
            if (null != dialog)
            {
                // The congratulation conversation is chained only to a real dialog's close, and
                // runs after this dialog has finished closing.
                dialog.OnClose += () => this.ShowMissionCongratulationConversation(playerMission);
            }
        }

        if (dialog)
        {
            dialog.Close();
        }
    }

    /// <summary>
    /// ミッション完了ダイアログ（報酬一覧版）
    /// </summary>
    private void ShowDialogMissionGoalItems(PlayerMission playerMission)
    {
        // The same flow as ShowDialogMissionGoal, but it lists reward items. A reward with no
        // items goes straight to the button handler with a null dialog.
        if (playerMission == null)
        {
            Debug.LogWarning("playerMission is null.");
            return;
        }

        if (!LSGameManager.IsPlayerScene)
            return;

        var mission = playerMission.Mission;
        var reward = mission.Reward;

        //  報酬が無いミッションは時たまあるので、その対応
        if (reward == null || !reward.HasRewardItems)
        {
            StartCoroutine(OnMissionGoalItemsDialogButtonClicked(null, playerMission));
            return;
        }

        var dialog = SE9UIManager.CreateWindow<LSDialogMissionGoalItems>();
        dialog.Mission = playerMission.Mission;
        dialog.PlayerMission = playerMission;
        dialog.OnButtonClickEvent += (_1, _2) =>
        {
            StartCoroutine(OnMissionGoalItemsDialogButtonClicked(dialog, playerMission));
        };
        SE9UIManager.ShowWindow(dialog);
    }

    /// <summary>
    /// ミッション完了ダイアログのボタンが押されたとき（報酬一覧版）
    /// </summary>
    private IEnumerator OnMissionGoalItemsDialogButtonClicked(LSDialogMissionGoalItems dialog, PlayerMission playerMission)
    {
        // Before the goal is processed, a reward holding a Takarakuji ticket shows a notice, but
        // only when a TakarakujiSeller building exists. The coroutine waits until that notice is
        // closed and no longer stocked.
        var takarakujiSeller = context.Buildings.FirstOrDefault(x => x.BuildingType == buildings_building_type.TakarakujiSeller);
        var reward = playerMission.Mission.Reward;
        if (takarakujiSeller != null
            && reward != null
            && reward.RewardItems.Any(x => x != null && context.TakarakujiEvents.IsTakarakujiTicket(x.Item)))
        {
            var messageDialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>();

            var loc = Localization.instance;
            messageDialog.SetTitle(loc.Get(TAKARAKUJI_REWARD_DIALOG_TITLE));
            messageDialog.SetMessage(string.Format(loc.Get(TAKARAKUJI_REWARD_DIALOG_MESSAGE), takarakujiSeller.Name));
            messageDialog.SetDialogType(ConfirmDialogType.Simple);

            messageDialog.Show();
            while (messageDialog.State != SE9UIWindowState.Closed || messageDialog.IsStocked)
            {
                yield return null;
            }
        }

        // The Active check keeps a record from being processed twice when it is reached again from
        // the closing stage.
        if (playerMission.Status == player_missions_status.Active)
        {
            yield return StartCoroutine(this.ProcessMissionGoal(playerMission));
        }

        if (dialog)
        {
            dialog.OnClose += () => this.ShowMissionCongratulationConversation(playerMission);
            dialog.Close();
        }
    }

    /// <summary>
    /// Does nothing while the application is quitting, a level is loading, or the record is no
    /// longer Active. One frame is yielded so that the loading animation appears before the goal
    /// work runs.
    /// </summary>
    private IEnumerator ProcessMissionGoal(PlayerMission playerMission)
    {
        if (LSGameManager.applicationQuit || Application.isLoadingLevel)
        {
            yield break;
        }

        if (playerMission.Status != player_missions_status.Active)
        {
            yield break;
        }

        var loadingAnim = LoadingAnimationManager.Instance.ShowLoadingAnimation(LoadingAnimationType.Wait, LoadingAnimationOption.UseTips);
        yield return null;

        // After OnGoal the ads action is sent, the record leaves the waiting-goal set and loses
        // its icon, and the notification is rescheduled for its new state.
        playerMission.OnGoal();

        ChkLINEAdsActionMission(playerMission.MissionId);

        playerMissionsWaitingGoal.Remove(playerMission);

        if (null != leftIconManager)
        {
            leftIconManager.RemoveIcon(playerMission.Id);
        }

        this.UpdateLocalNotification(playerMission);

        if (OnMissionGoal != null)
            OnMissionGoal();

        yield return new WaitForSeconds(MISSION_UPDATE_DURATION);
        loadingAnim.Dismiss();
        yield return null;
    }

    /// <summary>
    /// Returns the Coroutine so that callers can yield until the opening conversation has played.
    /// </summary>
    public Coroutine ShowMissionOpeningConversation(PlayerMission playerMission)
    {
        return this.StartCoroutine(this._ShowMissionOpeningConversation(playerMission));
    }

    /// <summary>
    /// The close handler is attached before the dialog loads. A loading animation covers the wait
    /// for IsLoaded and is dismissed in finally, and the dialog may be stocked if another window is
    /// already showing.
    /// </summary>
    private IEnumerator _ShowMissionOpeningConversation(PlayerMission playerMission)
    {
        var dialog = SE9UIManager.CreateWindow<LSDialogMissionConversation>();
        dialog.PlayerMission = playerMission;
        dialog.OnClose += () =>
        {
            this.OnDialogMissionOpningFinished(dialog, playerMission);
        };

        var loadingAnim = LoadingAnimationManager.Instance.ShowLoadingAnimation(LoadingAnimationType.Wait, LoadingAnimationOption.UseTips);
        try
        {
            while (!dialog.IsLoaded)
            {
                yield return null;
            }
        }
        finally
        {
            loadingAnim.Dismiss();
        }

        SE9UIManager.ShowWindow(dialog, allowStock: true);
        yield return StartCoroutine(dialog.PlayDialog());
    }

    /// <summary>
    /// Activates the mission only when the record is still Waiting and not completed, so closing
    /// the opening conversation of an active or finished mission does nothing.
    /// </summary>
    private void OnDialogMissionOpningFinished(LSDialogMissionConversation dialog, PlayerMission playerMission)
    {
        if (playerMission != null && playerMission.Status == player_missions_status.Waiting && !playerMission.IsCompleted())
        {
            this.ActivateMission(playerMission.Id);
        }
    }

    /// <summary>
    /// Reached only from the close of a goal dialog, after the goal has been processed.
    /// </summary>
    private Coroutine ShowMissionCongratulationConversation(PlayerMission playerMission)
    {
        return this.StartCoroutine(this._ShowMissionCongratulationConversation(playerMission));
    }

    /// <summary>
    /// Same loading and display steps as the opening conversation, but closing it completes the
    /// mission.
    /// </summary>
    private IEnumerator _ShowMissionCongratulationConversation(PlayerMission playerMission)
    {
        var dialog = SE9UIManager.CreateWindow<LSDialogMissionConversation>();
        dialog.PlayerMission = playerMission;
        dialog.OnClose += () =>
        {
            this.OnDialogMissionCongratulationFinished(dialog, playerMission);
        };

        var loadingAnim = LoadingAnimationManager.Instance.ShowLoadingAnimation(LoadingAnimationType.Wait, LoadingAnimationOption.UseTips);
        try
        {
            while (!dialog.IsLoaded)
            {
                yield return null;
            }
        }
        finally
        {
            loadingAnim.Dismiss();
        }

        SE9UIManager.ShowWindow(dialog, allowStock: true);
        yield return StartCoroutine(dialog.PlayDialog());
    }

    /// <summary>
    /// CompleteMission is the last step of the goal chain, and OnClosingStageFinished fires after
    /// it.
    /// </summary>
    private void OnDialogMissionCongratulationFinished(LSDialogMissionConversation dialog, PlayerMission playerMission)
    {
        if (playerMission != null)
        {
            var playerMissionsSet = context.Street.PlayerMissions;
            playerMissionsSet.CompleteMission(playerMission);

            if (OnClosingStageFinished != null)
                OnClosingStageFinished(playerMission);
        }
    }

    /// <summary>
    /// Missions の中で最優先に candidate に追加できるミッションを調べる（PlayerMissions に addされる）
    /// </summary>
    public void CheckMissionsForCandidate()
    {
        // onProcessNum is counted once, before the loop, and is used to hold back every Regular
        // mission while any mission is in process.
        var street = context.Street;

        var playerMissions = context.Street.PlayerMissions;
        var onProcessNum = playerMissions.CountOnProcessMissionNum();

        var availableRegularMissions = _CheckMissionsForCandidate_availableRegularMissions ?? new List<Mission>();
        var candidateMissions = _CheckMissionsForCandidate_candidateMissions ?? new List<Mission>();
        try
        {
            // The tree returns the missions whose period contains Mission.BaseNow. Each one must
            // pass the status, period, type, existing-record, level and prerequisite filters in
            // turn.
            var queryResult = missionPeriodTree.FindAt(Mission.BaseNow);
            foreach (var mission in queryResult)
            {
                if (mission.Status != 2) continue;
                if (mission.HasActivablePeriod && !mission.WithinActivablePeriod)
                    continue;

                if (mission.MissionType == missions_mission_type.Regular && onProcessNum > 0)
                    continue;

                var foundRecords = playerMissions.FindAllByMissionId(mission.Id);

                bool canStartNewMissionWithSameMaster = false;

                // If any existing record for this master returns false from
                // CanStartNewMissionWithSameMaster, the master is skipped and no new record is
                // made.
                for (int i = 0; i < foundRecords.Count; i++)
                {
                    var item = foundRecords[i];
                    if (!item.CanStartNewMissionWithSameMaster())
                    {
                        canStartNewMissionWithSameMaster = true;
                        break;
                    }
                }

                if (canStartNewMissionWithSameMaster)
                    continue;

                // For example, a ReleaseLevel of 10 with a player at level 9 skips the mission
                // until the player reaches level 10.
                if (mission.ReleaseLevel.HasValue && street.Player.Level < mission.ReleaseLevel.Value)
                    continue;

                if (!mission.ArePrerequisitesSatisfied(street))
                    continue;

                if (mission.MissionType == missions_mission_type.Regular)
                {
                    availableRegularMissions.Add(mission);
                }
                else
                {
                    candidateMissions.Add(mission);
                }
            }

            // Only non-Regular missions that pass every filter are added as candidates.
            foreach (var mission in candidateMissions)
            {
                RetainMissionAsCandidate(mission.Id);
            }
        }
        finally
        {
            availableRegularMissions.Clear();
            _CheckMissionsForCandidate_availableRegularMissions = availableRegularMissions;
            candidateMissions.Clear();
            _CheckMissionsForCandidate_candidateMissions = candidateMissions;
        }
    }

    /// <summary>
    /// ミッションの状態に合わせてミッションアイコンを表示したり、
    /// ミッションを達成したのか判定したりする
    /// </summary>
    public void CheckMissionCondition()
    {
        // Judges every active record that is not already waiting for its goal dialog. A timed-out
        // record is judged as at TimedOutAt: it counts as achieved if it was clear then and the
        // player is in the goal scene, and otherwise it times out. A record that is not timed out
        // and is clear is achieved in its goal scene or shows a completion arrow elsewhere.
        // Regular missions are never marked achieved here.
        if (!IsInitialized)
        {
            return;
        }

        if (!LSGameManager.IsPlayerScene)
            return;

        var achievedMissions = _CheckMissionCondition_achievedMissions ?? new List<PlayerMission>();
        // 期限切れミッションのリストを用意
        var timeoutMissions = _CheckMissionCondition_timeoutMissions ?? new List<PlayerMission>();
        try
        {
            var street = this.context.Street;

            // すべてのActiveになっているミッションに対してループ
            var records = street.PlayerMissions.GetActiveMissionList();
            for (int i = 0; i < records.Count; i++)
            {
                var item = records[i];

                if (playerMissionsWaitingGoal.Contains(item))
                    continue;

                // The master is read from context.Missions by MissionId, not through item.Mission.
                var master = context.Missions.Get(item.MissionId);
                var isTimedOut = item.IsTimedOut;
                var isRegular = (master.MissionType == missions_mission_type.Regular);
                // A master with no goal scene counts as being in its goal scene anywhere.
                var isOnGoalScene = IsGoalScene(master.GoalSceneId);
                // 期限切れ の場合は期限切れ日時(TimedOutAt)時点でゴール条件を判定する
                if (isTimedOut)
                {
                    var timedOutAt = item.TimedOutAt;

                    // ゴール条件を満たしている場合は期限切れとしない
                    if (isOnGoalScene && IsMissionClear(item, timedOutAt))
                    {
                        achievedMissions.Add(item);
                    }
                    else
                    {
                        timeoutMissions.Add(item);
                    }
                    continue;
                }

                if (IsMissionClear(item))
                {
                    if (isRegular)
                    {
                        continue;
                    }

                    // ゴール条件を満たしている場合
                    if (isOnGoalScene)
                    {
                        // 達成したミッションをリストに追加して、後で達成待ちリストに加える
                        achievedMissions.Add(item);
                    }
                    else
                    {
                        // 別シーンならゴール条件を満たしたことを示す矢印を表示する
                        leftIconManager.ShowCompleteArrow(item);
                    }
                }
            }

            // Results are applied only after the scan is done, because
            // OnMissionGoalConditionSatisfied and MissionTimeout change the waiting set and the
            // record states.
            for (int i = 0; i < achievedMissions.Count; i++)
            {
                OnMissionGoalConditionSatisfied(achievedMissions[i]);
            }

            for (int i = 0; i < timeoutMissions.Count; i++)
            {
                MissionTimeout(timeoutMissions[i]);
            }

            // The check-point flag is cleared inside try, not in finally, so a check that throws
            // leaves it set and LateUpdate tries again.
            isMissionCheckPoint = false;
        }
        finally
        {
            achievedMissions.Clear();
            _CheckMissionCondition_achievedMissions = achievedMissions;
            timeoutMissions.Clear();
            _CheckMissionCondition_timeoutMissions = timeoutMissions;
        }
    }

    /// <summary>
    /// 終了条件を満たしているミッションがあるか判定して、無い場合は何もしない
    /// </summary>
    private void CheckMissionsWaitingGoal()
    {
        // Waits until no stacked window is open, no sweets game is running and no scene switch is
        // in progress. Only one record per tick is shown, taken from HashSet order, so which
        // record comes first is not defined.
        var gameManager = LSGameManager.Instance;
        if (0 < SE9UIManager.StackWindowSCount ||
            SweetsCatchGameController.InSession ||
            gameManager.IsSwitchingScene)
        {
            return;
        }

        if (0 < playerMissionsWaitingGoal.Count)
        {
            this.ShowDialogMissionGoal(playerMissionsWaitingGoal.First());
        }
    }

    /// <summary>
    /// Under the same guards, shows the goal dialog for the first record waiting on the closing
    /// stage. Because that record is no longer Active, the dialog leads to the congratulation
    /// conversation without processing the goal again.
    /// </summary>
    private void CheckMissionsWaitingClosingStage()
    {
        LSGameManager gameManager = LSGameManager.Instance;
        if (0 < SE9UIManager.StackWindowSCount ||
            SweetsCatchGameController.InSession ||
            gameManager.IsSwitchingScene)
        {
            return;
        }

        var playerMissions = context.Street.PlayerMissions;
        var playerMissionStagedForClosuing = playerMissions.GetWaitingClosingStageMissionList().FirstOrDefault();
        if (playerMissionStagedForClosuing != null)
        {
            this.ShowDialogMissionGoal(playerMissionStagedForClosuing);
            return;
        }
    }

    /// <summary>
    /// 指定のミッションがクリア条件を満たしているか返す
    /// </summary>
    public bool IsMissionClear(PlayerMission item)
    {
        // Judges the record at the present moment by passing no time.
        return IsMissionClear(item, null);
    }

    /// <summary>
    /// 指定のミッションがクリア条件を満たしているか返す
    /// </summary>
    public bool IsMissionClear(PlayerMission item, DateTime? checkAsAt)
    {
        // Every goal must be satisfied, and the loop stops at the first one that is not. A mission
        // with an empty goal list counts as clear. checkAsAt goes unchanged to each goal.
        var goals = item.Mission.MissionGoals;
        for (int i = 0; i < goals.Count; i++)
        {
            var goal = goals[i];
            if (!goal.IsSatisfied(context.Street, item, checkAsAt))
            {
                return false;
            }
        }
        return true;
    }

    #region atode
    /// <summary>
    /// ゴールシーンかどうか
    /// </summary>
    private bool IsGoalScene(scenes_id? goal_scene_id)
    {
        // Returns true for a null id, and otherwise whether the id equals
        // LSGameManager.CurrentScene.
        if (goal_scene_id != null)
        {
            return goal_scene_id == LSGameManager.CurrentScene && goal_scene_id != null;
        }
        return true;
    }

    bool IsMissionCompleted(int mission_id, bool treatWaitingClosingAsCompled = true)
    {
        return this.context.Street.PlayerMissions.IsPlayerMissionsCompleteByMissionId(mission_id, treatWaitingClosingAsCompled);
    }

    bool IsMissionAborted(int mission_id)
    {
        return this.context.Street.PlayerMissions.IsPlayerMissionsAbortedByMissionId(mission_id);
    }

    #endregion

    /// <summary>
    /// ローカルプッシュ通知を予約を更新する
    /// </summary>
    private void UpdateLocalNotifications()
    {
        // Reschedules every record, whatever its status. An exception is logged and the remaining
        // records are skipped.
        try
        {
            var allMissionsOfAllStatus = context.Street.PlayerMissions.GetAll();
            foreach (var record in allMissionsOfAllStatus)
            {
                this.UpdateLocalNotification(record);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            Debug.LogError("update local notifications failed.");
        }
    }

    /// <summary>ローカルプッシュ通知を予約を更新する</summary>
    private void UpdateLocalNotification(PlayerMission playerMission)
    {
        // The old timeout reminder is always removed first. A new one is registered only for a
        // record that is active in the player's language, has Active status and has a time limit.
        if (playerMission == null)
        {
            return;
        }

        var lsLocalNotificationManager = SE9Singleton<LSLocalNotificationManager>.Instance;
        lsLocalNotificationManager.RemoveNotification(NotifyType.MissionTimeOut, playerMission.Id);

        var player = context.Player;
        if (playerMission.IsActiveWithLanguage(player.Language) && playerMission.Status == player_missions_status.Active)
        {
            if (playerMission.HasTimeLimit)
            {
                var deadline = playerMission.TimedOutAt.AddSeconds(-NOTIFY_BEFORE_DEADLINE_SECONDS);
                // For example, with TimedOutAt at 18:00:00 and JapanNow at 15:00:00, the reminder
                // time is 16:30:00 and secondsToNotify is 5400. If less than 90 minutes remain,
                // the value is negative and is passed on as it is.
                var secondsToNotify = (int)(deadline - LSDateTime.JapanNow).TotalSeconds;
                lsLocalNotificationManager.RegisterNotificationAndUpdateNotificationOnPlaying(
                    NotifyType.MissionTimeOut, playerMission.Id, playerMission.Mission.Title,
                    secondsToNotify);
            }
        }

        // Any change to a record of mission 108 also refreshes that mission's separate
        // notification.
        if (playerMission.MissionId == 108)
        {
            this.UpdateMission108LocalNotification();
        }
    }

    /// <summary>ミッション108のローカル通知を更新する</summary>
    private void UpdateMission108LocalNotification()
    {
        // Uses the first record found for mission 108. The notification is removed when there is
        // no record or the record is Cancel or Waiting. A missing MissionStartDateTime throws at
        // .Value.
        var playerMission = context.Street.PlayerMissions.GetPlayerMissionsByMissionId(108).FirstOrDefault();

        if (playerMission == null || playerMission.Status == player_missions_status.Cancel || playerMission.Status == player_missions_status.Waiting)
        {
            SE9Singleton<LSLocalNotificationManager>.Instance.RemoveNotification(NotifyType.Mission108);
            return;
        }

        var missionStartDateTime = LSDateTime.ConvertFromJapanToLocal(playerMission.MissionStartDateTime.Value);

        if ((LSDateTime.JapanNow - missionStartDateTime) <= TimeSpan.FromDays(1))
        {
            var timeOfStart = missionStartDateTime.TimeOfDay;
            DateTime nextNotify;
            // A start between 10:00 and 19:54 local time schedules the reminder for 19:55, and any
            // other start time schedules it for 12:54. For example, a start at 11:30 gives 19:55
            // today, and if it is already 20:10 the reminder moves to 19:55 tomorrow.
            if (new TimeSpan(10, 0, 0) <= timeOfStart && timeOfStart <= new TimeSpan(19, 54, 0))
            {
                nextNotify = DateTime.Today + new TimeSpan(19, 55, 0);
            }
            else
            {
                nextNotify = DateTime.Today + new TimeSpan(12, 54, 0);
            }

            if (nextNotify <= LSDateTime.LocalNow)
            {
                nextNotify += TimeSpan.FromDays(1);
            }

            SE9Singleton<LSLocalNotificationManager>.Instance.RegisterNotification(NotifyType.Mission108, nextNotify);
        }
        else
        {
            SE9Singleton<LSLocalNotificationManager>.Instance.RemoveNotification(NotifyType.Mission108);
        }
    }
    #region --IsWaitingGoal--
    /// <summary>
    /// Lets other components ask whether a record is in the waiting-goal set, using the same
    /// comparer as the set.
    /// </summary>
    public bool IsWaitingGoal(PlayerMission playerMission)
    {
        return playerMissionsWaitingGoal.Contains(playerMission);
    }
    #endregion
}
