/// <summary>
/// 確認ダイアログのボタン構成。LSConfirmDialog / LSConfirmDialogOverlap が種類ごとにボタンを出し分ける。
/// </summary>
public enum ConfirmDialogType
{
	Normal,			// OK + キャンセル + 閉じる
	Simple,			// OK + 閉じる
	NoCancel,		// OK のみ
	HelpInfomation,	// ヘルプ表示つき
	Continue,		// 続ける
	LayerType2,		// エラーダイアログ (レイヤー2)
	LayerTypeX2,	// エラーダイアログ (レイヤー2, ヘルプボタンつき)
}
