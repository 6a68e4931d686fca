/*
 * Row for one mission library entry that shows the mission title. The start and clear views each
 * record the view activity and run ShowMission through LSCoroutineExecutor, passing the opening or
 * ending bundle. ShowMission shows a waiting animation and downloads the bundle when it is not yet
 * on the device. It then builds a conversation overlap and shows it. A failed download or
 * construction dismisses the animation and shows the common error dialog instead.
 */
using System.Collections;
using TallaZa.Data;
using EVVEVEX.Promise;
using System.Collections.Generic;
using UnityEngine;

public class LSMissionLibrariesListViewItem : SE9UIListViewItem
{
    public LSUILabel groupNameLabel;
    public GameObject releaseButton;
    public LSUILabel ticketCountLabel;

    public MissionLibrary missionLibrarieTableItem
    {
        get { return (MissionLibrary) Settings["MISSION_LIBRARIEY_DATA"]; }
    }
    

    public override void ApplySettings()
    {
        base.ApplySettings();
        
        // The Missions.Get result is used directly, so a missing mission id throws here.
        groupNameLabel.text = LSGameManager.GameContext.Missions.Get(missionLibrarieTableItem.MissionId).Title;
    }

    private bool AssetBundleExists(AssetBundleData item)
    {
        // A null bundle counts as not downloaded.
        if (item == null) return false;
        return item.IsDownloaded();
    }

    private void ShowStartMission()
    {
        
        LSGameManager.GameContext.Street.PlayerActivities.SeeMissionLibrary(1);

        LSCoroutineExecutor.Start(
            ShowMission(missionLibrarieTableItem.BeginningAssetBundle, MissionConversationType.Opening));
    }

    private IEnumerator ShowMission(AssetBundleData bundle, MissionConversationType type)
    {
        var mission = LSGameManager.GameContext.Missions.Get(missionLibrarieTableItem.MissionId);

        var window = SE9UIManager.CreateWindow<LSMissionLibraryConversationOverlap>();
        LoadingAnimationMetaData loadingAnim = LoadingAnimationManager.Instance.ShowWaitingAnimation();
        // A null bundle skips the download step entirely, and construction still goes ahead.
        if (bundle != null && !this.AssetBundleExists(bundle))
        {
            // 必要なアセットバンドルをダウンロードする
            var assetBundleDownloader = new LSAssetBundleDownloader();

            IPromise download = assetBundleDownloader.Download(bundle);
            // Waits until the promise settles by running its Wait coroutine to completion.
            yield return LSCoroutineExecutor.Start(download.Wait());

            if (download.State == PromiseState.Rejected)
            {
                loadingAnim.Dismiss();
                ShowCommonErrorDialog(download.Error.ToString());
                Debug.LogWarning(
                    "----------------------------アセットバンドルのダウンロードに失敗しました----------------------------");
                yield break;
            }
        }

        // ConstructDialog runs on this component's StartCoroutine; when it finishes within its
        // first step, IsConstructed is already true and there is no wait.
        var construction = StartCoroutine(window.ConstructDialog(mission, missionLibrarieTableItem, type));

        if (!window.IsConstructed)
            yield return construction;

        // Checked again after waiting, so a construction that ended without success reports an
        // error instead of showing a half-built window.
        if (!window.IsConstructed)
        {
            ShowCommonErrorDialog("Failed to construct LSMissionLibraryConversationOverlap");
            loadingAnim.Dismiss();
            yield break;
        }

        loadingAnim.Dismiss();
        SE9UIManager.ShowWindow(window);
    }

    private void ShowClearMission()
    {
        LSGameManager.GameContext.Street.PlayerActivities.SeeMissionLibrary(1);

        LSCoroutineExecutor.Start(
            ShowMission(missionLibrarieTableItem.CongratulationAssetBundle, MissionConversationType.Ending));
    }

    private void ShowCommonErrorDialog(string error)
    {
        var options = new LSShowDialog.DialogOptions();
        options.UseHelpButton = true;
        options.Error = error;
        LSShowDialog.ShowErrorDialogFromLocalizeKey(
            "CommonErrorDialogTitle", "CommonErrorDialogMessage", options);
    }
}
