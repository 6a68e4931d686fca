/*
 * Listens for asset bundle load failures and handles only the corrupted-file case: it deletes the
 * file and asks the player to reset. Initialize subscribes to the manager's load-error event and
 * OnDestroy unsubscribes. The handling flag allows only one reset dialog at a time.
 */
using System.IO;
using EVVEVEX;
using UnityEngine;

public class LSAssetBundleLoadErrorHandler : SE9Singleton<LSAssetBundleLoadErrorHandler>
{
    public const string RESET_FOR_CORRUPTED_FILE_TITLE = "AssetBundleError_ResetForCorruptedFileTitle";
    public const string RESET_FOR_CORRUPTED_FILE_MESSAGE = "AssetBundleError_ResetForCorruptedFileMessage";

    private bool handling;

    public void Initialize()
    {
        SE9AssetBundleManager.OnLoadError += this.OnAssetBundleLoadError;
    }

    private void OnAssetBundleLoadError(SE9AssetBundleError error)
    {
        // Other error codes are ignored here.
        if (error.AssetBundleErrorCode == SE9AssetBundleErrorCode.AssetBundleFileCorrupted)
        {
            this.HandleErrorAssetBundleFileCorrupted(error);
        }
    }

    private void HandleErrorAssetBundleFileCorrupted(SE9AssetBundleError error)
    {
        string filePath = error.AssetBundleFilePath;
        // Deletion happens before the handling check, so every reported corrupted file is removed
        // even while a dialog is already open.
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }

        if (this.handling)
        {
            return;
        }

        this.handling = true;

        var gameManager = LSGameManager.Instance;
        var options = new LSShowDialog.DialogOptions
        {
            UseHelpButton = true,
            UseOverlapLayer = true,
            UseSysFontIfNotFontLoaded = true,
            Error = "AssetBundle file corrupted: " + filePath,
        };
        LSShowDialog.ShowErrorDialogFromLocalizeKey(
            RESET_FOR_CORRUPTED_FILE_TITLE,
            RESET_FOR_CORRUPTED_FILE_MESSAGE,
            null,
            () =>
            {
                gameManager
                .ResetGame(
                    deleteSaveData: true
                );

                // Cleared only after the dialog has closed and the game has been reset with its
                // save data deleted.
                this.handling = false;
            },
            options
        );
    }

    private void OnDestroy()
    {
        SE9AssetBundleManager.OnLoadError -= this.OnAssetBundleLoadError;
    }
}
