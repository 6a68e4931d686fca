/*
 * Shows the friends a pet can be sent out to, built from ranking data that arrives asynchronously.
 * ShowFriendList starts a loading animation and requests the ranking. It keeps only friends found
 * in the cached friend list who have a LineProfile and are neither player ID 2 nor the current
 * player. It then adds one list item per friend, each given the player and profile data and a link
 * back to this dialog. A failed request, or an empty result, shows an error dialog and closes the
 * dialog. The loading animation is dismissed on every path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniLinq;

/// <summary>
/// ペットおでかけの、フレンド一覧のダイアログ
/// </summary>
public class LSPetGoToFriendListDialog : SE9UIDialog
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
	/// 選択しているユーザー
	/// </summary>
	private PlayerItem targetPlayerItem;

	/// <summary>
	/// フレンド一覧のリストビュー
	/// </summary>
	private LSFriendListMiniListView listView;

	/// <summary>
	/// 個人のペット情報データセット
	/// </summary>
	/// <value>The target player pet.</value>
	public PlayerPet TargetPlayerPet { get; set; }

	protected override void Awake() {
		base.Awake();
	}

	protected override IEnumerator OnShow() {
		ShowFriendList ();
		// ダイアログを表示するアニメーションを再生します
		yield return StartCoroutine (base.OnShow());
	}

	/// <summary>
	/// Shows the friend list.
	/// </summary>
	private void ShowFriendList() {

		// ロードアニメーション表示
		LoadingAnimationMetaData loadingAnim = LoadingAnimationManager.Instance.ShowWaitingAnimation ();

		// リストビュー
		listView = SE9UIManager.CreateListView<LSFriendListMiniListView> ();
		listView.LoadListViewItem ("LSPetGoToFriendListViewItem");

		// ランキング情報からLine情報とプレイヤ情報を作成
		SE9Singleton<LSRankingManager>.Instance.GetRanking(false, (bool rankingResult, List<GetRankingContainer> rankingList) => {

			// ランキングの取得に失敗
			if (!rankingResult) {
				loadingAnim.Dismiss ();
				// rankingResult is always false here, so the error text passed on is its string
				// form.
				OnLoadingError (rankingResult.ToString ());
				return;
			}

			// ランキング情報からライン友達の情報取得
			List<LSFriend> playerList = new List<LSFriend> ();
			LSFriendHelpManager friendHelpManager = SE9Singleton<LSFriendHelpManager>.Instance;

			foreach (GetRankingContainer container in rankingList) {
				
				// キャッシュされていない場合は何らかのエラーなので取得できなかった時の処理
				LSFriendManager lsFriendManager = SE9Singleton<LSFriendManager>.Instance;
				// If the friend cache is not ready, every container is skipped. The list then ends
				// empty and the no-friends dialog is shown.
				if (!lsFriendManager.Cached) {
					continue;
				}

				// Player情報取得
				var player = lsFriendManager.FindByPlayerIdFromCache(container.player_id);

				// LineProfileがない時とSUPPORTユーザーとプレイヤー自身のデータなら、ユーザーとしない
				if (player == null || player.LineProfile == null || 
				    player.playerId == 2 || player.playerId == LSGameManager.GameContext.Player.Id) {
					continue;
				}

				// プレイヤーの情報を登録
				playerList.Add (player);
			}

			// プレイヤーの情報が0なら表示しない
			if (playerList.Count == 0) {
				// The close is scheduled through CallDelay rather than called directly; the
				// existing comment calls this step required.
				LSShowDialog.ShowErrorDialogFromLocalizeKey("Pet_Odekake_NoFriends_Title", "Pet_Odekake_NoFriends_Message");
				// 0.01秒後にClose処理を実行（これはなくてはならない処理です）
				LSCoroutineExecutor.CallDelay(0.01f, () => {
					// パネルを閉じる
					Close();
				});
				
				// ロード中を解除
				loadingAnim.Dismiss();
				return;
			}

			// 友だちの数だけ繰り返して、リストビューに追加
			if (playerList != null) {
				foreach (LSFriend player in playerList) {
					// プロフィールのパラメータを渡す
					var profileBuilder = new Hashtable();
					// 全Playerデータ
					profileBuilder.Add ("FRIEND_PLAYER_DATA", player);
					// Line情報
					profileBuilder.Add ("LINE_DATA", player.LineProfile);

					// The item receives a Hashtable with the friend under FRIEND_PLAYER_DATA and
					// the profile under LINE_DATA. The item is cast with as, so a different item
					// type would give null here.
					LSPetGoToFriendListViewItem item = listView.AddItem (profileBuilder) as LSPetGoToFriendListViewItem;
					item.ParentDialog = this;
				}
			}

			// The list bounds are set only after all items are added, just before the list is
			// displayed.
			listView.TopLeft = topLeft;
			listView.BottomRight = bottomRight;
			relationalListView = listView;
			ShowRelational ();

			// ロード中を解除
			loadingAnim.Dismiss();
			
		});
		
	}
	
	/// <summary>
	/// ローディングエラー
	/// </summary>
	private void OnLoadingError(string msg) {
		
		// ロードに失敗した時
		SE9Logger.LogError("GetLineFriendsWithPlayGames() failed.. " + msg);
		// エラーダイアログ表示
		LSShowDialog.DialogOptions options = new LSShowDialog.DialogOptions();
		// The error dialog gets a help button and the overlap layer, and carries the failure text.
		options.UseHelpButton = true;
		options.UseOverlapLayer = true;
		options.Error = msg;
		string title = Localization.instance.Get("CommonErrorDialogTitle");
		string message = Localization.instance.Get("CommonErrorDialogMessage");
		LSShowDialog.ShowErrorDialog(title, message, options);
		
		// ダイアログを消す
		Close ();
	}

	/// <summary>
	/// リセット
	/// </summary>
	public override void Reset() {
		// TargetPlayerPet is cleared before the base reset.
		TargetPlayerPet = null;
		base.Reset();
	}
}
