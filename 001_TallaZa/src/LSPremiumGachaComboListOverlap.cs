/*
 * Builds one sprite per combo image inside a sorted table, then starts an auto slider over them
 * once the base show finishes. Close detaches the overlay from the shop menu and destroys the
 * created sprites.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using EVVEVEX;

public class LSPremiumGachaComboListOverlap : SE9UIOverlap {
	public const int COMBO_IMAGE_WIDTH = 686;

	public UITable slideSpritesContainer;
	public LSImageAutoSlide spritesSlider;

	private List<UISprite> sprites = new List<UISprite>();

	public IEnumerable<Sprite> ComboSprites { get; set; }

	protected override IEnumerator OnShow() {
		ComboSprites = ComboSprites ?? Enumerable.Empty<Sprite>();

		int idx = 0;
		foreach(Sprite comboSprite in ComboSprites) {
			// Zero-padded names such as "0000" and "0001" keep name order equal to creation order
			// in the sorted table.
			GameObject go = new GameObject(idx.ToString("0000"));
			go.transform.parent = slideSpritesContainer.transform;
			SE9UnityTools.InitializeTransform(go);
			go.layer = gameObject.layer;
			UISprite sprite = go.AddComponent<UISprite>();

			sprite.SetSpriteImage(comboSprite, false);
			sprite.MakePixelPerfect();
			sprites.Add(sprite);

			idx++;
		}

		// Repositionに時間が欲しいけど、ここでやらなくては間に合わないのでは。

		slideSpritesContainer.sorted = true;
		slideSpritesContainer.Reposition();
		yield return StartCoroutine(base.OnShow());

		// The slider moves by the combo image width for each step.
		spritesSlider.slideCount = idx + 1;
		spritesSlider.widthToMove = COMBO_IMAGE_WIDTH;
		spritesSlider.StartAutoSlide();
	}

	public override void Close() {
		// Removes this overlay from the shop menu panel's related windows, if that panel is shown,
		// before destroying the generated sprites.
		LSShopMenuMainPanel shopMainPanel = SE9UIManager.GetShownWindow<LSShopMenuMainPanel>(false);
		if (shopMainPanel != null) {
			shopMainPanel.RelationalWindows.Remove(this);
		}

		foreach(UISprite sprite in sprites) {
			Destroy(sprite.gameObject);
		}

		sprites.Clear();

		base.Close();
	}
}
