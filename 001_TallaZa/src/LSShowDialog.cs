/*
 * Builds modal error dialogs through SE9UIManager. Every ShowErrorDialog and
 * ShowErrorDialogFromLocalizeKey overload ends in the one taking DialogOptions, which creates
 * either an overlap-layer or a normal confirm dialog, sets its type, texts, callbacks and optional
 * error details, then shows it. The FromLocalizeKey overloads first turn keys into text via
 * Localization.instance.Get, and the coroutine variant waits until the dialog's close callback
 * runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Diagnostics;
using System.Linq;

public class LSShowDialog : MonoBehaviour
{
	/// <summary>
	/// These are localization keys, not display text; the maintenance dialogs pass them to the
	/// FromLocalizeKey overloads, which resolve them with Localization.instance.Get.
	/// </summary>
	public const string TEXT_OK_BUTTON = "OKButton";
    public const string TEXT_CANCEL_BUTTON = "CancelButton";
    public const string TEXT_NEXT_BUTTON = "NextButton";
    public const string TEXT_BACK_BUTTON = "BackButton";
    public const string ERROR_TITLE_COMMON = "CommonErrorDialogTitle";				
	public const string ERROR_MESSAGE_COMMON = "CommonErrorDialogMessage";
	public const string ERROR_MESSAGE_API_CONNECTION_FAILED = "ApiAccessErrorMessageConnectionFailed";
	public const string ERROR_MESSAGE_API_DUPLICATE_LOGIN = "ApiAccessErrorMessageDuplicateLogin";
	public const string ERROR_MESSAGE_API_SERVER_ERROR = "ApiAccessErrorMessageServerError";
	public const string ERROR_MESSAGE_API_INVALID_DATETIME = "ApiAccessErrorMessageInvalidDateTime";
	public const string ERROR_MESSAGE_DETECTED_CRACKING = "LineLoginErrorDetectedCracking";
	public const string ERROR_MESSAGE_EXIST_SNO = "LineLoginErrorExistSno";
	public const string ERROR_MESSAGE_NOT_FOUND_ACCOUNT = "LineLoginErrorCannotFoundAccount";
	public const string ERROR_MESSAGE_ACCOUNT_BAN = "LineLoginErrorIdWasBanned";
	public const string ERROR_MESSAGE_AUTH_DATA_FAIL = "LineLoginErrorWriteAuthDataFail";
	public const string ERROR_MESSAGE_EXIST_AUTH_DATA = "LineLoginErrorExistAuthData";
	public const string ERROR_MESSAGE_GOTO_FRIEND_STREET = "ErrorGotoFriendStreet";
	public const string ERROR_MESSAGE_LOADING_NOTICE_FAILED = "ErrorLoadingNoticeFailed";
	public const string ERROR_TITLE_PREMIUM_GACHA_REQUIRED_DATA_NOT_DOWNLOADED = "PremiumGachaRequiredDataNotDownloadedTitle";
	public const string ERROR_MESSAGE_PREMIUM_GACHA_REQUIRED_DATA_NOT_DOWNLOADED = "PremiumGachaRequiredDataNotDownloadedMessage";
	public const string ERROR_TITLE_ITEMS_PANEL_NO_ITEMS_TITLE = "ItemsPanelNoItemsTitle";
	public const string ERROR_TITLE_ITEMS_PANEL_NO_ITEMS_MESSAGE = "ItemsPanelNoItemsMessage";
	public const string ERROR_MESSAGE_PAYMENT_CONFIRM_ORDER_FAIL  = "ErrorPaymentConfilmOrderFail";
	public const string ERROR_MESSAGE_PAYMENT_MARBLES_REACH_LIMIT = "ErrorPaymentMarblesReachLimit";
	public const string ERROR_MESSAGE_COIN_EXCHANGE_COINS_REACH_LIMIT = "ErrorCoinExchangeCoinsReachLimit";
	
	public const string ERROR_TITLE_SAVE_DATA_CORRUPTED = "SaveDataCorruptedTitle";
	public const string ERROR_MESSAGE_SAVE_DATA_CORRUPTED = "SaveDataCorruptedMessage";
	public const string ERROR_MESSAGE_MARBLE_ACTION_REQUEST_FAILED_AND_FORCE_RESET = "MarbleActionErrorRequestFailedAndForceReset";
	
	public const string SERVER_MAINTENANCE_DIALOG_TITLE = "ServerMaintenanceErrorTitle";
	public const string LINE_MAINTENANCE_MESSAGE        = "LineServerMaintenanceError";
	public const string LSAPISERVER_MAINTENANCE_MESSAGE = "LSAPIServerMaintenanceError";

	public const string ERROR_HARAPEKO_LOADING_FAILED_TITLE = "HarapekoLoadingFailedTitle";
	public const string ERROR_HARAPEKO_LOADING_FAILED_MESSAGE = "HarapekoLoadingFailedMessage";

	public const string ERROR_DISK_IO_TITLE = "Error_DiskIOWriteTitle";
	public const string ERROR_DISK_IO_MESSAGE = "Error_DiskIOWriteMessage";
	public const string ERROR_SQLITE_WHILE_STARTING_TITLE = "Error_SQLiteWhileStartingTitle";
	public const string ERROR_SQLITE_WHILE_STARTING_MESSAGE = "Error_SQLiteWhileStartingMessage";
	public const string ERROR_UNKNOWN_TITLE = "Error_UnknownTitle";
	public const string ERROR_UNKNOWN_MESSAGE = "Error_UnknownMessage";


	/// <summary>
	/// Settings for the options-based ShowErrorDialog; a null options argument is replaced by a
	/// fresh instance with these defaults.
	/// </summary>
	public class DialogOptions
	{
		public DialogOptions()
		{
			// Defaults: normal layer, no help button, no system font fallback, centred text and
			// stocking allowed; Error stays null.
			UseOverlapLayer = false;
			UseHelpButton = false;
			UseSysFontIfNotFontLoaded = false;
			Alignment = TextAlignment.Center;
            AllowStock = true;
		}

		public bool UseOverlapLayer { get; set; }

		public bool UseHelpButton { get; set; }

		public bool UseSysFontIfNotFontLoaded { get; set; }
		
		public TextAlignment Alignment { get; set; }

        public bool AllowStock { get; set; }

		/// <summary>
		/// Detail text passed to SetError together with a stack trace; it is only read when
		/// UseHelpButton is true.
		/// </summary>
		public string Error { get; set; }
	}


	public static void ShowErrorDialog(string dialogTitle, string dialogMessage, bool useHelpButton = false, bool useSysFontIfNotNotLoaded = false, bool allowStock = true)
	{
		// Discards the returned window; callers that need it use another overload.
		ShowErrorDialog(dialogTitle, dialogMessage, null, null, false, useHelpButton, useSysFontIfNotNotLoaded, allowStock);
	}


	/// <summary>
	/// Convenience overload without callbacks; returns the shown window.
	/// </summary>
	public static SE9UIWindow ShowErrorDialog(string dialogTitle, string dialogMessage, DialogOptions options)
	{
		return ShowErrorDialog(dialogTitle, dialogMessage, null, null, options);
	}


	/// <summary>
	/// ダイアログを表示する
	/// </summary>
	/// <returns>表示されたダイアログ</returns>
	public static SE9UIWindow ShowErrorDialog(string dialogTitle, string dialogMessage, Action onOkClick, Action onCloseAction, DialogOptions options)
	{
		// Null options are allowed and mean all defaults.
		options = options ?? new DialogOptions();
		// The help button selects the LayerTypeX2 layout; otherwise LayerType2 is used.
		var type = options.UseHelpButton ? ConfirmDialogType.LayerTypeX2 : ConfirmDialogType.LayerType2;

		if (options.UseOverlapLayer) {
			var lsConfirmDialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap> (string.Empty, true);
			lsConfirmDialog.SetDialogType (type);
			lsConfirmDialog.SetTitle (dialogTitle);
			lsConfirmDialog.SetMessage (dialogMessage);
			if (onOkClick != null) {
				// The dialog's handler takes one argument, which is ignored so that a
				// parameterless Action can be used.
				lsConfirmDialog.OnOkClick = _ => onOkClick ();
			}
			// Assigned even when null, replacing any handler the window had.
			lsConfirmDialog.OnClose = onCloseAction;
			if (options.UseHelpButton) {
				// The stack trace is captured here, so it shows the call path that led to showing
				// the dialog.
				lsConfirmDialog.SetError (options.Error, GetStackTrace ());
			}
			// The overlap branch does not apply Alignment or the system font option; only the
			// normal branch below does.
			SE9UIManager.ShowWindow (lsConfirmDialog, false, options.AllowStock);
			return lsConfirmDialog;
		}
		else
		{
			var lsConfirmDialog = SE9UIManager.CreateWindow<LSConfirmDialog> (string.Empty, true);
			if (options.UseSysFontIfNotFontLoaded)
			{
				lsConfirmDialog.UseSysFontIfFontNotLoaded ();
			}
			lsConfirmDialog.SetDialogType (type);
			lsConfirmDialog.SetTitle (dialogTitle);
			lsConfirmDialog.SetMessage (dialogMessage);
			if (onOkClick != null) {
				lsConfirmDialog.OnOkClick = _ => onOkClick ();
			}
			lsConfirmDialog.OnClose = onCloseAction;
			if (options.UseHelpButton) {
				lsConfirmDialog.SetError (options.Error, GetStackTrace ());
			}
			lsConfirmDialog.Alignment = options.Alignment;
			// Both branches pass false as the second argument and let AllowStock decide the third.
			SE9UIManager.ShowWindow (lsConfirmDialog, false, options.AllowStock);
			return lsConfirmDialog;
		}
	}

	public static SE9UIWindow ShowErrorDialog(string dialogTitle, string dialogMessage, Action onOkClick, Action onCloseAction, bool isOverlap = false, bool useHelpButton = false, bool useSysFontIfFontNotLoaded= false, bool allowStock = true)
	{
		// Maps the flag arguments onto DialogOptions; Alignment and Error keep their defaults.
		var opt = new DialogOptions();
		opt.UseOverlapLayer = isOverlap;
		opt.UseHelpButton = useHelpButton;
		opt.UseSysFontIfNotFontLoaded = useSysFontIfFontNotLoaded;
		opt.AllowStock = allowStock;

		return ShowErrorDialog(dialogTitle, dialogMessage, onOkClick, onCloseAction, opt);
	}

	/// <summary>
	/// Form with no OK or close callbacks.
	/// </summary>
	public static void ShowErrorDialogFromLocalizeKey(string localizeKeyForTitle, string localizeKeyForMessage, bool isOverlap = false, bool useHelpButton = false)
	{
		ShowErrorDialogFromLocalizeKey(localizeKeyForTitle, localizeKeyForMessage, null, null, isOverlap, useHelpButton);
	}

	public static System.Collections.IEnumerator ShowErrorDialogAndWaitFromLocalizeKey(string localizeKeyForTitle, string localizeKeyForMessage, bool isOverlap = false, bool useHelpButton = false, bool useSysFont = false)
	{
		var done = false;
		// Only the close callback sets done; the OK callback is null.
		ShowErrorDialogFromLocalizeKey(localizeKeyForTitle, localizeKeyForMessage, null, () => done = true, isOverlap, useHelpButton, useSysFont);
		// Yields one frame at a time, so a coroutine caller resumes the frame after the dialog
		// closes; if it never closes, the loop never ends.
		while(!done)
		{
			yield return null;
		}
	}
	
	public static void ShowErrorDialogFromLocalizeKey(string localizeKeyForTitle, string localizeKeyForMessage, Action onOkClick, Action onCloseAction, bool isOverlap = false, bool useHelpButton = false, bool useSysFont = false)
	{
		// Keys are resolved now, in the current language; allowStock is fixed to true on this
		// path.
		ShowErrorDialog(Localization.instance.Get(localizeKeyForTitle), Localization.instance.Get(localizeKeyForMessage), onOkClick, onCloseAction, isOverlap, useHelpButton, useSysFont, true);
	}

	public static void ShowErrorDialogFromLocalizeKey(string localizeKeyForTitle, string localizeKeyForMessage, Action onOkClick, Action onCloseAction, DialogOptions options)
	{
		// Unlike the flag overload, this path leaves stocking to options.AllowStock.
		ShowErrorDialog(Localization.instance.Get(localizeKeyForTitle), Localization.instance.Get(localizeKeyForMessage), onOkClick, onCloseAction, options);
	}

	public static void ShowErrorDialogFromLocalizeKey(string localizeKeyForTitle, string localizeKeyForMessage, DialogOptions options)
	{
		ShowErrorDialogFromLocalizeKey(localizeKeyForTitle, localizeKeyForMessage, null, null, options);
	}

	/// <summary>
	/// Returns the current call stack as one frame per line, with file and line info where
	/// StackTrace(true) can supply it.
	/// </summary>
	public static string GetStackTrace()
	{
		try {
			return string.Join ("\n", (new StackTrace (true)).GetFrames ().Select (f => f.ToString ()).ToArray ());
		} catch (Exception e) {
			return "an exception thrown to get stack trace: " + e;
		}
	}
}
