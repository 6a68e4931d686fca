/*
 * Maps the result code of an HSP login failure to a response: a localized error dialog, quitting
 * the application, or calling back at once. Each dialog passes callback as both of its callback
 * arguments, so the caller continues when the dialog finishes. The quit branch never calls it.
 */
using EVVEVEX;
using System;
using UnityEngine;

public static class HandleLineLoginError
{
    public static void HandleError(HSPResult result, Action callback)
    {
        SE9Logger.LogDebug("HSP LINE Login Result Code = " + result.GetCode());
        // The raw result text is attached to each dialog as its error detail, and the help button
        // is shown.
        var dialogOption = new LSShowDialog.DialogOptions { UseHelpButton = true, Error = result.ToString() };

        int hspErrorCode = result.GetCode();
        switch (hspErrorCode)
        {
            case 4097:
            case 4098:
            case 4099:
            case 4100:
            case 4101:
            case 4103:
            case 4108:
            case -2130661376:
            case -2130661375:
            case -2130657280:
            case -2130657279:
            case -2130653184:
            case 61440:
            case 61441:
                // These codes share the generic error message, the same one the default branch
                // uses for unlisted codes.
                LSShowDialog.ShowErrorDialogFromLocalizeKey("CommonErrorDialogTitle", "CommonErrorDialogMessage", callback, callback, dialogOption);
                break;
            case 4107:
                LSShowDialog.ShowErrorDialogFromLocalizeKey("CommonErrorDialogTitle", "LineLoginErrorDetectedCracking", callback, callback, dialogOption);
                break;
            case -2130665471:
                LSShowDialog.ShowErrorDialogFromLocalizeKey("CommonErrorDialogTitle", "LineLoginErrorWriteAuthDataFail", callback, callback, dialogOption);
                break;
            case -2130706430:
                LSShowDialog.ShowErrorDialogFromLocalizeKey("CommonErrorDialogTitle", "LineLoginErrorExistSno", callback, callback, dialogOption);
                break;
            case -2130706427:
                LSShowDialog.ShowErrorDialogFromLocalizeKey("CommonErrorDialogTitle", "LineLoginErrorCannotFoundAccount", callback, callback, dialogOption);
                break;
            case -2130706426:
                LSShowDialog.ShowErrorDialogFromLocalizeKey("CommonErrorDialogTitle", "LineLoginErrorIdWasBanned", callback, callback, dialogOption);
                break;
            case 8196:
            case 8197:
            case 8198:
                // Quits without calling callback, so a caller waiting on it stays pending.
                Application.Quit();
                break;
            case 12289:
                // Shows nothing and continues straight away.
                callback();
                break;
            default:
                LSShowDialog.ShowErrorDialogFromLocalizeKey("CommonErrorDialogTitle", "CommonErrorDialogMessage", callback, callback, dialogOption);
                break;
        }
    }
}
