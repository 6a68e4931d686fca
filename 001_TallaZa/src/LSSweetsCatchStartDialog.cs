/*
 * Start dialog for the sweets catch game. It shows the item to catch and, on OK, starts the game
 * found in the scene and closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using TallaZa.Data;
using EVVEVEX;

public class LSSweetsCatchStartDialog : SE9UIOverlap {
	public UISprite uiSweetItemSprite;

	public Item SweetItem { get; set; }

	public static void Open(Item sweetItem) {
		LSSweetsCatchStartDialog window = SE9UIManager.CreateWindow<LSSweetsCatchStartDialog>(string.Empty);
		window.SweetItem = sweetItem;
		window.Show(false);
	}

	protected override IEnumerator OnShow() {
		UpdateUI();

		return base.OnShow();
	}

	public void UpdateUI() {
		uiSweetItemSprite.SetSpriteImage(SweetItem.Sprite, true);
	}

	void OnOkClick() {
		// The controller is looked up in the scene when OK is clicked, not stored.
		SweetsCatchGameController sweetsCatchGameController = FindObjectOfType<SweetsCatchGameController>();
		sweetsCatchGameController.StartGame();
		Close();
	}
}
