/*
 * Reward popup showing a localized message and an icon for a marble, item, heart or coin reward.
 * The static Open creates the window, sets type, quantity and item, fills the UI and shows it. The
 * generic overload lets subclasses reuse this flow.
 */
using UnityEngine;

using TallaZa.Data;

using EVVEVEX;

public class LSRewardAcquisitionDialog : SE9UIOverlap {
	public UILabel uiTitle;
	public UILabel uiMessage;
	public UISprite uiRewardSprite;
	public LSSpriteImage marbleImage;
	public LSSpriteImage heartImage;
	public LSSpriteImage coinImage;

	public LSRewardAcquisitionDialogRewardType RewardType { get; set; }
	public int Quantity { get; set; }
	public Item Item { get; set; }

	public static void Open(LSRewardAcquisitionDialogRewardType rewardType, int quantity, Item item = null) {
		Open<LSRewardAcquisitionDialog>(rewardType, quantity, item);
	}

	/// <summary>
	/// The fields are set and UpdateUI runs before Show, so the window appears already filled.
	/// </summary>
	public static void Open<T>(LSRewardAcquisitionDialogRewardType rewardType, int quantity, Item item = null) 
		where T : LSRewardAcquisitionDialog
	{
		T window = SE9UIManager.CreateWindow<T>(string.Empty);
		window.RewardType = rewardType;
		window.Quantity = quantity;
		window.Item = item;
		window.UpdateUI();
		window.Show(false);
	}

	public void UpdateUI() {
		UpdateMessage();
		UpdateRewardSprite();
	}

	/// <summary>
	/// Builds the reward name from the type: a localized name, or the item's own name. The name and
	/// the quantity are passed as the two format arguments. If the name is empty, for example an
	/// Item reward with no item, the message is left blank.
	/// </summary>
	public void UpdateMessage() {
		Localization localize = Localization.instance;
		string rewardTypeName = string.Empty;
		switch(RewardType) {
		case LSRewardAcquisitionDialogRewardType.Marble:
			rewardTypeName = localize.Get("Common_Marble");
			break;
		case LSRewardAcquisitionDialogRewardType.Item:
			if (Item != null) {
				rewardTypeName = Item.Name;
			}
			break;
		case LSRewardAcquisitionDialogRewardType.Heart:
			rewardTypeName = localize.Get("Common_Heart");
			break;
		case LSRewardAcquisitionDialogRewardType.Coin:
			rewardTypeName = localize.Get("Common_Coin");
			break;
		}

		if (string.IsNullOrEmpty(rewardTypeName)) {
			uiMessage.text = string.Empty;
		}
		else {
			uiMessage.text = string.Format(localize.Get("RewardAcquisition_Message"), rewardTypeName, Quantity);
		}
	}

	/// <summary>
	/// Picks the preset image for the reward type, or the item's own sprite. When no image applies,
	/// the sprite name is cleared so the previous icon does not remain.
	/// </summary>
	public void UpdateRewardSprite() {
		ISpriteImage rewardSprite = null;
		switch(RewardType) {
		case LSRewardAcquisitionDialogRewardType.Marble:
			rewardSprite = marbleImage;
			break;
		case LSRewardAcquisitionDialogRewardType.Item:
			rewardSprite = (Item == null ? null : Item.Sprite);
			break;
		case LSRewardAcquisitionDialogRewardType.Heart:
			rewardSprite = heartImage;
			break;
		case LSRewardAcquisitionDialogRewardType.Coin:
			rewardSprite = coinImage;
			break;
		}
		
		if (rewardSprite == null) {
			uiRewardSprite.spriteName = null;  // reset texture
		}
		else {
			uiRewardSprite.SetSpriteImage(rewardSprite, false);
		}
	}
}
