/*
 * On click, switches to the scene given by id. When downloadAssetBundle is set, it first downloads
 * that scene's asset bundles behind a loading animation.
 */
using TallaZa.Data;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class LSMapButton : MonoBehaviour
{
    void OnClick()
    {
        if (downloadAssetBundle) {
            IEnumerable<AssetBundleData> requirements = PlayerScene.GetAssetBundleRequirements(LSGameManager.GameContext.ActiveStreet, new scenes_id[] { id });
            LoadingAnimationManager loadingAnimMng = LoadingAnimationManager.Instance;
            LoadingAnimationMetaData loadingAnim = loadingAnimMng.ShowWaitingAnimation();
            LSAssetBundleDownloader downloader = new LSAssetBundleDownloader();
            // On failure, it shows an error dialog and stays in the current scene; on success, it
            // switches scenes.
            downloader.Download(0, requirements, (succeeded, exp) => {
                loadingAnim.Dismiss();
                if (!succeeded) {
                    // エラーダイアログを出す
                    LSShowDialog.ShowErrorDialogFromLocalizeKey("CommonErrorDialogTitle", "CommonErrorDialogMessage", true, false);
                    return;
                }
                LSGameManager.Instance.SwitchScene(id, true);
            });
        } else {
            LSGameManager.Instance.SwitchScene(id, true);
        }
    }

    public scenes_id id;    // 移動先のシーンID

    public bool downloadAssetBundle;
}
