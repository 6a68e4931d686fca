/*
 * Builds a mission-details dialog from a player mission and its master Mission record. It shows
 * one pooled condition row per goal, each with a progress label, an icon and an optional
 * marble-purchase button. Around the rows it sets the hint or goal message, countdown timer,
 * rewards, navigator sprite and either the OK or the complete buttons. The PlayerMission setter
 * must run before ConstructDialog, which reads the cached master record and first returns earlier
 * rows to the pool, so it can be called again to refresh. The marble button starts a consumption
 * wizard whose success callback rebuilds the dialog.
 */
using System;
using System.Collections.Generic;
using TallaZa.Data;
using UnityEngine;

public class LSDialogMissionInfo : SE9UIDialog
{
  //--------------------------
  // Constants
  //--------------------------
  private const float BASE_POS_Y = 85.0f;
  /// <summary>
  /// Vertical step between condition rows: the row for goal index n sits at y = BASE_POS_Y - 70·n,
  /// so three goals land at 85, 15 and -55.
  /// </summary>
  private const float CONDITION_INTERVAL_Y = 70.0f;

  //--------------------------
  // Publics
  //--------------------------
  public SE9UIGrid rewardGrid;

  //--------------------------
  // Inspectors
  //--------------------------
  [SerializeField] private GameObject okButtons;
  /// <summary>
  /// Shown instead of okButtons only for a regular mission that MissionManager reports as clear;
  /// Initialize hides both before each build.
  /// </summary>
  [SerializeField] private GameObject completeButtons;
  /// <summary>
  /// Template row cloned by the pool's CreateLogic; ConstructDialog looks up its children by the
  /// names MarbleButton (holding MarbleNum), Text, Status and Icon, so a clone needs all of them.
  /// </summary>
  [SerializeField] private GameObject condition;
  [SerializeField] private GameObject goalMessage;
  [SerializeField] private LSUILabel goalMessageLabel;
  [SerializeField] private GameObject hint;
  [SerializeField] private LSUILabel missionTitle;
  [SerializeField] private GameObject reward;
  [SerializeField] private GameObject rewardCoin;
  [SerializeField] private LSUILabel rewardCoinNum;
  [SerializeField] private GameObject rewardMarble;
  [SerializeField] private LSUILabel rewardMarbleNum;
  [SerializeField] private GameObject rewardHeart;
  [SerializeField] private LSUILabel rewardHeartNum;
  [SerializeField] private GameObject timer;
  [SerializeField] private LSUILabel timerCount;
  [SerializeField] private GameObject main;

  //--------------------------
  // Privates
  //--------------------------
  [SerializeField] private NpcSprite navigatorSprite;

  /// <summary>
  /// Set through PlayerMission; ConstructDialog, Close and the marble flow all read it, so it must
  /// be assigned before the dialog is built.
  /// </summary>
  private PlayerMission playerMission;
  public PlayerMission PlayerMission
  {
    get { return playerMission; }
    // Caches the master Mission and its navigator id from the game context on every assignment;
    // value is dereferenced, so a null mission can't be assigned.
    set
    {
      playerMission = value;
      this.navigator_character_id = LSGameManager.GameContext.Missions.Get(value.MissionId).NavigatorCharacterId;
      this.masterMissionsData = LSGameManager.GameContext.Missions.Get(value.MissionId);
    }
  }

  private Mission masterMissionsData;
  /// <summary>
  /// Null or 0 hides the navigator sprite; otherwise it is cast to characters_id for the sprite and
  /// to LeftIconType when Close adds a left icon.
  /// </summary>
  private int? navigator_character_id;
  private SE9GenericObjectPool<GameObject> conditionObjectPool;
  /// <summary>
  /// Rows taken from the pool during the last ConstructDialog; null before the first build, and
  /// handed back to the pool by Initialize.
  /// </summary>
  private List<GameObject> conditionObjectList;
  private string timerCountLessThanTwoDays;
  private string timerCountMoreThanTwoDays;
  /// <summary>
  /// Maps each visible marble button to its goal; rebuilt on every ConstructDialog and read by
  /// BuyItemToMissionClearWithMarble to find which goal was clicked.
  /// </summary>
  private Dictionary<GameObject, MissionGoal> marbleButtonToMissionGoal;
  /// <summary>
  /// Deadline for the countdown and for the marble wizard; null when the mission has no active time
  /// limit, which makes ShowTimer return at once.
  /// </summary>
  private DateTime? endTime;
  private LeftIconManager leftIconManager;

  //------------------------
  // Unity Callbacks
  //------------------------

  protected override void Awake()
  {
    base.Awake();

    var localize = Localization.instance;
    // The two localized format strings are cached once here because ShowTimer uses them on every
    // half-second tick.
    this.timerCountLessThanTwoDays = localize.Get("DialogMissionInfo_TimerCount_LessThanTwoDays");
    this.timerCountMoreThanTwoDays = localize.Get("DialogMissionInfo_TimerCount_MoreThanTwoDays");

    // Found by object name, so a LeftIconPanel carrying a LeftIconManager must exist in the scene
    // when the dialog awakes; Close depends on it.
    leftIconManager = GameObject.Find("LeftIconPanel").GetComponent<LeftIconManager>();

    conditionObjectPool = new SE9GenericObjectPool<GameObject>();

    conditionObjectPool.CreateLogic =
        () =>
        {
          GameObject conditionObject = Instantiate(condition) as GameObject;
          // Assigning transform.parent keeps the world transform, so localScale is reset to one
          // afterwards to give the row its normal size under main.
          conditionObject.transform.parent = main.transform;
          conditionObject.transform.localScale = Vector3.one;
          conditionObject.SetActive(true);
          return conditionObject;
        };

    // Reused rows are reactivated on Get and deactivated on Save, so returned rows stay hidden
    // until a later build takes them again.
    conditionObjectPool.GetLogic =
        (GameObject conditionObject) =>
        {
          conditionObject.SetActive(true);
          return conditionObject;
        };

    conditionObjectPool.SaveLogic =
        (GameObject conditionObject) =>
        {
          conditionObject.SetActive(false);
          return conditionObject;
        };
  }

  //------------------------
  // Dialog
  //------------------------
  public void ConstructDialog()
  {
    // Hides both button sets and returns the previous build's rows to the pool, so repeated calls
    // reuse rows instead of stacking new ones.
    Initialize();

    this.missionTitle.text = masterMissionsData.Title;
    char[] separators = {'\r', '\n'};
    // Each explanation line labels the goal at the same index; with RemoveEmptyEntries, A followed
    // by CR LF and B yields just the two entries A and B, with no empty entry between them.
    string[] lines = this.masterMissionsData.Explanation.Split(separators, StringSplitOptions.RemoveEmptyEntries);

    var frameIndex = 0;
    this.conditionObjectList = new List<GameObject>();
    this.marbleButtonToMissionGoal = new Dictionary<GameObject, MissionGoal>();

    foreach (var missionGoal in masterMissionsData.MissionGoals)
    {
      // One pooled row per goal, in the order the master record lists them.
      GameObject conditionObject = this.conditionObjectPool.Get();
      this.conditionObjectList.Add(conditionObject);
      conditionObject.transform.localPosition = new Vector3 (0, BASE_POS_Y - (CONDITION_INTERVAL_Y * frameIndex), 0);
      GameObject marbleButton = conditionObject.transform.Find("MarbleButton").gameObject;
      LSUILabel marbleNum = marbleButton.transform.Find("MarbleNum").GetComponent<LSUILabel>();
      LSUILabel text = conditionObject.transform.FindChild("Text").GetComponent<LSUILabel>();
      GameObject status = conditionObject.transform.FindChild("Status").gameObject;
      GameObject statusIcon = conditionObject.transform.FindChild("Icon").gameObject;
      string textContent = string.Empty;
      // Takes the first non-empty line from this goal's index onward; when there are fewer lines
      // than goals, the row text stays empty.
      for (var i = frameIndex; i < lines.Length; i++)
      {
        if (lines[i] != string.Empty)
        {
          textContent = lines[i];
          break;
        }
      }

      text.text = textContent;
      // Status label and icon start hidden; SetStatus turns them on only when it finds a countable
      // goal type.
      status.SetActive(false);
      statusIcon.SetActive(false);
      this.SetStatus(status, statusIcon, missionGoal);

      marbleButton.SetActive(false);
      // The purchase button is allowed for goals with no ObjectType or for ObjectExistance goals
      // on an Item, and never for History goals with activity 23.
      bool calcMarbleFlag = true;
      if (missionGoal.ObjectType != null)
      {
        if (missionGoal.GoalType != mission_goals_goal_type.ObjectExistance || missionGoal.ObjectType != mission_object_type.Item )
          calcMarbleFlag = false;
      }
      if (missionGoal.GoalType == mission_goals_goal_type.History)
      {
        if (missionGoal.ActivityId == 23)
          calcMarbleFlag = false;
      }
      int marbleShortCount;
      // Only the marble price decides the button here; the shortfall out value is recomputed when
      // the button is clicked.
      int marbleCount = this.RequiredMarble(missionGoal, out marbleShortCount);
      // A price of 0 (goal already met, or no purchase route) hides the button, and only shown
      // buttons are registered in marbleButtonToMissionGoal.
      if (0 < marbleCount && calcMarbleFlag)
      {
        marbleNum.text = marbleCount.ToString();
        this.marbleButtonToMissionGoal.Add(marbleButton, missionGoal);
        marbleButton.SetActive(true);
      }
      else
      {
        marbleButton.SetActive(false);
      }
      frameIndex++;
    }

    // frameIndex now equals the number of goals, which SetHintOrGoalMessage uses to decide whether
    // a hint fits.
    this.SetHintOrGoalMessage(frameIndex);

    // Only an active mission with a time limit gets a countdown; ShowTimer runs at once and then
    // every 0.5 seconds until CancelInvoke in Close or a click handler.
    if (playerMission.HasTimeLimit && playerMission.Status == player_missions_status.Active)
    {
      timer.SetActive(true);
      this.endTime = this.playerMission.TimedOutAt;
      InvokeRepeating("ShowTimer", 0f, 0.5f);
    }
    else
    {
      this.endTime = null;
      timer.SetActive(false);
    }

    // Each reward kind is shown only if its amount is set; when none is set, the whole reward
    // panel is hidden.
    if (masterMissionsData.Reward.Coin != null || masterMissionsData.Reward.Marble != null || masterMissionsData.Reward.Heart != null)
    {
      if (masterMissionsData.Reward.Coin != null)
      {
        this.rewardCoinNum.text = string.Format(Localization.instance.Get("Mission_Mai"), this.masterMissionsData.Reward.Coin);
        this.rewardCoin.SetActive(true);
      }
      else
      {
        this.rewardCoin.SetActive(false);
      }
      if (masterMissionsData.Reward.Marble != null)
      {
        this.rewardMarbleNum.text = string.Format(Localization.instance.Get("Mission_Ko"), this.masterMissionsData.Reward.Marble);
        this.rewardMarble.SetActive(true);
      }
      else
      {
        this.rewardMarble.SetActive(false);
      }
      if (masterMissionsData.Reward.Heart != null)
      {
        this.rewardHeartNum.text = string.Format(Localization.instance.Get("Mission_Ko"), this.masterMissionsData.Reward.Heart);
        this.rewardHeart.SetActive(true);
      }
      else
      {
        this.rewardHeart.SetActive(false);
      }
      frameIndex++;
      reward.SetActive(true);
    }
    else
    {
      reward.SetActive(false);
    }
    // Set on every build because the set of active reward entries can change from one mission to
    // the next.
    rewardGrid.repositionNow = true;

    // Complete buttons need both a regular mission type and a cleared mission; every other case
    // falls to the OK buttons.
    if (this.masterMissionsData.MissionType == missions_mission_type.Regular && MissionManager.Instance.IsMissionClear(this.playerMission))
    {
      completeButtons.SetActive(true);
    }
    else
    {
      okButtons.SetActive(true);
    }

    // Zero is treated the same as null, meaning no navigator.
    if (navigator_character_id != null && navigator_character_id != 0)
    {
      navigatorSprite.CharacterId = (characters_id)this.navigator_character_id;
      navigatorSprite.ShowDefaultQuestAnimation();
      navigatorSprite.SetVisibility(true);
    }
    else
    {
      navigatorSprite.SetVisibility(false);
    }

    MissionManager.Instance.isMissionCheckPoint = true;

  }

  /// <summary>
  /// The hint is shown only when the mission has hint text, has at most three goal rows and isn't
  /// clear; with four goals, for example, the hint never shows. A cleared mission shows its goal
  /// message only when GoalSceneId is set; otherwise both panels are hidden.
  /// </summary>
  private void SetHintOrGoalMessage(int frameIndex)
  {
    if (!string.IsNullOrEmpty(masterMissionsData.Hint) && frameIndex <= 3 && !MissionManager.Instance.IsMissionClear(playerMission))
    {
      hint.transform.FindChild("Text").GetComponent<LSUILabel>().text = masterMissionsData.Hint;
      hint.SetActive(true);
      goalMessage.SetActive(false);
    }
    else
    {
      if (MissionManager.Instance.IsMissionClear(playerMission))
      {
        if (this.masterMissionsData.GoalSceneId.HasValue)
        {
          hint.SetActive(false);
          this.goalMessageLabel.text = masterMissionsData.GoalMessage;
          goalMessage.SetActive(true);
          return;
        }
      }
      hint.SetActive(false);
      goalMessage.SetActive(false);
    }
  }
  //------------------------
  //PrivateMethods
  //------------------------
  private void Initialize()
  {
    okButtons.SetActive(false);
    completeButtons.SetActive(false);
    // Null only before the first ConstructDialog, when there are no rows to return.
    if (GameObject.ReferenceEquals(this.conditionObjectList, null) == false)
    {
      foreach (var condition in this.conditionObjectList)
      {
        this.conditionObjectPool.Save(condition);
      }
    }
  }

  /// <summary>
  /// Formats the remaining time by size. Under one day it uses HH:MM:SS, so 5 h 3 min 9 s gives
  /// 05:03:09. One day uses the cached less-than-two-days format with days, hours, minutes and
  /// seconds, and two or more days uses the other cached format with days only.
  /// </summary>
  private void ShowTimer()
  {
    if (this.endTime == null) return;
    var timeSpan = endTime.Value - LSDateTime.JapanNow;
    // At or past the deadline the dialog closes, and that close also cancels the repeating call.
    if (timeSpan.Ticks <= 0)
    {
      Close();
    }
    if (timeSpan.Days < 1)
    {
      timerCount.text = String.Format("{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
    }
    else if (timeSpan.Days < 2)
    {
      timerCount.text = String.Format(this.timerCountLessThanTwoDays, timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
    }
    else
    {
      timerCount.text = String.Format(this.timerCountMoreThanTwoDays, timeSpan.Days);
    }
  }

  /// <summary>
  /// Works out the current progress for one goal and writes it as progress / Count beside an icon;
  /// 3 items toward a Count of 5 gives "3 / 5". Goals without a positive Count do nothing, leaving
  /// the status hidden as ConstructDialog set it.
  /// </summary>
  private void SetStatus(GameObject status, GameObject statusIcon, MissionGoal goal)
  {
    int thisCount = 0;
    int count = goal.Count ?? 0;
    // Default icon; only building existence goals switch to icon_shop.
    string iconsprite = "icon_special";
    string thisCountForm = "{0} / {1}";
    StreetContext street = LSGameManager.GameContext.Street;
    if (0 < count)
    {
      // Branches are tested in order and the first match wins, keyed on ConditionType and, for
      // existence goals, on which id or ObjectType is present.
      if (goal.ConditionType == MissionConditionType.ObjectExistance && goal.BuildingId != null)
      {
        thisCount = LSGameManager.GameContext.Street.PlayerBuildings.CountByBuildingId(goal.BuildingId.Value);
        iconsprite = "icon_shop";
      }
      else if (goal.ConditionType == MissionConditionType.ObjectExistance && goal.ItemId != null)
      {
        thisCount = LSGameManager.GameContext.Street.PlayerItems.GetQuantityOfPlayerItems(goal.ItemId.Value);
        // ここでは iconsprite の値はもともとの指定から動かさない。
      }
      else if (goal.ConditionType == MissionConditionType.ObjectExistance && goal.ObjectType != null && goal.ObjectType.Value == mission_object_type.Combo)
      {
        if (goal.ComboId != null)
        {
          thisCount = ComboManager.Instance.GetComboNum(goal.ComboId.Value);
        }
        else
        {
          thisCount = ComboManager.Instance.GetAllComboCount();
        }
      }
      else if (goal.ConditionType == MissionConditionType.ObjectExistance && goal.ObjectType != null && goal.ObjectType.Value == mission_object_type.Scene)
      {
        if (goal.SceneId != null)
        {
          thisCount = LSGameManager.GameContext.Street.PlayerScenes.GetSceneSections((scenes_id)goal.SceneId);
        }
      }
      else if (goal.ConditionType == MissionConditionType.ObjectExistance && goal.ObjectType != null && goal.ObjectType == mission_object_type.TakarakujiTicket)
      {
        if (goal.TakarakujiEventId != null)
        {
          thisCount = street.PlayerTakarakujiTickets.CountOfEvent(goal.TakarakujiEventId.Value);
        }
        else
        {
          thisCount = street.PlayerTakarakujiTickets.Entities.Count;
        }
      }
      else if (goal.ConditionType == MissionConditionType.ObjectExistance && goal.ObjectType != null && goal.ObjectType == mission_object_type.PurchasedTakarakujiTicket)
      {
        if (goal.TakarakujiEventId != null)
        {
          thisCount = street.PlayerTakarakujiTickets.CountPurchasedOfEvent(goal.TakarakujiEventId.Value);
        }
        else
        {
          thisCount = street.PlayerTakarakujiTickets.CountPurchased();
        }
      }
      else if (goal.ConditionType == MissionConditionType.ObjectExistance && goal.ObjectType != null && goal.ObjectType == mission_object_type.TakarakujiWinningCheck)
      {
        // Clearing both the format and the icon makes the final check hide the status for this
        // goal type.
        iconsprite = string.Empty;
        thisCountForm = string.Empty;
        thisCount = 0;
      }
      else if (goal.ConditionType == MissionConditionType.ObjectState &&
               goal.ObjectType != null &&
               goal.ObjectType.Value == mission_object_type.Building)
      {
        // Only a building state goal that has a BuildingId hides its status; without one the
        // defaults remain, and the row shows 0 / Count with the default icon.
        if (goal.BuildingId != null)
        {
          iconsprite = string.Empty;
          thisCountForm = string.Empty;
          thisCount = 0;
        }
      }
      else if (goal.ConditionType == MissionConditionType.Activity)
      {
        StreetContext streetContext = LSGameManager.GameContext.Street;
        // Counts matching activity history using every id the goal carries, plus this player
        // mission.
        var activityNum = streetContext.PlayerActivities.CountHistoryOfActivityNum(
                                                            activity_id: goal.ActivityId,
                                                            building_id: goal.BuildingId,
                                                            character_id: goal.CharacterId,
                                                            scene_id: goal.SceneId,
                                                            item_id: goal.ItemId,
                                                            combo_id: goal.ComboId,
                                                            playerMissionItem: this.PlayerMission);
        //スタンプ  ピン
        if ((goal.ActivityId == 33 || goal.ActivityId == 32) && goal.ItemId != null)
        {
          thisCount = Mission.GetAchievementItemCount(streetContext, activityNum, goal.ItemId.Value);
        }
        //テーブルオーダー
        else if (goal.ActivityId == 18 && goal.BuildingId != null)
        {
          thisCount = Mission.GetAchievementBuildingCount(streetContext, activityNum, goal.BuildingId.Value);
        }
        else
        {
          thisCount = activityNum;
        }
      }
      else if (goal.ConditionType == MissionConditionType.HistoryOfActivity && goal.ActivityId != 23) // Object-741
      {
        // Reads the per-activity history count directly; a HistoryOfActivity goal with activity 23
        // skips this branch and reaches the final return.
        thisCount = street.PlayerActivityHistories.GetCount(goal.ActivityId.Value);
      }
      else
      {
        // Any other goal type leaves here with its status still hidden.
        return;
      }
      // The status is shown while either the format or the icon name is non-empty; both empty
      // means the goal has no count to display.
      if (string.IsNullOrEmpty(thisCountForm) == false || string.IsNullOrEmpty(iconsprite) == false)
      {
        status.SetActive(true);
        statusIcon.SetActive(true);
        status.transform.GetComponent<LSUILabel>().text = String.Format(thisCountForm, thisCount, count);
        statusIcon.transform.GetComponent<UISprite>().spriteName = iconsprite;
      }
      else
      {
        status.SetActive(false);
        statusIcon.SetActive(false);
      }
    }
  }

  private void OnOKButtonClick()
  {
    Close();
  }

  private void OnCompleteButtonClick()
  {
    // Reports the goal as satisfied to MissionManager, then calls base.Close directly, which skips
    // the left-icon step in this class's Close.
    MissionManager.Instance.OnMissionGoalConditionSatisfied(this.PlayerMission);
    CancelInvoke("ShowTimer");
    base.Close();
  }

  private void OnStayButtonClick()
  {
    CancelInvoke("ShowTimer");
    Close();
  }

  public override void Close()
  {
    CancelInvoke("ShowTimer");
    // A left icon is added only when the mission isn't completed, has no icon yet, is within its
    // activable period and isn't waiting on its goal; the navigator id is cast to LeftIconType for
    // it.
    if (playerMission.IsCompleted(true) == false && leftIconManager.IsExist(this.PlayerMission) == false &&
        playerMission.WithinActivablePeriod && MissionManager.Instance.IsWaitingGoal(this.PlayerMission) == false)
    {
      leftIconManager.SetIcon((LeftIconType)this.navigator_character_id.Value, this.PlayerMission);
    }
    base.Close();
  }

  /// <summary>
  /// Returns the marble price for covering a goal's shortfall and outputs that shortfall. Progress
  /// comes from the first matching branch: item quantity for item existence goals, and achievement
  /// counts for activity 32 or 33 with an item or 18 with a building. HistoryOfActivity goals other
  /// than activity 23 use the history count, and every other goal uses the raw activity match
  /// count.
  /// </summary>
  private int RequiredMarble(MissionGoal goal, out int shortItemCount)
  {
    TallaZa.Data.StreetContext street = LSGameManager.GameContext.Street;
    var retValue = 0;
    int count = goal.Count ?? 0;
    int thisCount = 0;
    PlayerActivityMatchCondition playerActivityMatchCondition = goal.GetMatchConditionFor(this.PlayerMission);
    int activityNum = street.PlayerActivities.CountHistoryOfActivityNum(playerActivityMatchCondition, playerMission);
    if (goal.ObjectType != null && goal.ObjectType.Value == mission_object_type.Item && goal.GoalType == mission_goals_goal_type.ObjectExistance)
    {
      thisCount = street.PlayerItems.GetQuantityOfPlayerItems(goal.ItemId.Value);
      Debug.Log(thisCount);
    }
    else if ((goal.ActivityId == 32 || goal.ActivityId == 33) && goal.ItemId != null)
    {
      thisCount = Mission.GetAchievementItemCount(street, activityNum, goal.ItemId.Value);
    }
    else if (goal.ActivityId == 18 && goal.BuildingId != null)
    {
      thisCount = Mission.GetAchievementBuildingCount(street, activityNum, goal.BuildingId.Value);
    }
    else if (goal.ConditionType == MissionConditionType.HistoryOfActivity && goal.ActivityId != 23) // Object-741
    {
      thisCount = street.PlayerActivityHistories.GetCount(goal.ActivityId.Value);
    }
    else
    {
      thisCount = activityNum;
    }

    // The shortfall never goes negative: a Count of 5 with progress 2 gives 3, and with progress 7
    // gives 0 and a price of 0.
    shortItemCount = Mathf.Clamp(count - thisCount, 0, int.MaxValue);

    if (0 < shortItemCount)
    {
      // Goals not open to direct marble completion are priced as buying the missing item quantity,
      // except for activity 57; marble-eligible goals use the goal's own pricing from current
      // progress, and anything else stays 0.
      if (goal.IsMarbleGoalPossible == false && goal.ItemId != null && goal.ActivityId != 57)
      {
        Item item = LSGameManager.GameContext.Items.Get(goal.ItemId.Value);
        // If the item isn't found, the price stays 0.
        if (GameObject.ReferenceEquals(item, null) == false )
        {
          retValue = item.GetNumMarblesToPurchase(shortItemCount);
        }
      }
      else if (goal.IsMarbleGoalPossible)
      {
        retValue = goal.GoalMissionMarbleCount(thisCount);
      }
    }

    return retValue;
  }

  /// <summary>
  /// Handles a marble button click. The price and shortfall are recomputed at click time, so they
  /// reflect current progress, and then a consumption wizard is started with the mission deadline.
  /// Item-based goals (item existence, or activity 32 or 33) trade marbles for the missing item
  /// quantity; all other goals trade them for the missing activity count.
  /// </summary>
  public void BuyItemToMissionClearWithMarble(GameObject sender)
  {
    // Only buttons shown during the last build are in the map; any other sender is rejected.
    if (marbleButtonToMissionGoal.ContainsKey(sender) == false)
    {
        Debug.LogError("MarbleButton sender not registered.");
        return;
    }
    MissionGoal goal = marbleButtonToMissionGoal [sender];
    int marbleShortCount;
    int marbleCount = this.RequiredMarble(goal, out marbleShortCount);
    int? itemId = null;
    if (goal.ObjectType != null && goal.ObjectType.Value == mission_object_type.Item && goal.GoalType == mission_goals_goal_type.ObjectExistance ||
        goal.ActivityId == 33 || goal.ActivityId == 32)
    {
      itemId = goal.ItemId;
    }

    if (itemId == null)
    {
      LSMarbleMissionActivityExchangeAction marbleRemoveAction = new LSMarbleMissionActivityExchangeAction(
                                                                           LSGameManager.GameContext,
                                                                           marbleCount,
                                                                           goalItem: goal,
                                                                           activityCount: marbleShortCount,
                                                                           activityId: goal.ActivityId ?? 0,
                                                                           mission: this.masterMissionsData);
      LSMarbleConsumptionWizard wizard = new LSMarbleConsumptionWizard(Localization.instance.Get("Common_Confirmation"),
                                                                       string.Format(Localization.instance.Get("Mission_ItemGetSimasuka"), marbleCount),
                                                                       marbleRemoveAction, true, endTime);
      // After the marbles are spent, the dialog is rebuilt so its rows and prices reflect the new
      // state.
      wizard.OnMarbleConsumed += (_) => this.AfterBuyItemToMissionClearWithMarble(marbleCount);
      wizard.Start();
      
    }
    else
    {
      Item item = LSGameManager.GameContext.Items.Get(itemId.Value);
      LSMarbleMissionItemExchangeAction marbleRemoveAction = new LSMarbleMissionItemExchangeAction(
                                                                           LSGameManager.GameContext,
                                                                           marbleCount,
                                                                           item: item,
                                                                           quantity: marbleShortCount,
                                                                           activityId: goal.ActivityId ?? 0,
                                                                           mission: this.masterMissionsData);
      LSMarbleConsumptionWizard wizard = new LSMarbleConsumptionWizard(Localization.instance.Get("Common_Confirmation"),
                                                                       string.Format(Localization.instance.Get("Mission_ItemGetSimasuka"), marbleCount),
                                                                       marbleRemoveAction, true, endTime);
      wizard.OnMarbleConsumed += (_) => this.AfterBuyItemToMissionClearWithMarble(marbleCount);
      wizard.Start();
    }
  }
  
  /// <summary>
  /// Rebuilds the dialog, then shows it again; Unity's overloaded == treats a destroyed component
  /// as null, so the window reappears only while this dialog still exists. Neither parameter is
  /// used.
  /// </summary>
  public void AfterBuyItemToMissionClearWithMarble(int marble, GameObject sender = null)
  {
    this.ConstructDialog();
    if (this != null)
    {
      SE9UIManager.ShowWindow(this);
    }
  }

  // Platform-Dependent
  private void OnShowOpningButtonClick()
  {
    // Closes first, so the left-icon step runs, then hands the mission to the opening
    // conversation.
    Close();
    LSGameManager.Instance.missionManager.ShowMissionOpeningConversation(this.PlayerMission);
  }
}
