/*
 * A dialog for asking one friend to help with a PlayerHarapeko, moving through three states.
 * SetDialog stores the friend, sets the image and name, and applies the first state. In Confirm,
 * OK sends the request and switches to Loading. On success it may send a LINE message and then
 * moves to Complete. On failure it closes and opens an error dialog whose OK retries. In Complete,
 * OK closes and refreshes the friend list dialog if it is shown, and Back opens a new friend list
 * dialog.
 */
using UnityEngine;
using System.Collections;

public class LSHarapekoFriendCallConfirmOverlap : SE9UIOverlap
{
    /// <summary>
    /// Confirm and Complete show the contents with different texts; Loading hides the contents and
    /// shows the loading object.
    /// </summary>
    public enum CallConfirmDialogStatus
    {
        Confirm,
        Complete,
        Loading,
    }

    public override bool AllowsDuplicates
    {
        get
        {
            return false;
        }
    }

    public GameObject contents;
    public GameObject loading;
    public PlayerHarapekoModelData PlayerHarapeko { get; set; }
    public LSUILabel titleLabel;
    public UISysFontLabel friendName;
    public UITexture helpUserImage;
    public LSUILabel messageLabel;
    public UnityEngine.Texture2D noimage;
    public SE9UIGrid grid;
    public GameObject backButton;

    private LSFriend friendData;
    private CallConfirmDialogStatus status;

    /// <summary>
    /// Keys looked up in Localization.instance.
    /// </summary>
    string CONFIRM_TITLE_MESSAGE_KEY = "PekotaFriends_Tetudattemoraou";
    string CONFIRM_CONTENT_MESSAGE_KEY = "PekotaFriends_OnegaiSuruyo";
    string COMPLETE_TITLE_MESSAGE_KEY = "PekotaFriends_OnakaSuita";
    string COMPLETE_CONTENT_MESSAGE_KEY = "PekotaFriends_OnegaiSitayo";
    string LINE_MESSAGE_MAIN_KEY = "Line_PekotaMessage";
    string LINE_MESSAGE_SUB_KEY = "Line_PekotaSubMessage";

    protected override IEnumerator OnShow()
    {
        yield return StartCoroutine(base.OnShow());
    }

    /// <summary>
    /// Call before showing: Confirm's OK needs friendData, and the status is applied at once.
    /// </summary>
    public void SetDialog(
        CallConfirmDialogStatus status,
        LSFriend friendData,
        Texture2D texture,
        string name)
    {
        this.friendData = friendData;
        SetStatus(status);

        helpUserImage.mainTexture = texture;
        friendName.Text = name;
    }

    void SetStatus(CallConfirmDialogStatus status)
    {
        this.status = status;
        var l = Localization.instance;
        switch (status)
        {
            case CallConfirmDialogStatus.Confirm:
                contents.SetActive(true);
                loading.SetActive(false);
                titleLabel.text = l.Get(CONFIRM_TITLE_MESSAGE_KEY);
                messageLabel.text = l.Get(CONFIRM_CONTENT_MESSAGE_KEY);
                backButton.SetActive(true);
                break;
            case CallConfirmDialogStatus.Complete:
                contents.SetActive(true);
                loading.SetActive(false);
                titleLabel.text = l.Get(COMPLETE_TITLE_MESSAGE_KEY);
                messageLabel.text = l.Get(COMPLETE_CONTENT_MESSAGE_KEY);
                backButton.SetActive(false);
                break;
            // Loading leaves the title, message and back button as they were.
            case CallConfirmDialogStatus.Loading:
                contents.SetActive(false);
                loading.SetActive(true);
                break;
            default:
                break;
        }
        // Showing and hiding objects changes the layout, so the grid is repositioned on every
        // state change.
        grid.repositionNow = true;
    }

    void Back_Click()
    {
        // Opens a new friend list dialog; this dialog is not closed here.
        var harapekoCallFriendsDialog =
            SE9UIManager.CreateWindow<LSHarapekoCallFriendsDialog>(string.Empty, true);
        SE9UIManager.ShowWindow(harapekoCallFriendsDialog, false, true);
    }

    void Ok_Click()
    {
        switch (status)
        {
            case CallConfirmDialogStatus.Confirm:
                // Without friend data, OK does nothing in Confirm.
                if (friendData == null)
                {
                    return;
                }
                // targetPlayerId is only carried along for a retry; the request itself uses the
                // friendData field.
                AskForHelp(this.PlayerHarapeko, friendData.playerId);
                break;
            case CallConfirmDialogStatus.Complete:
                this.Close();
                // Looks for a friend list dialog that is already shown; if there is none, nothing
                // else happens.
                var harapekoCallFriendsDialog = SE9UIManager.GetShownWindow<LSHarapekoCallFriendsDialog>(false);
                if (harapekoCallFriendsDialog != null)
                {
                    harapekoCallFriendsDialog.SetPlayerHarapeko(this.PlayerHarapeko);
                    harapekoCallFriendsDialog.SetMessageLabel();
                    // When no help requests remain, the list items are disabled so no other friend
                    // can be asked.
                    if (!harapekoCallFriendsDialog.IsHelpRemainCount)
                    {
                        harapekoCallFriendsDialog.DisableListViewItems();
                    }
                }
                break;
            default:
                break;
        }
    }

    void AskForHelp(PlayerHarapekoModelData playerHarapeko, int targetPlayerId)
    {
        if (playerHarapeko == null)
        {
            Debug.LogWarning("playerHarapeko is null.");
            return;
        }
        SetStatus(CallConfirmDialogStatus.Loading);
        // The response arrives later; the dialog stays in Loading until then.
        playerHarapeko.AskForHelp(friendData, (resp) =>
        {
            if (resp.Succeeded)
            {
                var myProfile = LSMyProfileController.Instance.MyProfile;
                // The LINE message is sent only when the friend has a LINE profile and the
                // player's own profile is loaded. The status still moves to Complete either way.
                if(
                    friendData.LineProfile != null 
                    && friendData.LineProfile.profile != null
                    && myProfile != null
                )
                {
                    var l = Localization.instance;
                    // The harapeko's name is formatted into the localized main text.
                    var mainText = string.Format(l.Get(LINE_MESSAGE_MAIN_KEY), playerHarapeko.Name);
                    var subText = l.Get(LINE_MESSAGE_SUB_KEY);
                    LSHSPUtil.SendAppLinkLineMessage(friendData, mainText, subText, null);
                }
                SetStatus(CallConfirmDialogStatus.Complete);
            }
            else
            {
                Debug.LogWarning("ask for help harapeko failed.");
                // This dialog closes, and the error dialog's OK calls AskForHelp again with the
                // same arguments. That call sets the status on this closed dialog.
                this.Close();
                var harapekoErrorDialog = SE9UIManager.CreateWindow<LSHarapekoErrorDialog>(string.Empty, true);
                harapekoErrorDialog.SetDialog(LSHarapekoErrorDialog.DialogType.Help);
                harapekoErrorDialog.OnOkClick += () =>
                {
                    AskForHelp(playerHarapeko, targetPlayerId);
                };
                SE9UIManager.ShowWindow(harapekoErrorDialog, false, false);
            }

        });
    }

    public override void Close()
    {
        base.Close();
    }
}
