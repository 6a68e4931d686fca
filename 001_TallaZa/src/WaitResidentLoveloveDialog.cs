/*
 * Opens a localized simple confirm dialog and, as a coroutine, yields one frame at a time until
 * the dialog's OnClose handler sets a local flag.
 */
using System.Collections;

namespace TallaZa.Data.ModLib
{
	/// <summary>
	/// 住人どうしのラブラブイベントの最後に出すダイアログ。開いて、閉じられるまで待つ (コルーチンで yield する)。
	/// </summary>
	public class WaitResidentLoveloveDialog
	{
		/// <summary>
		/// ダイアログを開き、閉じられるまで待つ。開けなければすぐに終わる。
		/// </summary>
		public IEnumerator OpenAndWaitForClosed()
		{
			bool closed = false;
			var dialog = SE9UIManager.CreateWindow<LSConfirmDialog>(string.Empty, true);
			dialog.SetDialogType(ConfirmDialogType.Simple);
			dialog.SetTitle(Localization.instance.Get("ResidentEvent_LoveloveTitle"));
			dialog.SetMessage(Localization.instance.Get("ResidentEvent_LoveloveMessage"));
			dialog.OnClose += () => closed = true;

			// A false result from ShowWindow ends the coroutine at once instead of waiting on
			// closed.
			if (!SE9UIManager.ShowWindow(dialog, false, true)) {
				yield break;
			}
			while (!closed) {
				yield return null;
			}
		}
	}
}
