/*
 * Shows server maintenance notices that clear the screen first and send the game back to its start
 * whichever way the dialog is dismissed.
 */
using UnityEngine;

public class LSShowMaintenanceDialog : LSShowDialog 
{
    public static void ShowLINEMaintenanceDialog()
    {
		ShowMaintenanceDialog(SERVER_MAINTENANCE_DIALOG_TITLE, LINE_MAINTENANCE_MESSAGE);
    }

    public static void ShowLSServerMaintenanceDialog()
    {
		ShowMaintenanceDialog(SERVER_MAINTENANCE_DIALOG_TITLE, LSAPISERVER_MAINTENANCE_MESSAGE);
    }

    static void ShowMaintenanceDialog(string localizeKeyForTitle, string localizeKeyForMessage)
    {
        // Closing the current panel, all windows and all list views first leaves the maintenance
        // dialog alone on screen.
        LSPanelController.Instance.DismissCurrent();
        SE9UIManager.DismissAllWindow(true);
        SE9UIManager.DismissAllListView();

		ShowErrorDialogFromLocalizeKey(localizeKeyForTitle, localizeKeyForMessage, GoBackToTopProcess, GoBackToTopProcess);
    }

	static void GoBackToTopProcess()
	{
        //ｾｰﾌﾞﾃﾞｰﾀ保存
        LSGameManager.Instance.SavePlayerData();
        // ゲームを初期化
        LSGameManager.Instance.ResetGame (false, true, false);
    }
}
