/*
 * Renders one shop list row from an IShopListItemDescription. UpdateSettings stores the
 * description in the inherited Settings under KEY_TARGET_DATA, and ApplySettings reads it back to
 * fill in the name, the scaled image, the description, the time limit, the required coin, marble
 * and items, the clovers or bonus for the building class, the sticker and background, the warning,
 * the possession count and the new badge. When the image has no texture, ApplySettings logs and
 * returns early, so every later element keeps whatever it showed before. OnItemSelect hands the
 * tap back to the description together with this row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LSShopScrollListViewItem : SE9UIListViewItem
{
	/// <summary>
	/// Key in the inherited Settings under which the current description is stored.
	/// </summary>
	public const string KEY_TARGET_DATA = "TargetData";

	#region Public property
	public UnityEngine.Color normalColor;
	public UnityEngine.Color silhouetteColor;

	public GameObject navigationObj;

	public UISprite contentImage;
	public LSUILabel contentName;
	public LSUILabel errorText;
	public GameObject dispDatetimeObject;
	public LSUILabel dispDatetimeLabel;
	public LSShopListViewExplanationLabel explanationText;
	public UISprite backgroundSprite;
	public UISprite topBackgroundSprite;
	public GameObject StickerObj;
	public GameObject[] requiredCoinMarble;
	public GameObject[] requiredItemArray_For2;
	public GameObject[] requiredItemArray_For3;
	public UIGrid cloverGrid;
	public GameObject[] clovers;

	// ShoppingBonusの表示
	public GameObject bonusInfo;
	public LSUILabel bonusLabel;

	// New表示
	public UISprite newBadge;

	// 保有数の表示
	public LSUILabel possessionNumberLabel;
	#endregion

	#region Public field
	/// <summary>
	/// Scale given to the image's parent unless that would make it taller than 200 units.
	/// </summary>
	public float imageRate = 0.33f;
	public Vector2 iconSize = new Vector2(20, 20);

	public bool NavigationActive {
		get { return navigationObj.activeSelf; }
		set {
			navigationObj.SetActive (value);
			if (value) {
				// Showing the navigation object makes it pop in, starting at one tenth size and
				// tweening to full size over 0.1 seconds.
				navigationObj.transform.localScale = new Vector3 (0.1f, 0.1f, 0.1f);
				TweenScale.Begin (navigationObj, 0.1f, Vector3.one);
			}
		}
	}
	#endregion

	#region Private field
	// Settings
	public IShopListItemDescription TargetDescription {
		// The cast throws if something other than an IShopListItemDescription was stored under the
		// key.
		get { return (IShopListItemDescription)Settings [KEY_TARGET_DATA]; }
		private set { Settings [KEY_TARGET_DATA] = value; }
	}
	#endregion

	// ====

	#region Event
	public void NavigationClickEventRegister (GameObject pTarget, string pFunctionName)
	{
		var buttonMessage = navigationObj.GetComponent<UIButtonMessage> ();
		buttonMessage.target = pTarget;
		buttonMessage.functionName = pFunctionName;
	}
	#endregion

	#region Public method
	/*
	 * CategoryやBuildingの情報をUIに反映する
	 */
	public void UpdateSettings (IShopListItemDescription item)
	{
		TargetDescription = item;
		ApplySettings ();
	}

	public override void ApplySettings ()
	{
		IShopListItemDescription item = TargetDescription;
			
		contentName.text = item.Name;
		item.LoadShopMenuImageSpriteTo (contentImage);

		if (contentImage.mainTexture != null) {
			contentImage.MakePixelPerfect ();
			// MakePixelPerfect sets localScale to the sprite's pixel size. Example: a height of
			// 450 gives 0.33 × 450 = 148.5, below 200, so imageRate is used; a height of 900 gives
			// 297, so the scale becomes 200 / 900 ≈ 0.222 and the shown height is capped at 200.
			if (imageRate * contentImage.transform.localScale.y < 200f) {
				contentImage.transform.parent.localScale = new Vector3 (imageRate, imageRate, 1f);
			} else {
				float scale = 200f / contentImage.transform.localScale.y;
				contentImage.transform.parent.localScale = new Vector3 (scale, scale, 1f);
			}
		} else {
			SE9Logger.LogWarning (string.Format ("not exist sprite data. name = {0}", item.Name));
			// Returning here skips every step below, so those elements keep their values from an
			// earlier item.
			return;
		}

		if (item.ShouldBeShaded) {
			contentImage.color = silhouetteColor;
		} else {
			contentImage.color = normalColor;
		}

		explanationText.Text = item.Description;

		if (item.DisplayToDatetime != null) {
			dispDatetimeObject.SetActive (true);
			// The end time is formatted with a localized DateTime format string.
			dispDatetimeLabel.text = ((DateTime)item.DisplayToDatetime).ToString (Localization.instance.Get ("ShopPanel_Building_TimeLimit"));
		} else {
			dispDatetimeObject.SetActive (false);
		}

		// Required
		int index = 0;
		
		int coin = item.RequiredCoin;
		// Slot 0 of requiredCoinMarble is the coin cost and slot 1 is the marble cost; a cost of
		// zero or less hides its slot.
		GameObject coinObject = requiredCoinMarble [index];
		if (0 < coin) {
			SetRequired (coinObject, "coin", coin);
			coinObject.SetActive (true);
		} else {
			coinObject.SetActive (false);
		}
		index++;

		int marble = item.RequiredMarble;
		GameObject marbleObject = requiredCoinMarble [index];
		if (0 < marble) {
			SetRequired (requiredCoinMarble [index], "marble", marble);
			marbleObject.SetActive (true);
		} else {
			marbleObject.SetActive (false);
		}
		
		List<RequiredItemsToBuild> itemList = item.RequiredItems.ToList ();
		// Both layouts are hidden first so that the layout not chosen below stays hidden.
		ResetUIRequiredItems ();
		// Three or more required items use the three-slot layout and fewer use the two-slot
		// layout; items beyond the slot count are not shown.
		GameObject[] requiredItemArray = itemList.Count > 2 ? requiredItemArray_For3 : requiredItemArray_For2;
		for (int i = 0; i < requiredItemArray.Length; i++) {
			GameObject requiredItemObject = requiredItemArray [i];
			if (itemList.Count <= i) {
				requiredItemObject.SetActive (false);
			} else {
				RequiredItemsToBuild requiredItem = itemList [i];
				Item consumingItem = LSGameManager.GameContext.Items.Get (requiredItem.ItemId);

				// An item without a sprite is only logged, and its slot stays hidden from the
				// reset above.
				if (consumingItem.Sprite != null) {
					SetRequired (requiredItemObject, consumingItem.Sprite.Name, requiredItem.Quantity, consumingItem.Sprite.Atlas);
					requiredItemObject.SetActive (true);
				} else {
					SE9Logger.LogWarning (String.Format ("Not Exist Item Sprite : {0} : {1}", consumingItem.Id, consumingItem.Name));
				}
			}
		}


		// Clover, Bonus
		cloverGrid.gameObject.SetActive (false);
		bonusInfo.gameObject.SetActive (false);

		// Shops show clovers, while houses and decorations show the shopping bonus; special
		// buildings show clovers only when their type is Shop, and any other class shows neither.
		switch (item.BuildingClass) {
		case buildings_building_class.Shop:
			cloverGrid.gameObject.SetActive (true);
			for (int i = 0; i < clovers.Length; i++) {
				// Example: ShoppingExperience 3 with five clovers activates the first three and
				// hides the last two.
				if (i < item.ShoppingExperience) {
					clovers [i].SetActive (true);
				} else {
					clovers [i].SetActive (false);
				}
			}
			cloverGrid.Reposition ();
			break;

		case buildings_building_class.House:
		case buildings_building_class.Deco:
			bonusInfo.gameObject.SetActive (true);
			// Example: a ShoppingBonus of 15 shows "+15%".
			bonusLabel.text = string.Format ("+{0}%", item.ShoppingBonus);
			break;

		case buildings_building_class.Special:
			if (item.BuildingType == buildings_building_type.Shop) {
				cloverGrid.gameObject.SetActive (true);
				for (int i = 0; i < clovers.Length; i++) {
					if (i < item.ShoppingExperience) {
						clovers [i].SetActive (true);
					} else {
						clovers [i].SetActive (false);
					}
				}
				cloverGrid.Reposition ();
			} else {
				bonusInfo.gameObject.SetActive (true);
				bonusLabel.text = string.Format ("+{0}%", item.ShoppingBonus);
			}
			break;
		}

		// Sticker
		var isLimited = item.IsPRItem;
		StickerObj.SetActive (isLimited);

		// PR items and gacha buildings get the pink backgrounds, and all others get brown and
		// white.
		if (isLimited || item.BuildingClass == buildings_building_class.gacha) {
			backgroundSprite.spriteName = "background_gear_pink";
			topBackgroundSprite.spriteName = "background_pink_forshop";
		} else {
			backgroundSprite.spriteName = "background_gear_brown";
			topBackgroundSprite.spriteName = "background_white_forshop";
		}

		var warningText = item.WarningText;
		if (warningText != null) {
			errorText.text = warningText;
			errorText.gameObject.SetActive (true);
		} else {
			errorText.gameObject.SetActive (false);
		}

		// 保有数の表示
		if (item.ShouldShowMaxBuildingsUI) {
			string maxPossesionsFormat;
			// A maximum of zero is shown as unlimited, e.g. "2 / ∞", otherwise as "2 / 5".
			if (item.MaxPossesions == 0) {
				maxPossesionsFormat = "∞";
			} else {
				maxPossesionsFormat = item.MaxPossesions.ToString ();
			}
			possessionNumberLabel.text = string.Format ("{0} / {1}", item.CurrentPosessions, maxPossesionsFormat);
			possessionNumberLabel.enabled = true;
		} else {
			possessionNumberLabel.enabled = false;
		}

		// New表示
		newBadge.gameObject.SetActive (item.ShouldShowNewBadge);
	}
	#endregion
	#region Private method
	private void ResetUIRequiredItems ()
	{
		foreach (GameObject x in requiredItemArray_For2) {
			x.SetActive (false);
		}
		foreach (GameObject x in requiredItemArray_For3) {
			x.SetActive (false);
		}
	}
	
	/// <summary>
	/// The slot must have children named "Text" with an LSUILabel and "Icon" with a UISprite. The
	/// atlas is replaced only when one is passed, so the coin and marble slots keep the atlas
	/// already set on their icon.
	/// </summary>
	private void SetRequired (GameObject go, string spriteName, int value, UIAtlas uiAtlas = null)
	{
		Transform textTransform = go.transform.Find ("Text");
		LSUILabel label = textTransform.GetComponent<LSUILabel> ();
		label.text = string.Format ("{0:#,0}", value);

		Transform iconTransform = go.transform.Find ("Icon");
		UISprite sprite = iconTransform.GetComponent<UISprite> ();
		if (uiAtlas != null) {
			sprite.atlas = uiAtlas;
		}
		sprite.spriteName = spriteName;
	}
	
	public void ReleaseResources ()
	{
		if (contentImage != null) {
			// Drops the image's atlas reference; the next ApplySettings loads a sprite into it
			// again.
			contentImage.atlas = null;
		}
	}

	public void OnItemSelect (LSShopMenuMainPanel shopMenuMainPanel)
	{
		TargetDescription.OnItemSelect (this, shopMenuMainPanel);
	}
	#endregion
}
