/*
 * Builds a gift building on the active street when that street has no buildings, and lets the
 * player give it through a confirm dialog. Init builds the gift building inside a present box and
 * looks for an existing gift record for the ID from NowUserId; if none exists, it hides the
 * building and opens the dialog. On confirm the gift API is called, and on success the heart
 * reward, help time and gift record are stored and saved. A coroutine then reveals the building
 * with an effect, sends a LINE message and shows the reward dialog. BuildingObj is set only by
 * BuildingGiftBuilding and is read by Init, ShowEffectAndRewardDialog and ShowEffect, so the
 * building must be created before any of them runs.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class LSGiftBuildingForFriendManager : SE9Singleton<LSGiftBuildingForFriendManager>
{
    public bool IsPresent { get; set; }
    public GameObject BuildingObj { get; set; }

	/// <summary>
	/// Cached result of the lookup below. It stays null while the balance settings have no gift
	/// building ID, so the lookup runs again on each read until an ID exists.
	/// </summary>
	private Building buildingData;
    public Building BuildingData
    {
        get
        {
            if (buildingData == null)
            {
                var buildingId = LSGameManager.GameContext.BalanceSettings.GiftFriendBuildingId;
                if (buildingId != null)
                    buildingData = LSGameManager.GameContext.Buildings.Get(buildingId.Value);
            }
            return buildingData;
        }
    }

    public void Init()
    {
        var context = LSGameManager.GameContext;
        var playerBuildingSet = context.ActiveStreet.PlayerBuildings;
        // The gift is offered only when the active street has no player buildings and a gift
        // building is configured. Otherwise nothing is built and IsPresent keeps its previous
        // value.
        if (!playerBuildingSet.Any() && BuildingData != null)
        {
            // The building is created before the duplicate check, so BuildingObj exists even when
            // a gift was already given.
            BuildingGiftBuilding();
            IsPresent = true;

            var giftBuildingForFriendSet = context.Street.PlayerGiftBuildingForFriends;
            int playerId = LSGameManager.Instance.NowUserId();
            // A record whose PlayerId equals the current ID means the gift was already given. In
            // that case IsPresent becomes false and the built building stays visible with no
            // dialog.
            foreach (var friend in giftBuildingForFriendSet)
            {
                if (friend.PlayerId == playerId)
                {
                    IsPresent = false;
                    break;
                }
            }

            if (IsPresent)
            {
                // The building stays hidden until ShowEffectAndRewardDialog reveals it, and the
                // dialog is not offered in the player's own scene.
                BuildingObj.SetActive(false);
                if (!LSGameManager.IsPlayerScene)
                    ShowGiftMessageDialog();
            }
        }
    }

    public void ShowGiftMessageDialog()
    {
        LSConfirmDialog confirmDialog = SE9UIManager.CreateWindow<LSConfirmDialog>(string.Empty, true);
        confirmDialog.SetTitle(Localization.instance.Get("GiftBuildingDialog_Title"));
        confirmDialog.SetMessage(Localization.instance.Get("GiftBuildingDialog_Message"));
        confirmDialog.SetDialogType(ConfirmDialogType.NoCancel);
        confirmDialog.OnOkClick += _ =>
        {
            var loadingAnim = LoadingAnimationManager.Instance.ShowWaitingAnimation();
            int friendPlayerId = LSGameManager.Instance.NowUserId();
            // On OK, the ID from NowUserId is sent as the friend's ID. The same ID is used for the
            // help time and the gift record below.
            APISingletonModel<GiftBuildingForFriendAPI>.Instance.Call(friendPlayerId, callback =>
            {
                // API error code 239 is handled the same as success, so the local rewards are
                // applied in both cases.
                if (callback.IsSucceeded ||
                    callback.ApiErrorCode == 239L)
                {
                    var context = LSGameManager.GameContext;
                    BalanceSettings balanceSettings = context.BalanceSettings;
                    int heartForHelpingFriend = balanceSettings.HeartGainedByHelpingFriend;

                    SE9Singleton<LSFriendHelpManager>.Instance.SetLastHelpedDateTime(
                        friendPlayerId, LSDateTime.JapanNow);

                    context.Street.Player.AddHeart(heartForHelpingFriend);
                    // Recording the gift here makes a later Init find a matching record and skip
                    // the offer.
                    context.Street.PlayerGiftBuildingForFriends.Create(friendPlayerId);

                    // The save runs one frame later, after the heart, help time and gift record
                    // above have been changed.
                    SE9UnityTools.CallAfterFrames(
                        1, LSGameManager.Instance.SavePlayerData, this);

                    StartCoroutine(ShowEffectAndRewardDialog());
                }
                // The waiting animation is dismissed whether or not the call succeeded.
                loadingAnim.Dismiss();
            });
        };
        SE9UIManager.ShowWindow(confirmDialog);
    }

    public IEnumerator ShowEffectAndRewardDialog()
    {
        // After 1 second the building appears with the effect. Two seconds later the LINE message
        // starts and the reward dialog opens, so the dialog shows about 3 seconds after the API
        // reply.
        yield return new WaitForSeconds(1.0f);
        BuildingObj.SetActive(true);

        ShowEffect();

        yield return new WaitForSeconds(2.0f);

        StartCoroutine(SendLineMessage());
        ShowGetRewardDialog();
    }

    public IEnumerator SendLineMessage()
    {
        int playerId = LSGameManager.Instance.NowUserId();
        BalanceSettings balanceSetting = LSGameManager.GameContext.BalanceSettings;

        // The profile is loaded first because its nickname fills placeholder {0} of the
        // GiftFriendMessage format string.
        yield return StartCoroutine( SE9Singleton<LSMyProfileController>.Instance.Load(false) );

        LSFriendManager friendManager = SE9Singleton<LSFriendManager>.Instance;
        // Without a cached friend list no message is sent and only a warning is logged.
        if( friendManager.Cached )
        {
            LSFriend friend = friendManager.FindByPlayerIdFromCache( playerId );
            HSPProfile profile = SE9Singleton<LSMyProfileController>.Instance.MyProfile;

            if( profile != null )
            {
                string title = string.Format( balanceSetting.GiftFriendMessage, profile.GetNickname() );
                LSHSPUtil.SendAppLinkLineMessage( friend, title, Localization.instance.Get("LINE_Title") );
            }
        }
        else
        {
            Debug.LogWarning("Friend data not yet loaded, so cannot send line message.");
        }
    }

    public void ShowGetRewardDialog()
    {
        var window = SE9UIManager.CreateWindow<LSDialogHelpFriendReward>(string.Empty, true);
        window.SetOverOverlapParameter();
        SE9UIManager.ShowWindow(window);
    }

    public void BuildingGiftBuilding()
    {
        var streetContext = LSGameManager.GameContext.ActiveStreet;
        // Places the gift building in the Loft scene, marked as under construction, then wraps its
        // game object in a present box.
        PlayerBuilding newBuilding = streetContext.PlayerBuildings.BuildBuilding
               (scenes_id.Loft, BuildingData, 0, null);
        newBuilding.Status = player_buildings_status.UnderConstructing;

        BuildingObj = BuildingManager.Instance.CreateBuilding(newBuilding, false);
        PresentBoxController presentBoxController = BuildingManager.Instance.GetPresentBoxController(newBuilding, null);
        presentBoxController.ShowPresentBox(BuildingObj, false);
    }

    public void ShowEffect()
    {
        // Returns without playing if the prefab can't be loaded or has no SsSprite; the reveal
        // still goes on without an effect.
        const string EFFECT_NAME = "Prefab/Effect/PonFx/pon_pon_ssa";
        GameObject effectPrefab = Resources.Load(EFFECT_NAME) as GameObject;
        if (effectPrefab == null)
        {
            return;
        }
        GameObject effect = Instantiate(effectPrefab) as GameObject;
        SsSprite ssAnimation = effect.GetComponent<SsSprite>();
        if (ssAnimation == null)
        {
            return;
        }

        Transform transform = effect.transform;
        // The effect is parented to the building so it follows it, drawn at double size and offset
        // from the building's origin.
        transform.parent = BuildingObj.transform;
        transform.localScale = new Vector3(2f, 2f, 1);
        transform.localPosition = new Vector3(40, 0, -1);

        ssAnimation.gameObject.SetActive(true);
        // Plays from frame 0 exactly once and hides itself when finished.
        ssAnimation.AnimationFinished = sprite =>
        {
            ssAnimation.gameObject.SetActive(false);
        };
        ssAnimation.AnimFrame = 0;
        ssAnimation.PlayCount = 1;
        ssAnimation.enabled = true;
        ssAnimation.Play();
    }
}
