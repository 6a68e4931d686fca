using UnityEngine;

public class LSPetGoToFriendListViewItem : FriendListViewItemBase
{
    private string confirmDialogTitle;
    private string confirmDialogMessage;

    public LSPetGoToFriendListDialog ParentDialog { get; set; }

    protected override void Awake()
    {
        base.Awake();

        confirmDialogTitle = Localization.instance.Get("Pet_Odekake_Confirm_Title");
        confirmDialogMessage = Localization.instance.Get("Pet_Odekake_Confirm_Message");
    }

    public override void ApplySettings()
    {
        base.ApplySettings();

    }

    private void ButtonSend_Tap(GameObject sender)
    {
#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IPHONE
        var targetPet = ParentDialog.TargetPlayerPet;
        var name = userNameLabel.Text;

        var confirmDialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>();
        confirmDialog.SetTitle(confirmDialogTitle);
        confirmDialog.SetMessage(string.Format(confirmDialogMessage, name));
        confirmDialog.OnOkClick = _ =>
        {
            GoOutPet(targetPet);
        };
        SE9UIManager.ShowWindow(confirmDialog);
#endif
    }

    void GoOutPet(PlayerPet targetPet)
    {
        SE9UIManager.DismissAllWindow(true);
        SE9UIManager.DismissAllListView();
#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IPHONE

        if (targetPet != null)
        {
            SE9Singleton<PetManager>.Instance.GoOutPet(targetPet.Id, FriendPlayerData.playerId);
            LSAssetBundleSoundContainer crySoundSource = null;
            crySoundSource = targetPet.AdultMasterData.LoadSEContainer(_ => crySoundSource != null);
            if (crySoundSource != null)
            {
                crySoundSource.Play(8);
            }
        }
#endif
    }
}
