/*
 * Shows a pet-notice icon with an unread badge count on the loft screen, and models one pet
 * visit's notice. PetNoticeIcon caches street data and managers in Start and works out once
 * whether a campaign badge is shown, which sets its position. Each Update it decides visibility
 * from the scene, the pet visit state, the main menu and the player scene, then sums GetBadgeCount
 * over PetManager's notice models. PetNoticeModel wraps one PlayerPetVisit. GetMessage builds
 * localized text for the player's own pet or a friend's pet, IsDisplayConditions and GetBadgeCount
 * read the visit's notice type and read flag, and equality compares the wrapped visit.
 */
using UnityEngine;
using TallaZa.Data;
using System.Linq;
using Ionic.Zip;

public class PetNoticeIcon : MonoBehaviour
{
    public GameObject icons;

    public UILabel badgeLabel;
    public GameObject bagdeBackground;

    public Vector3 normalLocalPosition;
    public Vector3 displayCampaignBagdeLocalPosition;

    private StreetContext myStreet;
    private PlayerPetVisitSet playerPetVisitGameInfo;
    private PlayerPetSet playerPetsGameinfo;

    private Collider cachedCollider;
    private MainMenuController mainMenu;

    private PetManager petManager;

    private PlayerPetVisit myPetVisitData;
    /// <summary>
    /// Computed only in Start, so a campaign badge that starts or ends later does not move the icon
    /// until Start runs again.
    /// </summary>
    private bool isDisplayCampaignBadge;

    // loft初期化処理
    void Start()
    {
        myStreet = LSGameManager.GameContext.Street;
        playerPetVisitGameInfo = myStreet.PlayerPetVisits;
        playerPetsGameinfo = myStreet.PlayerPets;

        cachedCollider = collider;
        mainMenu = MainMenuController.Instance;

        petManager = PetManager.Instance;

        // Everything starts hidden and cannot be tapped; Update turns it on once its conditions
        // hold.
        icons.SetActive(false);
        badgeLabel.gameObject.SetActive(false);
        bagdeBackground.SetActive(false);
        cachedCollider.enabled = false;

        var currentScene = LSGameManager.CurrentScene;
        var badges = LSGameManager.GameContext.Badges;
        var player = LSGameManager.GameContext.Player;
        // True when any badge active for the player's language is inside its display term and
        // displayable in the current scene.
        isDisplayCampaignBadge = badges.Where(b => b.IsActiveWithLanguage(player.Language)).Any(b => b.IsWithinDisplayTerm() && b.IsDisplayableIn(currentScene));

    }

    // loft毎フレーム実行処理
    void Update()
    {
        var activeFlg = true;
        if (LSGameManager.CurrentScene != scenes_id.Loft)
        {
            activeFlg = false;
        }

        // ペットのデータを取得
        if (myPetVisitData == null)
        {
            // Fetched lazily and retried every frame until the visit owned by the context street
            // is found.
            myPetVisitData = playerPetVisitGameInfo.GetOwnedByContextStreet(true);
            // With no own visit and no friend visit, the icon stays hidden.
            if (myPetVisitData == null && (!playerPetVisitGameInfo.HasFriendPetVisit()))
            {
                activeFlg = false;
            }
        }

        if (activeFlg)
        {
            // With no friend visit, the icon hides when the pet has gone out and is not lost, or
            // when there is no unread notice. A friend visit skips this check.
            if (!playerPetVisitGameInfo.HasFriendPetVisit() && ((petManager.petHasGoneOut && !myPetVisitData.AlreadyLost) || !playerPetVisitGameInfo.HasUnreadNotice()))
            {
                activeFlg = false;
            }
            else if (mainMenu.IsMenuOpen())
            {
                activeFlg = false;
            }
            else if (!LSGameManager.IsPlayerScene)
            {
                activeFlg = false;
            }
        }

        // UIの表示を決定
        icons.SetActive(activeFlg);

        if (isDisplayCampaignBadge)
        {
            this.transform.localPosition = displayCampaignBagdeLocalPosition;
        }
        else
        {
            this.transform.localPosition = normalLocalPosition;
        }

        // The label, background and collider follow the icon's visibility, and the zero-count
        // check below may hide the label and background again.
        badgeLabel.gameObject.SetActive(activeFlg);
        bagdeBackground.SetActive(activeFlg);
        cachedCollider.enabled = activeFlg;

        if (activeFlg)
        {
            var models = petManager.PetNoticeModels;
            var badge = 0;
            foreach (var m in models)
            {
                badge += m.GetBadgeCount();
            }

            // A total of zero hides only the count label and its background; the icon and collider
            // stay active.
            if (badge != 0)
            {
                badgeLabel.text = badge.ToString();
            }
            else
            {
                badgeLabel.gameObject.SetActive(false);
                bagdeBackground.SetActive(false);
            }
        }
        cachedCollider.enabled = activeFlg;

    }

    // タップ時の処理
    private void OkClick()
    {
        LSPetNoticeDialog window = SE9UIManager.CreateWindow<LSPetNoticeDialog>(string.Empty, true);
        window.Show(false);
    }

}

/// <summary>
/// IsMyPetNotice is fixed at construction by comparing the visit's PlayerId with the current
/// player's id; MasterPet stays null unless a PetData is passed.
/// </summary>
public class PetNoticeModel
{
    /// <summary>
    /// Localization keys for the friend-visit, lost and returned messages, in that order.
    /// </summary>
    private const string PET_FRIEND_ASOBINIKITAYO = "Pet_Friend_Asobinikitayo";
    private const string PET_MAIGONI_NATTAYO = "Pet_Maigoninattayo";
    private const string PET_KAETTE_KITAYO = "Pet_Kaettekitayo";

    public PetNoticeModel(PlayerPetVisit visitItem, PetData petItem = null)
    {
        PlayerPetVisit = visitItem;
        PetName = visitItem.PetName;

        if (petItem != null)
        {
            MasterPet = petItem;
        }

        if (visitItem.PlayerId == LSGameManager.GameContext.Player.Id)
        {
            IsMyPetNotice = true;
        }
        else
        {
            IsMyPetNotice = false;
        }
    }


    public PlayerPetVisit PlayerPetVisit { get; private set; }

    public string PetName { get; private set; }
    public PetData MasterPet { get; private set; }

    public bool IsMyPetNotice { get; private set; }


    // メッセージ取得
    public string GetMessage()
    {
        var localize = Localization.instance;
        var message = string.Empty;

        // For a friend's pet, the message uses the unknown-player name unless friend data is
        // cached, the owner is found and the go-home time is not over. In that case the owner's
        // display name is used.
        if (!IsMyPetNotice)
        {
            var friend = LSFriendManager.Instance;
            var FriendPetLostMessage = string.Empty;

            var unknownPlayerName = Localization.instance.Get("Common_UnknownPlayer");
            var dateStr = LSDateTime.ConvertFromJapanToLocal(PlayerPetVisit.StartDatetime).ToString();
            var startPlayPetMessage = string.Format(localize.Get(PET_FRIEND_ASOBINIKITAYO), dateStr, unknownPlayerName, PetName);

            if (!friend.Cached)
            {
                FriendPetLostMessage = startPlayPetMessage;
                Debug.LogWarning("Friend data not yet loaded.");
            }
            else
            {
                var owner = friend.FindByPlayerIdFromCache(PlayerPetVisit.PlayerId, false);
                if (owner == null)
                {
                    FriendPetLostMessage = startPlayPetMessage;
                    Debug.LogWarning("Failed to get owner friend.");
                }
                // If the owner is found but the go-home time is over, no branch sets the message,
                // so it stays empty.
                if (string.IsNullOrEmpty(FriendPetLostMessage) && !PlayerPetVisit.GetHomeTimeIsOver)
                {
                    FriendPetLostMessage = string.Format(localize.Get(PET_FRIEND_ASOBINIKITAYO), dateStr, owner.LineProfile.GetDisplayName(16), PetName);
                }
            }

            message = FriendPetLostMessage;
        }
        else
        {
            // For the player's own pet: the returned message with GetHomeTime when the go-home
            // time is over or the status is go home, and otherwise the lost message with
            // EndDatetime.
            if (PlayerPetVisit.GetHomeTimeIsOver || PlayerPetVisit.Status == PlayerPetVisitStatus.STATUS_GO_HOME)
            {
                message = string.Format(localize.Get(PET_KAETTE_KITAYO), LSDateTime.ConvertFromJapanToLocal(PlayerPetVisit.GetHomeTime), PetName);
            }
            else
            {
                message = string.Format(localize.Get(PET_MAIGONI_NATTAYO), LSDateTime.ConvertFromJapanToLocal(PlayerPetVisit.EndDatetime), PetName);
            }
        }

        return message;
    }

    // 表示条件
    public bool IsDisplayConditions()
    {
        // Friend visits always display. The player's own gone-home and lost notices display only
        // while unread, and every other type returns false.
        switch (PlayerPetVisit.CurrentNoticeType)
        {
            case PetVisitNoticeType.FriendPetHasVisitedToMyStreet:
                return true;

            case PetVisitNoticeType.MyPetHasGoneHome:
            case PetVisitNoticeType.MyPetHasLost:
                return !PlayerPetVisit.IsReadNotice;
        }

        return false;
    }

    public int GetBadgeCount()
    {
        // Counts 1 for any notice type other than None that is unread; PetNoticeIcon adds these
        // together for its badge.
        if (PlayerPetVisit.CurrentNoticeType != PetVisitNoticeType.None && !PlayerPetVisit.IsReadNotice)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;
        if (object.ReferenceEquals(this, obj))
            return true;
        // Exact type comparison, so an instance of a subclass never equals a PetNoticeModel.
        if (obj.GetType() != typeof(PetNoticeModel))
            return false;
        var target = (PetNoticeModel)obj;
        // Equal when both wrap the same visit according to == on PlayerPetVisit; names and
        // MasterPet are not compared.
        return (this.PlayerPetVisit == target.PlayerPetVisit);
    }
    public override int GetHashCode()
    {
        // Consistent with Equals: it hashes the wrapped visit, and a null visit gives 0.
        return (PlayerPetVisit == null) ? 0 : PlayerPetVisit.GetHashCode();
    }

}
