/*
 * Result dialog for the sweets catch game. Open stores the game and shows the window, and OnShow
 * fills the item and heart counts. The summary sentence is built from a localized template split
 * at its placeholder. When nothing was caught, a separate label is shown instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using EVVEVEX;
using TallaZa.SweetsCatchGame;

public class LSSweetsCatchResultDialog : SE9UIOverlap {
	/*
	 * === update elements ====
	 * ハートが{0}個
	 * アイテム{0}個
	 * 合計{0}個のアイテムを獲得しました。
	 */
	public SE9UIGrid uiItemAndHeartGrid;
	public GameObject uiItemComponent;
	public UISprite uiItemSprite;
	public UILabel uiItemQuantity;
	public GameObject uiHeartComponent;
	public UILabel uiHeartQuantity;
	public SE9UITable uiMessageTable;
	public UILabel uiTotalQuantity;
	public UILabel uiMessagePre;
	public UILabel uiMessagePost;
	public UILabel uiMessageIfNoCatches;

	public TallaZa.SweetsCatchGame.SweetsCatchGame Game { get; set; }

	public static void Open(TallaZa.SweetsCatchGame.SweetsCatchGame game) {
		LSSweetsCatchResultDialog window = SE9UIManager.CreateWindow<LSSweetsCatchResultDialog>(string.Empty);
		window.Game = game;
		window.Show(false);
	}

	protected override IEnumerator OnShow() {
		UpdateUI();

		return base.OnShow();
	}

	public void UpdateUI() {
		int numItems = Game.CountOfItemCatches;
		int numHearts = Game.CountOfHeartCatches;
		int numTotalItems = numItems + numHearts;

		UpdateItemComponent(numItems);
		UpdateHeartComponent(numHearts);
		uiItemAndHeartGrid.Reposition();

		UpdateMessage(numTotalItems);
	}

	private void UpdateItemComponent(int numItems) {
		uiItemSprite.SetSpriteImage(Game.Settings.SweetItem.Sprite, true);
		uiItemQuantity.text = Game.CountOfItemCatches.ToString();
	}

	private void UpdateHeartComponent(int numHeart) {
		// The heart count shown is scaled: 4 heart catches with a multiplier of 5 display as 20.
		uiHeartQuantity.text = (Game.CountOfHeartCatches * Game.Settings.HeartMultipler).ToString();
	}
	
	private void UpdateMessage(int totalNum) {
		if (totalNum > 0) {
			string format = Localization.instance.Get("SweetsCatchResult_Message");
			// The template must contain exactly one "{0}". "Got {0} items" splits into "Got " and
			// " items", and the total goes in its own label between them. Any other count only
			// logs a warning and leaves the table as it was.
			string[] splitted = format.Split(new string[] { "{0}" }, StringSplitOptions.None);
			if (splitted.Length != 2) {
				Debug.LogWarning("invalid place holders count! : " + format);
			}
			else {
				uiMessageTable.gameObject.SetActive(true);
				// The total is the sum of item and heart catches, without the heart multiplier.
				uiTotalQuantity.text = (Game.CountOfItemCatches + Game.CountOfHeartCatches).ToString();
				uiMessagePre.text = splitted[0];
				uiMessagePost.text = splitted[1];
				uiMessageTable.Reposition();
			}

			uiMessageIfNoCatches.gameObject.SetActive(false);
		}
		else {
			uiMessageTable.gameObject.SetActive(false);
			uiMessageIfNoCatches.gameObject.SetActive(true);
		}
	}

}
