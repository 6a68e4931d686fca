/*
 * Lets the player pick a meal from a list and give it to a pet. Each time the dialog opens,
 * PanelSetting builds the list for the current TargetPetVisitItem. Picking an entry calls
 * ShowItemDetail, which stores the meal, fills the labels and sprite, and shows the give button.
 * OnGiveButtonClick blocks the input area with a mask and, for an egg or larva, may stop with a
 * warning. Otherwise it opens a confirm dialog that leads to GiveMeal, or a marble exchange wizard
 * when the player holds too few items. Close clears the target again, so SetTargetPetVisitItem
 * must be called before each show that needs it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// ペット パレットからのごはんあげるダイアログ
/// </summary>
public class LSPetGiveMealDialog : SE9UIDialog
{
	/// <summary>
	/// Prefab name handed to LoadListViewItem when the list view is built in PanelSetting.
	/// </summary>
	private const string LIST_VIEW_ITEM_NAME = "LSPetGiveMealListViewItem";

	/// <summary>
	/// ペットパラメータの最大値になっていないかのエラーダイアログタイトル
	/// </summary>
	private const string PET_PARAM_MAX_ERROR_TITLE = "Pet_Param_Max_Error_Title";

	/// <summary>
	/// ペットパラメータの最大値になっていないかのエラーダイアログメッセージ
	/// </summary>
	private const string PET_PARAM_MAX_ERROR_MESSAGE = "Pet_Param_Max_Error_Message";
	
	/// <summary>
	/// ペットパラメータの最大値になっていないかのエラーダイアログメッセージ
	/// 元気が最大値になっている時に表示されるメッセージ
	/// </summary>
	private const string PET_PARAM_MAX_ERROR_ENERGY_MAX_MESSAGE = "Pet_Param_Max_Error_Energy_Max_Message";
	
	/// <summary>
	/// ペットパラメータの最大値になっていないかのエラーダイアログメッセージ
	/// 元気が最小の時にでご飯をあげると減らなくなるので、レベルチェックを行い0程度ならご飯をあげさせない
	/// </summary>
	private const string PET_PARAM_MAX_ERROR_ENERGY_MIN_MESSAGE = "Pet_Param_Max_Error_Energy_Min_Message";
	
	/// <summary>
	/// 「○ を %d 個 あげますか？」
	/// </summary>
	private const string PET_MEAL_MESSAGE = "Pet_Meal_Message";
	
	/// <summary>
	/// ボタン表示
	/// あげる
	/// </summary>
	private const string PET_MEAL_AGERU = "Pet_Meal_Ageru";
	
	/// <summary>
	/// アイテム交換ダイアログのタイトル
	/// </summary>
	private const string PET_MEAL_ITEM_TOKOUKAN = "Pet_Meal_ItemToKoukan";
	
	/// <summary>
	/// 「%s を 他に　もう %d 個 あげますか？」
	/// </summary>
	private const string PET_MEAL_KOUKANSURU = "Pet_Meal_KoukanSuru";

	/// <summary>
	/// 回転可能な領域のコンポーネント(アバター一覧)
	/// </summary>
	public Transform draggableTopLeft;

	/// <summary>
	/// 回転可能な領域のコンポーネント (アバター一覧)
	/// </summary>
	public Transform draggableBottomRight;

	/// <summary>
	/// 所持数ラベル
	/// </summary>
	public LSUILabel numberLabel;

	/// <summary>
	/// アイテム名ラベル
	/// </summary>
	public LSUILabel itemNameLabel;

	/// <summary>
	/// アイテム画像
	/// </summary>
	public UISprite itemSprite;

	/// <summary>
	/// あげるボタン
	/// </summary>
	public GameObject giveButton;

	private LSPetGiveMealListViewItem selectedListViewItem;

	/// <summary>
	/// CloseOverlapコンポーネント
	/// </summary>
	[SerializeField]
	private LSCloseOverlap closeOverlap;

	/// <summary>
	/// 親子関係の子どもの時に利用するプロパティ = trueのとき
	/// </summary>
	public bool IsEggOrLarva { get; set; }

	/// <summary>
	/// 選択しているアイテムのMaster
	/// </summary>
	public Item SelectMasterItem { get; private set; }

	/// <summary>
	/// ターゲットのPetVisitアイテム。これがnullでない場合、あげる相手は人→ペットになる
	/// </summary>
	public PlayerPetVisit TargetPetVisitItem { get; private set; }

	/// <summary>
	/// LSPetGiveMealDialog
	/// </summary>
	public static LSPetGiveMealDialog Instance{ get; private set; }

	/// <summary>
	/// Written by ShowItemDetail and read by UpdateLabel and OnGiveButtonClick; when null, the
	/// click handler returns at once.
	/// </summary>
	public PetMeal SelectedPetMealTableItem { get; private set; }

	/// <summary>
	/// Instance points at the newest awakened dialog. PanelReset runs here so the labels start
	/// empty and the give button starts hidden.
	/// </summary>
	protected override void Awake () {
		base.Awake ();
		Instance = this;
		PanelReset();
	}

	// Reset to its initial state
	public override void Reset() {
		base.Reset ();
	}
	/// <summary>
	/// Shows a dialog with a fade-in animation.
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator OnShow() {
	    // The list is built and shown before the base fade-in runs.
	    yield return StartCoroutine(PanelSetting());
		yield return StartCoroutine (base.OnShow ());
	}

	/// <summary>
	/// PanelReset runs after the base close, so the selection and the target pet visit are cleared
	/// for the next show.
	/// </summary>
	public override void Close() {
		base.Close();
		PanelReset ();
	}

	/// <summary>
	/// パネルリセット
	/// </summary>
	void PanelReset() {
		numberLabel.text = string.Empty;
		itemNameLabel.text = string.Empty;
		SelectMasterItem = null;
		// ターゲットのPetVisitアイテムをnullに
		TargetPetVisitItem = null;

		// 初期のときは、非表示にする
		giveButton.SetActive(false);
	}

	/// <summary>
	/// パネルセッティング
	/// </summary>
	private IEnumerator PanelSetting() {
		// The list view is created one frame after OnShow starts.
		yield return null;
		LSPetGiveMealListView listView = SE9UIManager.CreateListView<LSPetGiveMealListView> ();
		listView.TopLeft = draggableTopLeft;
		listView.BottomRight = draggableBottomRight;
		listView.LoadListViewItem (LIST_VIEW_ITEM_NAME);

		// ターゲットPetVisitアイテムのペットアクションをチェック。リストに表示させるのはここから取得される。
		listView.CheckPetAction(TargetPetVisitItem);
		// あげるボタン追加
		listView.AddItem();

		// The list is registered as the related list view before ShowRelational displays it
		// alongside the dialog.
		relationalListView = listView;
		ShowRelational();
	}

	/// <summary>
	/// 料理を与える対象となるペットを外部から設定
	/// 必須ではないのでいつでも外から行える
	/// </summary>
	public void SetTargetPetVisitItem(PlayerPetVisit targetPetVisitItem = null) {
		// The argument defaults to null, so calling this with no argument clears the target. A
		// null target sends GiveMeal down the local branches.
		TargetPetVisitItem = targetPetVisitItem;
	}
	
	/// <summary>
	/// 詳細を表示させる
	/// </summary>
	public void ShowItemDetail(PetMeal mealItem = null) {
		// The selection is stored even when it is null, and a null selection only hides the give
		// button. If the master item lookup then fails, the method returns with the meal stored
		// but the labels, sprite and button left unchanged.
		SelectedPetMealTableItem = mealItem;
		if(mealItem != null) {
			// Item情報生成
			SelectMasterItem = LSGameManager.GameContext.Items.Get(mealItem.ItemId);	// マスターから情報を取得する

			// Nullなら何かのエラー
			if (SelectMasterItem == null) {
				return;
			}
			UpdateLabel();
			
			// アイテム画像設定.
			if (SelectMasterItem.Sprite != null)
			{
				itemSprite.atlas = SelectMasterItem.Sprite.Atlas;
				itemSprite.spriteName = SelectMasterItem.Sprite.Name;
				itemSprite.alpha = 1f;
				itemSprite.MakePixelPerfect();
			}

			giveButton.SetActive(true);
		}
		else {
			giveButton.SetActive(false);
		}
	}

	/// <summary>
	/// ラベルの更新
	/// </summary>
	private void UpdateLabel() {
		// 所持個数を取ってくる
		int possessionItemNum = LSGameManager.GameContext.Street.PlayerItems.GetQuantityOfPlayerItems(SelectedPetMealTableItem.ItemId);
		itemNameLabel.text = SelectMasterItem.Name;
		// Shows held count over required count. For example, holding 1 when the meal needs 3 gives
		// "1/3".
		numberLabel.text = possessionItemNum.ToString() + "/" + SelectedPetMealTableItem.ItemQuantity;
	}

	/// <summary>
	/// Petへご飯をあげた時の処理
	/// </summary>
	/// <param name="mealTableItem">唯一の引数には、mealTableの物が入る</param>
	private void GiveMeal(PetMeal mealTableItem) {
		// アイテム数取得
		int itemId = mealTableItem.ItemId;
		// The ID and quantity are copied into locals so the API callback decrements the same
		// values that were sent.
		int quantity = mealTableItem.ItemQuantity;
		
		// 選択しているペットがいる場合はPlayer→Playerじゃなく、Player→ペットの操作になる
		if (TargetPetVisitItem != null) {
			// Feeds another player's pet through the server. The local item count is only
			// decremented after the call reports success. On failure the dialog stays open and a
			// common error dialog is shown.
			APISingletonModel<FeedOtherPetAPI>.Instance.Call(TargetPetVisitItem, mealTableItem, (bool result) => {
				if (result) {
					// ローカルのプレイヤーアイテムを減らす
					LSGameManager.GameContext.Street.PlayerItems.DecrementItem(itemId, quantity, PlayerHadItemUsedType.Other);
					UpdateLabel();
					Close();
					
					// プレイヤーアクティビティにLogを送る
					LSGameManager.GameContext.Street.PlayerActivities.GiveMeal(itemId);

					// Petへ料理を与える
					LSPetAsobuPanel.Instance.SendMessage("StartGiveMealAnimation", mealTableItem.ItemId);
				}
				else {
					LSShowDialog.ShowErrorDialogFromLocalizeKey("CommonErrorDialogTitle", "CommonErrorDialogMessage", false, false);
				}
			});
		}
		// 今選択しているペットが卵か子ども段階の時は、親子関係の料理になります。
		// ローカルで実装しているのはこれ
		else if (IsEggOrLarva) {
			// Exceptions from the lookup or the follow-up calls are only logged as warnings. If
			// that happens partway, the items may already be decremented.
			try {
				// 料理に登録されているペットパラメータ設定を取得します
				List<PetMealParameter> petMealParameters = LSGameManager.GameContext.PetMealParameters
					.Where(x => x.PetMealId == mealTableItem.Id)
					.ToList();
				
				// A meal with no parameter rows for this meal ID does nothing at all: no items are
				// taken and the dialog stays open.
				if(petMealParameters.Count > 0) {
					// ローカルのプレイヤーアイテムを減らす
					LSGameManager.GameContext.Street.PlayerItems.DecrementItem(mealTableItem.ItemId, mealTableItem.ItemQuantity, PlayerHadItemUsedType.Other);
					UpdateLabel();
					Close();
					
					// プレイヤーアクティビティにLogを送る
					LSGameManager.GameContext.Street.PlayerActivities.GiveMeal(itemId);
					
					// たべられる料理の時だけ表示する
					LSPetRenkinPanel.Instance.ParameterRiseInMeal(itemId, petMealParameters);
				}
			}
			catch(Exception e) {
				Debug.LogWarning(e);
			}
			
		}
		// 対象が成体のとき
		else if (!IsEggOrLarva) {
			LSGameManager.GameContext.Street.PlayerItems.DecrementItem(itemId, quantity, PlayerHadItemUsedType.Other);
			UpdateLabel();
			Close();
			
			// プレイヤーアクティビティにLogを送る
			LSGameManager.GameContext.Street.PlayerActivities.GiveMeal(itemId);

			// Petへ料理を与える
			LSPetAsobuPanel.Instance.SendMessage("StartGiveMealAnimation", mealTableItem.ItemId);
		}
	}

	/// <summary>
	/// あげるボタンのクリックイベント
	/// </summary>
	private void OnGiveButtonClick() {

		// 選択している料理アイテムがnullの場合は処理を行わない
		if(SelectedPetMealTableItem == null) {
			return;
		}
		// The mask blocks input while a follow-up dialog or wizard is open. Each path below hides
		// it again in that dialog's close or finish handler.
		closeOverlap.ShowMask();
		Localization loc = Localization.instance;
		// MealTableアイテム取得
		PetMeal mealTableItem = SelectedPetMealTableItem;
		SelectMasterItem = LSGameManager.GameContext.Items.Get(mealTableItem.ItemId);	// マスターから情報を取得する

		// お料理パラメータをチェック メッセージバー
		string errorMessage = string.Empty;
		// 卵か子ども状態の時のみ
		if(IsEggOrLarva)
		{
			// The warning flag stays true only if the loop never reaches a usable parameter. It
			// reaches the break only on a rising parameter below the level maximum, or a falling
			// parameter with level above zero or experience above zero. Parameters whose rise
			// value is null or zero are skipped.
			PetManager pm = SE9Singleton<PetManager>.Instance;
			// 料理のパラメータチェック状態
			bool mealParameterFlag = true;

			// 料理に登録されているペットパラメータ設定を取得します
			List<PetMealParameter> petMealParameters = LSGameManager.GameContext.PetMealParameters
				.Where(x => x.PetMealId == mealTableItem.Id)
				.ToList();

			// 料理に割り当てられているペットパラメータの設定を確認して
			for (int i = 0; i < petMealParameters.Count; i++)
			{
				// 料理のパラメータ値上昇の場合
				if (petMealParameters [i].ParameterRiseValue != null && petMealParameters [i].ParameterRiseValue > 0)
				{
					// ペットパラメータが最大値かどうかをチェックします

					// 最大値になっている場合
					if (pm.GetParameterLevel((int) petMealParameters [i].PetParameterId) >= pm.PET_PARAMETER_LEVEL_MAX)
					{
						// Each blocked parameter adds its own formatted message, and the loop
						// continues to the next one. For example, rise at max, then fall at level
						// 0 with 0 experience, gives two messages and the warning. Rise at max,
						// then fall at level 2, leaves the loop at the second parameter and
						// feeding goes ahead.
						errorMessage += string.Format(loc.Get(PET_PARAM_MAX_ERROR_ENERGY_MAX_MESSAGE), pm.GetParameterName((int)petMealParameters [i].PetParameterId));
						continue;
					}

					// エラーが何か一つでもあったらメッセージ表示はしない。上昇系(ご飯の場合は「元気」)が、最大値でない場合はエラーを出さない
					mealParameterFlag = false;
					break;
				}
				// 料理のパラメータ値減少の場合
				else if (petMealParameters [i].ParameterRiseValue != null && petMealParameters [i].ParameterRiseValue < 0) {
					// レベル0の時
					if (pm.GetParameterLevel((int) petMealParameters [i].PetParameterId) <= 0)
					{
						// 経験値も0の時
						if (pm.GetExperienceValue((int) petMealParameters [i].PetParameterId) <= 0)
						{
							// メッセージ作成
							errorMessage += string.Format(loc.Get(PET_PARAM_MAX_ERROR_ENERGY_MIN_MESSAGE), pm.GetParameterName((int) petMealParameters [i].PetParameterId));
							continue;
						}
					}

					mealParameterFlag = false;
					break;
				}
			}
			
			// エラーフラグ
			if(mealParameterFlag) {
				// The general message is appended after any per-parameter messages. This also
				// happens when the meal has no parameters with a non-zero rise.
				errorMessage += loc.Get(PET_PARAM_MAX_ERROR_MESSAGE);
						
				// 警告ダイアログを表示
				LSConfirmDialogOverlap dialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>();
				dialog.SetTitle(loc.Get(PET_PARAM_MAX_ERROR_TITLE));
				dialog.SetMessage(errorMessage);
				dialog.SetDialogType(ConfirmDialogType.Simple);
				dialog.OnClose += () => {
					closeOverlap.HideMask();
				};
				dialog.Show();
				return;
			}
		}
		
		// Item情報生成
		if (SelectMasterItem != null) {

			// 所持個数を取ってくる					
			int possessionItemNum = LSGameManager.GameContext.Street.PlayerItems.GetQuantityOfPlayerItems(mealTableItem.ItemId);
				
			// Itemマスタから取得したのは、メッセージ表示に利用する。
			Item itemMaster = LSGameManager.GameContext.Items.Get(mealTableItem.ItemId);
			// 所持個数が設定されている数以上のときはダイアログを表示する。足りない時は、マーブル交換を行う
			if (possessionItemNum >= mealTableItem.ItemQuantity) {
				// ご飯をあげるダイアログ表示
				LSConfirmDialogOverlap dialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>();
				dialog.SetTitle(Localization.instance.Get(PET_MEAL_AGERU));
				dialog.SetMessage(string.Format(Localization.instance.Get(PET_MEAL_MESSAGE), itemMaster.Name, mealTableItem.ItemQuantity));
				// The OK handler captures this meal instead of rereading the selection when it
				// runs.
				dialog.OnOkClick = (GameObject _) => {
					GiveMeal(mealTableItem);
				};
				dialog.OnClose = () => {
					closeOverlap.HideMask();
				};
				dialog.Show();
			}
			else {
				// 不足分個数計算
				int defectivePossessionItemNum = mealTableItem.ItemQuantity - possessionItemNum;
				// 不足の分のマーブル数を取ってくる
				int numMarblesToExchange = mealTableItem.GetNumMarblesToExchange(defectivePossessionItemNum);
				// マーブル消費
				var gameContext  = LSGameManager.GameContext;
				var wizard = new LSMarbleConsumptionWizard(Localization.instance.Get(PET_MEAL_ITEM_TOKOUKAN), 
					string.Format(Localization.instance.Get(PET_MEAL_KOUKANSURU), itemMaster.Name, "[MARBLE]", numMarblesToExchange),
					new LSMarbleItemExchangeAction(context: gameContext,
				    	removedMarbles: numMarblesToExchange,
						item: itemMaster,
				    	quantity: defectivePossessionItemNum,
				    	purposeType: LSMarbleItemExchangeActionPurposeType.GetMealItem,
				    	purposeParameter: 0
					));
				// The wizard exchanges marbles only for the shortfall. The held items plus the
				// exchanged ones then cover the meal; feeding is not started from here.
				wizard.Start();
				// Going to the marble shop closes the shown renkin panel, or the asobu panel if no
				// renkin panel is shown, and then this dialog.
				wizard.OnWentToMarbleShop += _ => {
					LSPetRenkinPanel renkinPanel = SE9UIManager.GetShownWindow<LSPetRenkinPanel>();
					// マーブル屋へ行く前に、現在開いているパネルを閉じる
					if (renkinPanel != null) {
						renkinPanel.Close();
					} else {
						LSPetAsobuPanel asobuPanel = SE9UIManager.GetShownWindow<LSPetAsobuPanel>();
						if(asobuPanel != null){
							asobuPanel.Close();
						}
					}
					
					// 1つ目のダイアログを閉じる
					Close();
				};

				// マーブル消費完了後に呼び出される処理
				wizard.OnMarbleConsumed += _ => {
					// ラベルの更新
					UpdateLabel();
					
				};
				// The mask is lifted when the wizard finishes, whatever its outcome.
				wizard.OnFinished += _ => {
					closeOverlap.HideMask();
				};
			}
		}
	}
}
