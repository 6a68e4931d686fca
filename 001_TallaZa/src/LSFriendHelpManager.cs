/*
 * Runs the friend-help feature while visiting another player's street. Init checks whether that
 * street was already helped since the last 05:00 Japan-time reset, marks helpable buildings with
 * icons and sets the help text. Each Help call records one building help in a shared
 * PlayerItemPresent, up to three. On the third help it sends the present, grants hearts, stamps
 * the last-help time, runs the reward flow and closes help for that street. Last-help times
 * combine a session cache with friend-manager data, and the nested comparer uses them to order
 * friend lists.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class LSFriendHelpManager : SE9Singleton<LSFriendHelpManager>
{
    public enum HelpTextType
    {
        CanHelp,
        NoHelpableBuildings,
        RequireWait
    }

    public const int BUILDING_SHORTEN_SECONDS = 1 * 60 * 60; // 工事中・強制撤去・建設完了済の住民を、他のユーザが手助けした時に、指定秒数早く終了させる（単位：秒）
    public const int GENERATE_SHORTEN_SECONDS = 1 * 60 * 60; // 生成設備（お菓子畑・キャンドルスタンド）に建てた住民を、他のユーザが手助けした時に、指定秒数早く終了させる（単位：秒）

    /// <summary>
    /// Number of Help calls since Init. Values 0 to 2 choose which present slot the next help
    /// fills, and reaching MAX_HELP_COUNT triggers the reward.
    /// </summary>
    public int helpCount;

    private const int MAX_HELP_COUNT = 3; // デフォの手助け可能回数
    /// <summary>
    /// Collects the building ids and help types of this visit; Init recreates it so a new street
    /// starts empty.
    /// </summary>
    private PlayerItemPresent presentItemData;

    /// <summary>
    /// Hour of the daily help reset, on the Japan-time clock used by GetLatestResetHelpTime.
    /// </summary>
    private const int HELP_RESET_HOUR = 5;

    /// <summary>
    /// Sum of the three icon counters as last computed by SetHelpIcon; Help lowers those counters
    /// but not this field.
    /// </summary>
    private int numHelpableBuildings = 0;

    public bool CanHelpSameBuildingMultipleTimes
    {
        get
        {
            // With fewer than 3 helpable buildings, icons stay after a help, so the same building
            // can be helped again. With 3 or more, Help hides each icon it uses.
            return numHelpableBuildings < MAX_HELP_COUNT;
        }
    }

    /// <summary>
    /// ゲーム開始時に友達の手助け最終日時が格納されているリスト。
    /// </summary>
    public Dictionary<int, System.DateTime> friendIdsToLastHelpedDateTime
        = new Dictionary<int, System.DateTime>();

    /// <summary>
    /// Counts of buildings showing coin, clock and house help icons, set by SetHelpIcon and lowered
    /// by Help. Their sum decides which help text Help shows.
    /// </summary>
    public int friendHelpCoinIconNum;
    public int friendHelpClockIconNum;
    public int friendHelpHouseIconNum;

    /// <summary>
    /// Read once when the manager object is created, so Localization.instance must exist by then.
    /// It is the sub-message of the LINE help notification.
    /// </summary>
    private string SUB_MESSAGE = Localization.instance.Get("LINE_Title");

    /// <summary>
    /// ゲーム開始時の初期化
    /// </summary>
    public void Init()
    {
        //--- パラメータ初期化
        helpCount = 0;

        presentItemData = new PlayerItemPresent();

        int nowUserid = LSGameManager.Instance.NowUserId();
        
        SE9Singleton<LSGiftBuildingForFriendManager>.Instance.Init();

        // Asks about the id of the street now being viewed. If that street was helped after the
        // latest reset, icons are cleared and the lucky-friend manager is initialised instead.
        if (CanHelpFriend(nowUserid))
        {
            this.SetHelpIcon(true);
            if (this.numHelpableBuildings > 0)
            {
                UpdateHelpText(HelpTextType.CanHelp, MAX_HELP_COUNT);
            }
            else
            {
                UpdateHelpText(HelpTextType.NoHelpableBuildings);
            }
        }
        else
        {
            this.SetHelpIcon(false);
	        UpdateHelpText(HelpTextType.RequireWait);
            SE9Singleton<LSLuckyFriendManager>.Instance.Init();
        }
    }

    /// <summary>
    /// Picks a sound per help type; None and any other value play nothing.
    /// </summary>
    void PlayHelpSe(player_item_presents_help_type helpType)
    {
        switch (helpType)
        {
        case player_item_presents_help_type.Shop:
                SoundManager.Instance.PlaySe(SoundManager.SeType.se13);
                break;
        case player_item_presents_help_type.ShotenTimeUnderconstruct:
        case player_item_presents_help_type.ShortenTimeGenerateItem:
                SoundManager.Instance.PlaySe(SoundManager.SeType.se27);
                break;
        case player_item_presents_help_type.AddResidentExperience:
                SoundManager.Instance.PlaySe(SoundManager.SeType.se39);
                break;
        }
    }

    /// <summary>
    /// 操作した時（タッチした時）。
    /// </summary>
    /// <param name="controller">コントローラ</param>
    public void Help(BuildingController controller)
    {

        // Sleeping buildings are rejected before anything is counted, so they use up no help and
        // do not raise the mission counter.
        if(controller.PlayerBuildingData.IsSleepBuilding)
        {
            Debug.Log("停止中なので手伝えないよ");
            return;
        }
        // 処理前のプレイヤーの住民情報
        PlayerBuilding playerBuilding = controller.PlayerBuildingData;

		player_item_presents_help_type helpType = GetHelpTypeOf (playerBuilding);

        PlayHelpSe (helpType);

        // The same help type chosen for the sound picks the counter to lower, so the counters keep
        // matching the icons still shown.
        if ( !CanHelpSameBuildingMultipleTimes )
        {
            BuildingIconController biconController = controller.GetComponent<BuildingIconController>();
            biconController.VisibleIcon(false);

			switch(helpType)
			{
    			case player_item_presents_help_type.Shop:
                    friendHelpCoinIconNum--;
    				break;
    			case player_item_presents_help_type.ShotenTimeUnderconstruct:
    			case player_item_presents_help_type.ShortenTimeGenerateItem:
                    friendHelpClockIconNum--;
    				break;
    			case player_item_presents_help_type.AddResidentExperience:
                    friendHelpHouseIconNum--;
    				break;
			}

        }

        // 手助け回数に応じて、手助けしたデータを格納する
        switch (helpCount)
        {
            // Present slots 1 to 3 take the first three helps in order; helpCount values above 2
            // match no case, so nothing further is stored.
            case 0:
                {
                    presentItemData.BuildId1 = playerBuilding.Id;
					presentItemData.HelpType1 = (int)helpType;
                }
                break;

            case 1:
                {
                    presentItemData.BuildId2 = playerBuilding.Id;
					presentItemData.HelpType2 = (int)helpType;
                }
                break;

            case 2:
                {
                    presentItemData.BuildId3 = playerBuilding.Id;
					presentItemData.HelpType3 = (int)helpType;
                }
                break;
        }

        helpCount++;

        // The remaining count is MAX_HELP_COUNT minus helps so far, so the first help shows 3 - 1
        // = 2. Once no icons remain, the no-buildings text is shown instead.
        if(friendHelpCoinIconNum + friendHelpClockIconNum + friendHelpHouseIconNum > 0){
            UpdateHelpText(HelpTextType.CanHelp, MAX_HELP_COUNT - helpCount);
        }else{
            UpdateHelpText(HelpTextType.NoHelpableBuildings);
        }

        var gm = LSGameManager.Instance;

        // The third help ends the visit: FriendStreetEnd runs whether or not the reward is sent,
        // and the reward is sent only if the street still passes CanHelpFriend.
        if (MAX_HELP_COUNT <= helpCount)
        {
            int friendPlayerId = gm.NowUserId();

            bool isCanFriendHelp = CanHelpFriend(friendPlayerId);
            if (isCanFriendHelp)
            {
                // Button colliders stay off until the reward callback runs, and are turned back on
                // whether the request succeeded or failed.
                LSHomePanel.Instance.SetActiveButtonBoxColliders(false);

                //--- 報酬付与処理（自分と相手）
                this.HelpRewardToFriend( (bool isSucceeded) => {
                    if (isSucceeded)
                    {
						BalanceSettings bsetting = LSGameManager.GameContext.BalanceSettings;

						// Hearts depend on the data being shown: Main uses the NPC-friend setting,
						// Friend uses the friend setting, and any other value grants 0.
						int heartQuantity = 0;
						if (LSGameManager.CurrentData == DataType.Main) {
							heartQuantity = bsetting.HeartGainedByHelpingNpcFriend;
						} else if (LSGameManager.CurrentData == DataType.Friend) {
							heartQuantity = bsetting.HeartGainedByHelpingFriend;
						}

                        //--- 移動先でアクション通知設定
                        LSGameManager.GameContext.Street.PlayerActivities.HelpFriend(friendPlayerId, 1);
                        //--- 移動元でアクション通知設定
                        SetLastHelpedDateTime(friendPlayerId, LSDateTime.JapanNow);

                        LSGameManager.GameContext.Player.AddHeart(heartQuantity);

                        SE9UnityTools.CallAfterFrames(1, gm.SavePlayerData, this);

                        //--- 報酬ダイアログ／相手返信報酬配布
                        StartCoroutine(HelpRewardToMe(friendPlayerId));
                    }
                    LSHomePanel.Instance.SetActiveButtonBoxColliders(true);
                } );
        	}

            FriendStreetEnd();
        }

        // ミッションのための手助け回数を増やす
        LSGameManager.GameContext.Player.HelpCount += 1;
        
    }

    /// <summary>
    /// For user id 2 no present is sent and the callback is told success at once. Otherwise the
    /// present, holding the ids and types gathered by Help, goes to the current user with the
    /// friend-helped heart quantity, and the callback gets the API result. The help log call is
    /// made in both cases.
    /// </summary>
    void HelpRewardToFriend(Action<bool> callback)
    {
        int nowUserid = LSGameManager.Instance.NowUserId();
        if (nowUserid == 2) {
            callback(true);
        }else{
            presentItemData.TargetPlayerId = nowUserid;
            presentItemData.ActionType = player_item_presents_action_type.FriendHelp;
            
			BalanceSettings bsetting = LSGameManager.GameContext.BalanceSettings;
            presentItemData.Quantity = bsetting.HeartGainedByFriendHelpedMe;

            APISingletonModel<PresentItemAPI>.Instance.PresentItemsToFriends(presentItemData,(response) => {
                callback(response.IsSucceeded);
            });
        }
        APISingletonModel<LogActionAPI>.Instance.LogHelpExecuted(nowUserid);
    }

    /// <summary>
    /// With Main data only the reward dialog is shown. With Friend data the own profile is loaded
    /// first, then a LINE message titled with the own nickname goes to the helped friend, but only
    /// when friend data is cached and the profile is non-null.
    /// </summary>
    System.Collections.IEnumerator HelpRewardToMe(int friendPlayerId)
    {
        int heartRewordQuantity = 0;
		BalanceSettings bsetting = LSGameManager.GameContext.BalanceSettings;
        // ダイアログの作成と表示
        if (LSGameManager.CurrentData == DataType.Main)
        {
            LSDialogHelpFriendReward rewardDialog = SE9UIManager.CreateWindow<LSDialogHelpFriendReward>(string.Empty, true);
            rewardDialog.SetOverOverlapParameter();
            SE9UIManager.ShowWindow(rewardDialog, false, true);
        }
        else if (LSGameManager.CurrentData == DataType.Friend)
        {
            yield return StartCoroutine(SE9Singleton<LSMyProfileController>.Instance.Load(false));
            LSFriendManager friendManager = SE9Singleton<LSFriendManager>.Instance;
            if (friendManager.Cached)
            {
                LSFriend friend = friendManager.FindByPlayerIdFromCache(friendPlayerId);
                HSPProfile myProfile = SE9Singleton<LSMyProfileController>.Instance.MyProfile;
                if (myProfile != null)
                {
                    // HelpMessage is used as a format string with the nickname as its only
                    // argument.
                    string title = string.Format(bsetting.HelpMessage, myProfile.GetNickname());
                    LSHSPUtil.SendAppLinkLineMessage(friend, title, SUB_MESSAGE);
                }
            }
            else
            {
                Debug.LogWarning("Friend data not yet loaded, so cannot send line message.");
            }

            // The id is compared again after the yield, and the dialog is shown only if the
            // current user id still matches. Closing the dialog initialises the lucky-friend
            // manager.
            if (friendPlayerId == LSGameManager.Instance.NowUserId())
            {
                LSDialogHelpFriendReward rewardDialog = SE9UIManager.CreateWindow<LSDialogHelpFriendReward>(string.Empty, true);
                rewardDialog.SetOverOverlapParameter();
                rewardDialog.OnClose += () => {
                    SE9Singleton<LSLuckyFriendManager>.Instance.Init();
                };
                SE9UIManager.ShowWindow(rewardDialog, false, true);
            }
        }
    }

    private void FriendStreetEnd()
    {
        this.SetHelpIcon(false);
        UpdateHelpText(HelpTextType.RequireWait);
    }

    /// <summary>
    /// Only CanHelp shows the sprite and puts numHelpable into the message; the other two types
    /// pass an empty sprite name with visibility off. Any unlisted type falls to CanHelp through
    /// default.
    /// </summary>
    private void UpdateHelpText(HelpTextType type, int numHelpable = 0)
    {
        string targetSpriteName = string.Empty;

        string message = string.Empty;

        bool visible = false;

        switch (type)
        {
            default:
            case HelpTextType.CanHelp:
                targetSpriteName = Localization.instance.Get("FriendNoYaneura_OtetudaiDekiruYo_Pre");
                message = string.Format(Localization.instance.Get("FriendNoYaneura_OtetudaiDekiruYo_Post"), numHelpable);
                visible = true;
                break;

            case HelpTextType.NoHelpableBuildings:
                targetSpriteName = string.Empty;
                message = Localization.instance.Get("FriendNoYaneura_OtetudaiDekinai");
                visible = false;
                break;

           case HelpTextType.RequireWait:
                targetSpriteName = string.Empty;
                message = Localization.instance.Get("FriendNoYaneura_MataAsita");
                visible = false;
                break;
        }
        LSHomePanel.Instance.SetHelpText(targetSpriteName, message, visible);
    }

    /// <summary>
    /// 止まっていない建物に対し、フレンド手伝いアイコンをつける
    /// </summary>
    /// <param name="isCanFriendHelp"></param>
    private void SetHelpIcon(bool isCanFriendHelp)
    {
        // Counters restart at zero on each scan, so each call recounts from the scene rather than
        // adding to earlier totals.
        friendHelpCoinIconNum = 0;
        friendHelpClockIconNum = 0;
        friendHelpHouseIconNum = 0;

        // Scans the scene for BuildingController objects; any without a BuildingIconController are
        // skipped and not counted.
        BuildingController[] controllers = FindObjectsOfType(typeof(BuildingController)) as BuildingController[];
        foreach (BuildingController controller in controllers)
        {
            BuildingIconController biController = controller.gameObject.GetComponent<BuildingIconController>();
            if (biController == null)
            {
                continue;
            }

            if (controller.PlayerBuildingData.IsSleepBuilding)
            {
                biController.VisibleIcon(false);
            }
            else
            {
			    player_item_presents_help_type helpType = player_item_presents_help_type.None;
				// When help is not allowed the type stays None, so every non-sleeping building has
				// its icon hidden.
				if (isCanFriendHelp) {
					helpType = GetHelpTypeOf (controller.PlayerBuildingData);
				}

				if(helpType != player_item_presents_help_type.None)
				{
	                biController.FriendIconAdd();

	    			switch(helpType)
					{
	    					case player_item_presents_help_type.Shop:
	                                friendHelpCoinIconNum++;
	    							break;
	    					case player_item_presents_help_type.ShortenTimeGenerateItem:
                                    // A generating building gets an icon whatever its id, but only
                                    // building ids 53 and 72 add to the clock count.
                                    if(controller.PlayerBuildingData.BuildingId == 53 ||
                                      controller.PlayerBuildingData.BuildingId == 72)
                                    {
                                        friendHelpClockIconNum++;
                                    }
	    							break;
	    					case player_item_presents_help_type.ShotenTimeUnderconstruct:
	                                friendHelpClockIconNum++;
	    							break;
	    					case player_item_presents_help_type.AddResidentExperience:
	                                friendHelpHouseIconNum++;
	    							break;
					}
				}
                else
                {
                    biController.VisibleIcon(false);
                }
            }
        }

        // For example, 2 coin, 1 clock and 1 house icon give 4 helpable buildings, which makes
        // CanHelpSameBuildingMultipleTimes false.
        numHelpableBuildings = friendHelpClockIconNum + friendHelpHouseIconNum + friendHelpCoinIconNum;
    }

    /// <summary>
    /// 手伝い可能かを判定する。
    /// (手伝い可能か。指定時間を超えていたらtrue)
    /// </summary>
    /// <param name="target_player_id">手伝いたい先のプレイヤーID。</param>
    /// <returns>手伝い可能であればtrue</returns>
    public bool CanHelpFriend(int target_player_id)
    {
        // For ids other than 2, when neither source has a time the lookup yields
        // DateTime.MinValue. That is earlier than any reset time, so the result is true.
        System.DateTime lastHelpFriendDateTime = GetLastHelpedDateTime(target_player_id);
        System.DateTime resetTime = GetLatestResetHelpTime();
        return lastHelpFriendDateTime < resetTime;
    }

    /// <summary>
    /// Returns 05:00 today if the Japan hour is 5 or later, otherwise 05:00 on the previous day.
    /// </summary>
    public System.DateTime GetLatestResetHelpTime()
    {
        int hour = 0;
        if (LSDateTime.JapanNow.Hour < HELP_RESET_HOUR)
        {
            // At 03:20 the offset is -(3 + 19) = -22 hours, giving 05:20 the previous day. At
            // 14:40 it is 5 - 14 = -9, giving 05:40 today.
            hour = -(LSDateTime.JapanNow.Hour + (24 - HELP_RESET_HOUR));
        }
        else
        {
            hour = HELP_RESET_HOUR - LSDateTime.JapanNow.Hour;
        }

        System.DateTime resetTime = LSDateTime.JapanNow.AddHours(hour);

        // Minutes and seconds are dropped, so both examples become exactly 05:00.
        return new System.DateTime(resetTime.Year, resetTime.Month, resetTime.Day, resetTime.Hour, 0, 0);
    }

	System.DateTime GetLastHelpedDateTime(LSFriend friend)
	{
        if (friend == null)
        {
            Debug.LogWarning("friend is null");
            return new System.DateTime();
        }
        return GetLastHelpedDateTime(friend.playerId);
	}

    System.DateTime GetLastHelpedDateTime(int friendPlayerId)
    {
        // NPCの場合
        if (friendPlayerId == 2)
        {
            return LSGameManager.GameContext.Street.OtherStatus.LastNpcHelpedDatetime;
        }

        System.DateTime dateTimeInCache;
        // A missing key leaves dateTimeInCache at DateTime.MinValue.
        friendIdsToLastHelpedDateTime.TryGetValue(friendPlayerId, out dateTimeInCache);

        LSFriendManager friendManager = SE9Singleton<LSFriendManager>.Instance;

        System.DateTime dateTime = DateTime.MinValue;
        // Without loaded friend data, or when the friend is not found, the friend-manager side
        // stays DateTime.MinValue and only the session cache can count.
        if (!friendManager.Cached)
        {
            Debug.LogWarning("Cannot get last helped datetime because friend data not yet loaded.");
            dateTime = DateTime.MinValue;
        }
        else
        {
            LSFriend foundFriend = friendManager.FindByPlayerIdFromCache(friendPlayerId);
            if (foundFriend == null)
            {
                Debug.LogWarning("Failed to get friend data.");
            }
            else
            {
                dateTime = foundFriend.lastHelpedDateTime;
            }
        }

        // キャッシュのほうが新しかったらそちらを返却
        if (dateTimeInCache > dateTime)
        {
            return dateTimeInCache;
        }

        // APIの値を留意する。
        return dateTime;
    }

    /// <summary>
    /// Completed houses give resident experience and completed shops give coin help. Completed
    /// buildings of other kinds, and statuses not listed, give None, which SetHelpIcon treats as
    /// not helpable.
    /// </summary>
    private player_item_presents_help_type GetHelpTypeOf(PlayerBuilding playerBuilding)
	{
		player_item_presents_help_type result = player_item_presents_help_type.None;
		switch(playerBuilding.Status)
		{
			case player_buildings_status.ConstructCompleted:
				if(playerBuilding is PlayerHouseBuilding)
				{
                    result = player_item_presents_help_type.AddResidentExperience;
				}
				else if(playerBuilding is PlayerShopBuilding)
				{
                    result = player_item_presents_help_type.Shop;
				}
				break;

			case player_buildings_status.UnderConstructing:
			case player_buildings_status.UnderUpgrading:
			case player_buildings_status.Deploying:
            case player_buildings_status.UnderLevelChanging:
                result = player_item_presents_help_type.ShotenTimeUnderconstruct;
                break;

			case player_buildings_status.GeneratingItem:
                result = player_item_presents_help_type.ShortenTimeGenerateItem;
                break;
		}
		return result;
	}

    /// <summary>
    /// 指定の友達IDの最終手助け日時を指定の値に変更する。
    /// </summary>
    /// <param name="friendPlayerId"></param>
    /// <param name="lastHelpedDateTime"></param>
    public void SetLastHelpedDateTime(int friendPlayerId, System.DateTime lastHelpedDateTime)
    {
        // NPCの場合
        if (friendPlayerId == 2)
        {
            LSGameManager.GameContext.Street.OtherStatus.LastNpcHelpedDatetime = lastHelpedDateTime;
            return;
        }

        // Ids other than 2 go only into the session cache, which GetLastHelpedDateTime later
        // weighs against the friend manager's stored time.
        this.friendIdsToLastHelpedDateTime[friendPlayerId] = lastHelpedDateTime;
    }
    
    /// <summary>
    /// Orders friends for display: helpable ones first, then IsNonpu false before true, then higher
    /// ranking score first. A friend missing from the dictionary scores 0.
    /// </summary>
    public class FriendDisplayOrderComparer : IComparer<LSFriend>
    {
        private LSFriendHelpManager friendHelpManager;
        private Dictionary<LSFriend, GetRankingContainer> rankingDic;

        public FriendDisplayOrderComparer(LSFriendHelpManager friendHelpManager,
            Dictionary<LSFriend, GetRankingContainer> rankingDic)
        {
            this.friendHelpManager = friendHelpManager;
            this.rankingDic = rankingDic;
        }
 
        public int Compare(LSFriend x, LSFriend y)
        {
            // ヘルプ
            bool xHelp = friendHelpManager.CanHelpFriend(x.playerId);
            bool yHelp = friendHelpManager.CanHelpFriend(y.playerId);
            if (xHelp != yHelp)
            {
                // CompareTo puts false before true, so negating it puts helpable friends first; x
                // helpable and y not gives -(1) = -1.
                return -xHelp.CompareTo(yHelp);
            }

            // ぷ民
            if (x.IsNonpu != y.IsNonpu) {
                // Not negated, so friends with IsNonpu false come first.
                return x.IsNonpu.CompareTo(y.IsNonpu);
            }

            // ランキング
            GetRankingContainer xRank = rankingDic.ContainsKey(x) ? rankingDic[x] : null;
            GetRankingContainer yRank = rankingDic.ContainsKey(y) ? rankingDic[y] : null;
            int xScore = (xRank != null ? xRank.score : 0);
            int yScore = (yRank != null ? yRank.score : 0);
            if (xScore != yScore) {
                // Comparing y to x sorts scores in descending order, e.g. 500 before 300.
                return yScore.CompareTo(xScore);
            }

            // 同順位
            return 0;
        }
    }

    public IEnumerable<LSFriend> SortFriends(Dictionary<LSFriend, GetRankingContainer> friendRankingScoreDic)
    {
        var friends = friendRankingScoreDic.Keys;
        var comparer = new LSFriendHelpManager.FriendDisplayOrderComparer(this, friendRankingScoreDic);
        // OrderBy is deferred and stable: CanHelpFriend runs only when the result is enumerated,
        // and ties keep the dictionary's key order.
        return friends.OrderBy(x => x, comparer);
    }
}
