using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// お知らせ画面
/// </summary>
public class LSPetNoticeDialog : SE9UIDialog
{
	/// <summary>
	/// リストビューの上部のコンポーネント
	/// </summary>
	public Transform topLeft;

	/// <summary>
	/// リストビューの下部コンポーネント
	/// </summary>
	public Transform bottomRight;

	/// <summary>
	/// 利用できるリスト
	/// </summary>
	private LSPetNoticeListView listView;

	/// <summary>
	/// Gets a value indicating whether this instance allows duplicates.
	/// </summary>
	/// <value><c>true</c> if allows duplicates; otherwise, <c>false</c>.</value>
	public override bool AllowsDuplicates
	{
		get
		{
			// False keeps a second notice dialog from being opened alongside this one.
			return false;
		}
	}

	/// <summary>
	/// Shows a dialog with a fade-in animation.
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator OnShow() {
		// お知らせの一覧を表示する
		ShowNoticeList();
		
		// ダイアログを表示するアニメーションを再生します
		yield return StartCoroutine (base.OnShow ());
	}

	/// <summary>
	/// Shows a list of notice.
	/// </summary>
	private void ShowNoticeList() {
		// リストビュー
		listView = SE9UIManager.CreateListView<LSPetNoticeListView> ();
		listView.LoadListViewItem ("LSPetNoticeListViewItem");

		List<PetNoticeModel> petNoticeModels = SE9Singleton<PetManager>.Instance.PetNoticeModels;
		// 表示条件を満たすお知らせだけリストビューのアイテムを生成
		foreach (PetNoticeModel petNoticeModel in petNoticeModels)
		{
			// Only notices whose display conditions pass become rows, so an empty list view is
			// possible.
			if (petNoticeModel.IsDisplayConditions()) {
				listView.AddItem(petNoticeModel);
			}
		}
			
		// ダイアログを設定
		foreach (LSPetNoticeListViewItem listItem in listView.Items)
		{
			listItem.ParentDialog = this;
		}
		
		listView.TopLeft = topLeft;
		listView.BottomRight = bottomRight;
		relationalListView = listView;
		ShowRelational ();
	}
	// ダイアログを閉じた時に、未読のお知らせを更新させています
	public override void Close() {
		base.Close();
		// Every visit is marked read after closing, whether or not the player looked at each
		// notice.
		LSGameManager.GameContext.Street.PlayerPetVisits.AllRead();
	}
}
