/*
 * Shows one workshop recipe row. Start runs the _Start coroutine, which gets the parent panel and
 * controllers through the list view, reads the ItemMaterial from Settings, and fills in the name,
 * the time, the image, the held count and up to three material slots. It then shows either the
 * craft button or the marble exchange, depending on CanGenerateItem and whether the workshop is
 * busy or in reservation mode. Every request button is mapped to its material so a friend request
 * knows which item to ask for. The craft path and the marble path both end in
 * OnItemGenerationStarted, which closes the window, plays a sound and starts the timer.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TallaZa.Data;

/// <summary>
/// ワークショップ素材キット.
/// </summary>
public class LSWorkShopListViewItem : SE9UIListViewItem
{
		// 設定に割り当てるキー : ItemMaterialインスタンス
		public const string SETTINGS_KEY_ITEM_DATA = "ItemData";
		//必要素材を持ってるとき : アイテムにアタッチした背景sprite
		private const string VALID_BACKGROUND_SPRITE_NAME = "item_background_yellow";
		//必要素材を持っていないとき : アイテムにアタッチした背景sprite
		private const string INVALID_BACKGROUND_SPRITE_NAME = "list_background_skyblue";



		//必要素材を持っていないとき : 持っている数のテキスト色
		public Color validTextColor;
		//必要素材を持ってるとき : 持っている数のテキスト色
		public Color invalidTextColor;

		// 製作アイテム名
		public LSUILabel itemNameLabel;
		// 製作時間
		public LSUILabel waitTimeLabel;
		// 製作アイテム画像
		public UISprite craftItemImage;
		//	説明文		
		public LSUILabel descriptionLabel;
		//	製作アイテム 保持数		
		public LSUILabel craftItemCount;
		//	交換に必要なマーブル		
		public LSUILabel marbleCountLabel;
		// 自分で作るボタン（+ 交換する ボタン）をコントロールするオブジェクト
		public GameObject	craftButton;

		//	所持数（N/M）		
		public List<LSUILabel> itemCountLabelList;
		// 素材画像
		public List<UISprite> materialImageList;
		// アイテム枠背景
		public List<UISprite> imageBackgroundList;

		// 素材名
		public List<LSUILabel> materialNameLabelList;
		//	おねだりボタン		
		public List<GameObject> requestButtonList;

		// 制作に使用する素材の情報
		private Dictionary<GameObject,Item>		materialItemsTable;

		// 非アクティヴ制御用背景
		public GameObject inactiveBackground;
		// 非アクティヴ条件
		public LSUILabel inactiveConditionLabel;

		// Controller
		private LSWorkShopController	workShopController;
		private LSPanelWorkShopContent	parentPanel;
		private BuildingController buildingController;


		// 「おねだり」ができないとき
		private string CANNOT_REQUEST_ITEM_DIALOG_TITLE_KEY = "Common_Onedari";
		private string CANNOT_REQUEST_ITEM_DIALOG_MESSAGE_KEY = "WorkShop_OnedariDekinaiyo";

		// Public property
		public ItemMaterial ItemMaterialData { get { return (ItemMaterial)Settings[SETTINGS_KEY_ITEM_DATA]; } }

		// 初期化
		protected override void Start ()
		{
			StartCoroutine (_Start ());
		}
		
		// コルーチンでの初期化
		private IEnumerator _Start ()
		{
			TallaZa.Data.StreetContext context = LSGameManager.GameContext.Street;
			

			// Panel
			this.parentPanel = (LSPanelWorkShopContent)listView.ParentWindow;
			this.workShopController = parentPanel.WorkShopController;


			// Controller
			this.buildingController = this.workShopController.GetComponent (typeof(BuildingController)) as BuildingController;


			// Data
			ItemMaterial craftItemMaterialData = ItemMaterialData;
			Item craftItemData = craftItemMaterialData.Item;


			this.materialItemsTable = new Dictionary<GameObject, Item> ();



			// 作業場
			PlayerBuilding playerBuilding = this.buildingController.PlayerBuildingData;
			// The workshop counts as busy while it is generating or still holds a finished item.
			bool generatingAnotherItem = playerBuilding.IsGeneratingItem () || playerBuilding.HasGenerationCompletedItem (false);


			// Name
			itemNameLabel.text = craftItemData.Name;

			// WaitTime

			int totalWait_time = playerBuilding.GetItemGenerationTime (craftItemMaterialData);
			// The generation time is in seconds and depends on the building.
			string	waitTimeFormattedString = this.GetWaitTimeFormattedString (totalWait_time);
			waitTimeLabel.text = waitTimeFormattedString;
			
			// Image
			craftItemImage.atlas = craftItemData.Sprite.Atlas;
			craftItemImage.spriteName = craftItemData.Sprite.Name;
			craftItemImage.MakePixelPerfect ();

			// Description
			descriptionLabel.text = craftItemMaterialData.Description;

			// Count
			craftItemCount.text = LSGameManager.GameContext.Street.PlayerItems.GetQuantityOfPlayerItems (craftItemData.Id).ToString ();

			// Materials
			PlayerItemSet playerItems = context.PlayerItems;
			
			bool	canBuyMaterialsByMarble;
			int		numMarblesToBuyMaterials;
			PlayerItemSet.ItemMaterialStatus[]	materialStatuses;
			// Besides the overall result, this reports whether missing materials can be bought
			// with marbles, how many marbles that costs, and one status per material; the statuses
			// are read by the same index as materialItems below.
			bool canGenerate = playerItems.CanGenerateItem (craftItemMaterialData, out canBuyMaterialsByMarble, out numMarblesToBuyMaterials, out materialStatuses);

			Item[]	materialItems = craftItemMaterialData.GetMaterials ().Select (x => x.Key).ToArray ();
			
			// There are exactly three slots: a slot with no material has the parent of its count
			// label hidden, and materials beyond the third are not shown.
			for (int index=0; index<3; index++) {
				if (index >= materialItems.Length) {
					GameObject	materialParentObj = itemCountLabelList [index].transform.parent.gameObject;
					materialParentObj.SetActive (false);
				} else {
					Item			materialItem = materialItems [index];
					PlayerItemSet.ItemMaterialStatus	materialStatus = materialStatuses [index];
					
					// 素材名
					materialNameLabelList [index].text = materialItem.Name;
					
					// Count
					itemCountLabelList [index].text = String.Format ("{0}/{1}", materialStatus.CurrentQuantity, materialStatus.RequiredQuantity);
					// A missing material gets the warning colour and sky-blue frame, and its
					// request button is shown so it can be asked for.
					if (!materialStatus.HasEnoughQuantity) {
						this.itemCountLabelList [index].color = this.invalidTextColor;
						this.imageBackgroundList [index].spriteName = INVALID_BACKGROUND_SPRITE_NAME;
						this.requestButtonList [index].gameObject.SetActive (true);
					} else {
						this.itemCountLabelList [index].color = this.validTextColor;
						this.imageBackgroundList [index].spriteName = VALID_BACKGROUND_SPRITE_NAME;
						this.requestButtonList [index].gameObject.SetActive (false);
					}


					// 素材画像
					materialImageList [index].atlas = materialItem.Sprite.Atlas;
					materialImageList [index].spriteName = materialItem.Sprite.Name;
					materialImageList [index].MakePixelPerfect ();
			
					// Lets RequestButton_Tap find the material from the button that raised the
					// tap.
					this.materialItemsTable.Add (requestButtonList [index].gameObject, materialItem);
				}
			}
		
			// Crafting is offered when all materials are held and the workshop is idle, or when
			// the panel is in reservation mode; in that mode the label switches to the reservation
			// text.
			craftButton.gameObject.SetActive (canGenerate && (!generatingAnotherItem || parentPanel.IsReservation));
			if (craftButton.gameObject.activeSelf == true && parentPanel.IsReservation) {
				craftButton.gameObject.GetComponentInChildren<LSUILocalize> ().key = "WorkShop_Reservation";
			}
			
			
			// The marble exchange is offered only when materials are lacking but can be bought,
			// under the same idle-or-reservation rule, so it never shows together with the craft
			// button.
			if (!canGenerate && canBuyMaterialsByMarble && (!generatingAnotherItem || parentPanel.IsReservation)) {
				marbleCountLabel.text = numMarblesToBuyMaterials.ToString ();
				marbleCountLabel.transform.parent.gameObject.SetActive (true);
			} else {
				marbleCountLabel.transform.parent.gameObject.SetActive (false);
			}


			// Recipes that are not yet available get an inactive overlay listing every unmet
			// condition.
			this.inactiveBackground.SetActive (!craftItemMaterialData.IsDisplay ());
			if (!craftItemMaterialData.IsDisplay ()) {
				inactiveConditionLabel.text = ItemMaterialData.DisplayConditionGroupData.GetAllErrorMessage ();
			}

			yield return null;
		}

		// アイテム生成を開始する
		private void GenerateItem ()
		{
			// With no building data nothing is started, but the after-start steps below still run.
			PlayerBuilding playerBuilding = this.buildingController.PlayerBuildingData;
			if (playerBuilding != null) {
				// 作業場LVアップ対応 start
				if(parentPanel.IsReservation){
					// Reservation mode queues the item instead of starting it, and each path logs
					// its own action.
					playerBuilding.StartReservationGeneratingItem (ItemMaterialData);
					APISingletonModel<LogActionAPI>.Instance.LogItemReservationGenerationStarted (ItemMaterialData.Item, ItemMaterialData);
				} else {
					playerBuilding.StartGeneratingItem (ItemMaterialData);
					APISingletonModel<LogActionAPI>.Instance.LogItemGenerationStarted (ItemMaterialData.Item, ItemMaterialData);
				}
				// 作業場LVアップ対応 end
			}

			this.OnItemGenerationStarted ();
		}

		private void OnItemGenerationStarted ()
		{
			// Close
			SE9UIManager.CloseWindow<LSPanelWorkShopContent> ();
			
			// Timer
			this.PlayGenerateItemSound ();
			workShopController.StartItemGenerateTimer ();

			if (this.buildingController != null) {
				this.buildingController.OnItemGenerationStarted ();
			}
			
		}

		private void MarbleButton_Tap (GameObject sender)
		{
			var parentObj = SE9UIManager.GetShownWindowContainsRelational<LSCloseOverlap> ();
			parentObj.ShowMask ();

			ItemMaterial itemMaterial = this.ItemMaterialData;

			Item craftItemData = itemMaterial.Item;
			// The cost is parsed back from the label set in _Start, which is visible only when the
			// exchange is offered.
			int marble = int.Parse (this.marbleCountLabel.text);
			PlayerBuilding playerBuilding = this.buildingController.PlayerBuildingData;
			var gameContext = LSGameManager.GameContext;
			var wizard = new LSMarbleConsumptionWizard (
				                   Localization.instance.Get ("WorkShop_ItemToKoukan"),
				                   string.Format (Localization.instance.Get ("WorkShop_KoukanSuruyo"), "[MARBLE]", marble, craftItemData.Name),
				                   new LSMarbleItemGenrationAction (gameContext, marble, playerBuilding, ItemMaterialData, parentPanel.IsReservation)
			);
			// A successful marble payment leads to the same after-start steps as crafting with
			// materials.
			wizard.OnMarbleConsumed += (LSMarbleConsumptionWizard _) => {
				this.OnItemGenerationStarted ();
			};
			wizard.OnFinished += (LSMarbleConsumptionWizard _) => {
				// Removes the mask added at the start of this tap once the wizard finishes.
				parentObj.HideMask ();
			};
			wizard.Start ();
		}
		
		// おねだりボタンタップ
		private void RequestButton_Tap (GameObject sender)
		{
			var parentObj = SE9UIManager.GetShownWindowContainsRelational<LSCloseOverlap>();
			parentObj.ShowMask ();

			// While requests are on cooldown, the dialog shows when the next request is possible
			// and removes the mask when closed.
			if (!LSRequestItemController.Instance.CanRequestItem) {
				Localization localizedTexts = Localization.instance;
				LSShowDialog.ShowErrorDialog (localizedTexts.Get (this.CANNOT_REQUEST_ITEM_DIALOG_TITLE_KEY), String.Format (localizedTexts.Get (this.CANNOT_REQUEST_ITEM_DIALOG_MESSAGE_KEY), LSRequestItemController.Instance.EnablingNextRequestAt), null, parentObj.HideMask , false, false, false);
				return;
			}

			LSHSPManager hspManager = SE9Singleton<LSHSPManager>.Instance;
			// The request runs only after account mapping; a guest gets the mask removed without a
			// dialog.
			hspManager.RequestMappingToLineAccount (() => {
				if (!hspManager.LoggedInAsGuest) {
					Item outItem;
					if (this.materialItemsTable.TryGetValue (sender, out outItem)) {
						LSFriendListMiniDialog listDialog = SE9UIManager.CreateWindow<LSFriendListMiniDialog> (string.Empty);
						listDialog.DialogSettings (LSFriendListMiniDialog.DialogType.Request, outItem);
						// Closing the friend list removes the mask set at the start of this tap.
						listDialog.OnClose = parentObj.HideMask;
						SE9UIManager.ShowWindow (listDialog, false, true);
					}
				} else {
					parentObj.HideMask ();
				}
			});
		}

		// アイテム生成時間を取得する
		private string GetWaitTimeFormattedString (int wait_time)
		{
			// Example: 90061 seconds is 1 day, 1 hour, 1 minute and 1 second; days are folded into
			// hours, giving the hour text with 25, then 1 minute and 1 second. Zero parts are
			// skipped, so 0 seconds gives an empty string.
			TimeSpan	span = new TimeSpan (0, 0, wait_time);
			StringBuilder	buffer	= new StringBuilder ();

			if (span.Days > 0) {
				buffer.AppendFormat (Localization.instance.Get("WorkShop_Jikan"), (span.Days * 24) + span.Hours);
			} else if (span.Hours > 0) {
				buffer.AppendFormat (Localization.instance.Get("WorkShop_Jikan"), span.Hours);
			}

			if (span.Minutes > 0) {
				buffer.AppendFormat (Localization.instance.Get("WorkShop_Fun"), span.Minutes);
			}

			if (span.Seconds > 0) {
				buffer.AppendFormat (Localization.instance.Get("WorkShop_Byo"), span.Seconds);
			}

			return buffer.ToString ();
		}

		private void PlayGenerateItemSound ()
		{
			scenes_id currentScene = LSGameManager.CurrentScene;
			// Forest plays se12, Sweets plays se41, and every other scene plays se36.
			SoundManager.SeType seType = SoundManager.SeType.se36;
			// 街
			if (currentScene == scenes_id.Loft) {
				seType = SoundManager.SeType.se36;
			} else if (currentScene == scenes_id.Forest) {
				seType = SoundManager.SeType.se12;
			} else if (currentScene == scenes_id.Craft) {
				seType = SoundManager.SeType.se36;
			} else if (currentScene == scenes_id.Sweets) {
				seType = SoundManager.SeType.se41;
			}
			SoundManager.Instance.PlaySe (seType);
		}
}
