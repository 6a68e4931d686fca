/*
 * Adapts a Building to the shop list item interface, reading prices, rewards and required items
 * from its level 1 data and possession counts from the street context. CanBuy runs the purchase
 * checks in a fixed order and reports the first failing cause. OnItemSelect and
 * OnNavigationAreaClick both gate on CanBuy and send failures to ShowBuyRejectionMessage, which
 * turns each cause into a dialog. A successful navigation click requests the building from the
 * shop panel, downloading required asset bundles first if any are missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using EVVEVEX;
using EVVEVEX.Promise;

public class ShopListBuildingDescription : IShopListItemDescription
{
    /// <summary>
    /// Length of the new-badge window, counted back from the current local time.
    /// </summary>
    const int PERIOD_DAYS_SHOULD_SHOW_NEW_BADGE = 7;

    /// <summary>
    /// Level 1 data, fetched once in the constructor; the price and reward properties all read from
    /// it.
    /// </summary>
    LevelBuilding level1;

    public ShopListBuildingDescription(Building building, StreetContext context)
    {
        this.Building = building;
        this.Context = context;

        this.level1 = building.GetLevelData(1);
    }

    public Building Building
    {
        get; private set;
    }

    public StreetContext Context
    {
        get; private set;
    }

    public string Name
    {
        get
        {
            return Building.Name;
        }
    }

    public string Description
    {
        get
        {
            return Building.Summary;
        }
    }

    public string WarningText
    {
        get
        {
            var playerLevel = Context.Player.Level;
            var playerMissions = Context.PlayerMissions;
            // The converted id is compared with 0, so only a positive mission id triggers the
            // mission check.
            var missionId = SE9Utility.Instance.ConverNullableInteger(Building.ReleaseMissionId);

            // Same order as the first three checks in CanBuy, so the warning matches the first
            // rejection cause among the level, mission and display conditions.
            if ((int)playerLevel < Building.ReleaseLevel)
            {
                return string.Format(Localization.instance.Get("House_LevelKaradayo"), Building.ReleaseLevel);
            }
            else if (0 < missionId && !playerMissions.IsPlayerMissionsCompleteByMissionId(missionId, true))
            {
                var mission = LSGameManager.GameContext.Missions.Get(missionId);
                // Falls back to an empty title when the mission is not found.
                return string.Format(Localization.instance.Get("House_Clear"), (mission != null) ? mission.Title : string.Empty);
            }
            else if (!Building.IsDisplay(Building.ReleaseMissionId.HasValue))
            {
                return Building.DisplayConditionGroupData.GetShopErrorMessage(Building.ReleaseMissionId.HasValue);
            }
            else
            {
                return null;
            }
        }
    }

    public void LoadShopMenuImageSpriteTo(UISprite uiSprite)
    {
        Building.LoadShopMenuImageSpriteTo(uiSprite);
    }

    public DateTime? DisplayToDatetime
    {
        get
        {
            return (Building.DisplayToDatetime);
        }
    }

    public int RequiredCoin
    {
        get
        {
            return level1.RequiredCoin;
        }
    }

    public int RequiredMarble
    {
        get
        {
            return level1.RequiredMarble;
        }
    }

    public IEnumerable<RequiredItemsToBuild> RequiredItems
    {
        get
        {
            return (Building.GetRequiredItemsToBuild(1));
        }
    }

    public buildings_building_class BuildingClass
    {
        get
        {
            // Assumes BuildingClass is set, since reading Value of an empty nullable throws.
            return Building.BuildingClass.Value;
        }
    }

    public buildings_building_type BuildingType
    {
        get
        {
            return Building.BuildingType;
        }
    }

    public int ShoppingExperience
    {
        get
        {
            return level1.ResidentShoppingExperience;
        }
    }

    public int ShoppingBonus
    {
        get
        {
            return level1.BonusPercent;
        }
    }

    public bool IsPRItem
    {
        get
        {
            return Building.PrItem;
        }
    }

    public int MaxPossesions
    {
        get
        {
            return Building.MaxBuildings;
        }
    }

    public int CurrentPosessions
    {
        get
        {
            // Counts buildings in progress and in staging but not those being demolished, matching
            // the limit check in CanBuy.
            return Context.PlayerBuildings.CountByBuildingId(Building.Id, true, true, false);
        }
    }

    public bool ShouldBeShaded
    {
        get
        {
            var level = Context.Player.Level;
            // Shading depends only on the level and display conditions. An unfinished release
            // mission alone does not shade the item, though it still blocks buying in CanBuy.
            return ((int)level < Building.ReleaseLevel || !Building.IsDisplay(Building.ReleaseMissionId.HasValue));
        }
    }

    public bool ShouldShowMaxBuildingsUI
    {
        get
        {
            return true;
        }
    }

    public bool ShouldShowNewBadge
    {
        get
        {
            // A null or non-displayed building never gets the badge.
            if (!(this.Building != null && this.Building.Display))
            {
                return false;
            }

            if (Building.DisplayFromDatetime != null)
            {
                var displayFromDatetime = Building.DisplayFromDatetime.Value;
                var now = LSDateTime.LocalNow;

                // True when the display start falls within the last seven days, up to now. With
                // now on day 10, a start on day 5 passes (day 3 < day 5 ≤ day 10); starts on day 2
                // or day 11 do not.
                if (now.AddDays(-PERIOD_DAYS_SHOULD_SHOW_NEW_BADGE) < displayFromDatetime && displayFromDatetime <= now)
                {
                    return true;
                }
            }

            var player = LSGameManager.GameContext.Player;

            // Also true when the player's level equals the release level exactly.
            if (player.Level == Building.ReleaseLevel)
            {
                return true;
            }

            return false;
        }
    }

    public void OnItemSelect(LSShopScrollListViewItem listViewItem, LSShopMenuMainPanel shopMenuMainPanel)
    {
        ShopBuyRejectionCause rejectionCause;
        if (CanBuy(out rejectionCause))
        {
            var listView = (LSShopScrollListView)listViewItem.listView;
            // Opens this item's navigation only if no item in the list already has one active.
            if (!listView.IsExistsActiveNavigation())
            {
                listViewItem.NavigationActive = true;
            }
        }
        else
        {
            ShowBuyRejectionMessage(rejectionCause, shopMenuMainPanel);
        }
    }

    public void OnNavigationAreaClick(LSShopMenuMainPanel shopMenuMainPanel)
    {
        ShopBuyRejectionCause rejectionCause;
        if (!CanBuy(out rejectionCause))
        {
            ShowBuyRejectionMessage(rejectionCause, shopMenuMainPanel);
            return;
        }

        // Deco roads skip the asset bundle check and are requested directly.
        if (!this.Building.IsDecoRoad())
        {
            // This check uses the default bundle set; if any bundle is missing, the set actually
            // downloaded is chosen by isBigHouse below.
            if (!this.Building.GetRequiredAssetBundlesForMyStreet(level: 1).All(ab => ab.IsDownloaded()))
            {
                var loadingAnimation = LoadingAnimationManager.Instance;
                var loadingAnim = loadingAnimation.ShowWaitingAnimation();

                var playerBuildings = LSGameManager.GameContext.Street.PlayerBuildings;
                var playerBuildingsCount = playerBuildings.GetAllInScene(LSGameManager.CurrentScene, false, true, true).Count();

                // Three or more buildings in the current scene, as counted by GetAllInScene with
                // these flags, select the big-house bundle set. For example, 2 gives false and 3
                // gives true.
                var isBigHouse = (3 <= playerBuildingsCount);
                var assetBundles = this.Building.GetRequiredAssetBundlesForMyStreet(isBigHouse, level: 1);
                var downloader = new LSAssetBundleDownloader();
                // The callback always dismisses the waiting animation. On success the request goes
                // through the panel's delayed coroutine; on failure an error dialog shows the
                // exception text and nothing is requested.
                downloader.Download(0, assetBundles, (bool isSuccess, Exception exp) =>
                {
                    loadingAnim.Dismiss();
                    if (isSuccess)
                    {
                        shopMenuMainPanel.StartCoroutine(shopMenuMainPanel.DelayRequestBuilding(this.Building));
                    }
                    else
                    {
                        var options = new LSShowDialog.DialogOptions();
                        options.UseHelpButton = true;
                        options.Error = exp.ToString();
                        LSShowDialog.ShowErrorDialogFromLocalizeKey("CommonErrorDialogTitle", "CommonErrorDialogMessage", options);
                    }
                });

                // Returning here keeps RequestBuilding from running before the download finishes.
                return;
            }
        }

        shopMenuMainPanel.RequestBuilding(this.Building);
    }

    /// <summary>
    /// Checks run in this order: level, release mission, display condition, payment, free section,
    /// possession limit. The first failure sets rejectionCause and returns false; success leaves
    /// rejectionCause null.
    /// </summary>
    public bool CanBuy(out ShopBuyRejectionCause rejectionCause)
    {
        var playerBuildings = Context.PlayerBuildings;
        var player = Context.Player;

        if ((int)player.Level < Building.ReleaseLevel)
        {
            rejectionCause = new ShopBuyRejectionCauses.LevelConditionNotSatisfied(Building.ReleaseLevel);
            return false;
        }

        var missionId = SE9Utility.Instance.ConverNullableInteger(Building.ReleaseMissionId);
        var playerMissions = Context.PlayerMissions;
        if (0 < missionId && !playerMissions.IsPlayerMissionsCompleteByMissionId(missionId, true))
        {
            rejectionCause = new ShopBuyRejectionCauses.MissionConditionNotSatisfied(missionId);
            return false;
        }

        // The flag passed here is the same ReleaseMissionId.HasValue flag used in WarningText and
        // ShouldBeShaded.
        if (!Building.IsDisplay(Building.ReleaseMissionId.HasValue))
        {
            rejectionCause = new ShopBuyRejectionCauses.DisplayConditionNotSatisfied();
            return false;
        }

        // Asks about the cost of level 1 of this building. Any error type other than None rejects,
        // and the error is kept as the cause's detail.
        var buyError = playerBuildings.CheckPayBuildingCost(Building.Id, 1, false);
        if (buyError.type != BuyErrorInformation.ErrorType.None)
        {
            rejectionCause = new ShopBuyRejectionCauses.CouldNotPayPrice(buyError);
            return false;
        }

        var laneType = Building.LaneType;
        // A building whose Id is 42 skips the vacant-section check.
        if (Building.Id != 42)
        {
            // Sections are matched by lane type, current scene and building width; an empty result
            // rejects.
            var validSections = playerBuildings.GetValidVacantSections(laneType, LSGameManager.CurrentScene, Building.Width);
            if (validSections.Count == 0)
            {
                rejectionCause = new ShopBuyRejectionCauses.NoAvailableSections();
                return false;
            }
        }

        // A MaxBuildings of 0 or less means no limit is checked.
        if (0 < Building.MaxBuildings)
        {
            var numPossessions = playerBuildings.CountByBuildingId(Building.Id, 
                progressCount: true, 
                stagingAndProgressCount: true, 
                demolishingCount: false);
            
            // For example, MaxBuildings 2 rejects when 2 are owned or in progress, and allows when
            // 1 is.
            if  (Building.MaxBuildings <= numPossessions)
            {
                rejectionCause = new ShopBuyRejectionCauses.ReachedToPossessionsLimit();
                return false;
            }
        }

        rejectionCause = null;
        return true;
    }

    private void ShowBuyRejectionMessage(ShopBuyRejectionCause _rejectionCause, LSShopMenuMainPanel shopMenuMainPanel)
    {
        var context = LSGameManager.GameContext;
        var loc = Localization.instance;

        // Each case casts the cause to the subtype named by CauseType, so a cause must be built as
        // the type it reports.
        switch (_rejectionCause.CauseType)
        {
            case ShopBuyRejectionCauseType.LevelConditionNotSatisfied:
            {
                var castedObj = (ShopBuyRejectionCauses.LevelConditionNotSatisfied)_rejectionCause;
                LSShowDialog.ShowErrorDialog(
                    loc.Get("House_LevelTarinai"),
                    string.Format(loc.Get("House_LevelNiSitekara"), castedObj.RequiredLevel),
                    false, false, false);
            }
            break;

            case ShopBuyRejectionCauseType.MissionConditionNotSatisfied:
            {
                var castedObj = (ShopBuyRejectionCauses.MissionConditionNotSatisfied)_rejectionCause;
                var mission = context.Missions.Get(castedObj.RequiredMissionId);
                // No dialog is shown when the mission cannot be found.
                if (mission != null)
                {
                    LSShowDialog.ShowErrorDialog(
                        loc.Get("House_ClearHituyou"),
                        string.Format(loc.Get("House_MissionClearSitene"), mission.Title),
                        false, false, false);
                }
            }
            break;

            // No dialog is shown for this cause.
            case ShopBuyRejectionCauseType.DisplayConditionNotSatisfied:
            {
            }
            break;

            case ShopBuyRejectionCauseType.CouldNotPayPrice:
            {
                var castedObj = (ShopBuyRejectionCauses.CouldNotPayPrice)_rejectionCause;
                var detail = castedObj.Detail;

                // A marble shortfall shows a text dialog with the missing amount. Any other error
                // except None and MarbleRequest opens the materials dialog with level 1 coins and
                // items; MarbleRequest gets no dialog here.
                if (detail.type == BuyErrorInformation.ErrorType.Marble)
                {
                    LSShowDialog.ShowErrorDialog(
                        loc.Get("House_MarbleTarinai"),
                        string.Format(loc.Get("House_MarbleShop"), "[MARBLE]", detail.shortOfAmount),
                        false, false, false);
                }
                else if (detail.type != BuyErrorInformation.ErrorType.None && detail.type != BuyErrorInformation.ErrorType.MarbleRequest)
                {
                    var materialsDialog = SE9UIManager.CreateWindow<LSShortOfMaterialsDialog>(string.Empty);
                    // Each marble action built here exchanges marbles for a missing item, tagged
                    // with the purpose of buying this building.
                    LSShortOfMaterialsDialog.CreateMarbleActionDelegate createMarbleActionDelegate = (item, shortQuantity, reqMarble) =>
                    {
                        return (new LSMarbleItemExchangeAction(context, reqMarble, item, shortQuantity,
                                LSMarbleItemExchangeActionPurposeType.BuyBuilding, this.Building.Id));
                    };
                    materialsDialog.Initialize(this.Building.GetLevelData(level: 1).RequiredCoin,
                                                this.Building.GetRequiredItemListFromLevel(level: 1),
                                                createMarbleActionDelegate);
                    // Pressing OK hands the dialog and building back to the shop panel.
                    materialsDialog.OnOkClick += (_) =>
                    {
                        shopMenuMainPanel.LSShortOfBuildingMaterialsDialog_OkClick(materialsDialog, this.Building);
                    };
                    SE9UIManager.ShowWindow(materialsDialog, false, false);
                }
            }
            break;

            case ShopBuyRejectionCauseType.NoAvailableSections: 
            {
                string description;
                // The Loft scene gets a different suggestion for freeing space than other scenes.
                if (LSGameManager.CurrentScene == scenes_id.Loft)
                {
                    description = loc.Get("Error_SellOrSpreadLand");
                }
                else
                {
                    description = loc.Get("Error_SellOrPickUpItem");
                }
                LSShowDialog.ShowErrorDialog(loc.Get("Error_NoBuildingSpace"), description, false, false, false);
                break;
            }

            case ShopBuyRejectionCauseType.ReachedToPossessionsLimit:
            {
                LSShowDialog.ShowErrorDialog(
                    loc.Get("House_KentikuDekimasen"),
                    string.Format(loc.Get("House_KentikuSurukotoDekimasen"), this.Name, this.MaxPossesions),
                    false, false, false);
                break;
            }
        }
    }
}
