/*
 * Shows a screen icon for the manager's active Harapeko. It appears only while that Harapeko is
 * active and Staying, the main menu is closed, and the player scene is shown, which is the case
 * where Harapeko hides its own icon. Each frame it picks the atlas and sprite from the asset
 * description, or the default sprite if either is missing. It also moves its anchor when a
 * right-side notify icon is active, and enables the collider only while visible. A click opens the
 * Harapeko dialog.
 */
using UnityEngine;

public class HarapekoIcon : MonoBehaviour {
	public UISprite uiSprite;
	public GameObject spritesContainer;
	public LSSpriteImage defaultSprite;

	private HarapekoManager harapekoManager;
	Collider cachedCollider;
	MainMenuController mainMenu;
	UIAnchor anchor;
	
	Vector2 defaultOffset = new Vector2(-0.02f, 0.02f);
	/// <summary>
	/// Used instead of defaultOffset, pulling the icon further in from the right edge.
	/// </summary>
	Vector2 missionActiveRightIconOffset = new Vector2(-0.12f, 0.02f);

	// Use this for initialization
	void Start () {
		harapekoManager = HarapekoManager.Instance;
		cachedCollider = collider;
		mainMenu = MainMenuController.Instance;
		anchor = GetComponent<UIAnchor>();
	}
	
	// Update is called once per frame
	void Update () {
		bool showIcons = true;
		var harapeko = harapekoManager.ActiveHarapeko;
		if (harapeko == null || !harapeko.gameObject.activeInHierarchy || harapeko.State != HarapekoObjectState.Staying) {
			showIcons = false;
		} else if (mainMenu.IsMenuOpen()) {
			showIcons = false;
		} else if (!LSGameManager.IsPlayerScene) {
			showIcons = false;
		}
		
		spritesContainer.SetActive(showIcons);
		
		if (showIcons) {
			var offset = defaultOffset;
			if (NotifyIconManager.Instance.ActiveRightIcon) {
				offset = missionActiveRightIconOffset;
			}
			anchor.relativeOffset = offset;
		}
		
		var data = harapeko != null ? harapeko.PlayerHarapekoData : null;
		
		if (showIcons && data != null) {
			var assetDesc = data.AssetDescription;
			UIAtlas atlas;
			string spriteName;
			
			if (assetDesc.atlas == null || string.IsNullOrEmpty(assetDesc.iconSpriteName)) {
				atlas = defaultSprite.atlas;
				spriteName = defaultSprite.Name;
			} else {
				atlas = assetDesc.atlas;
				spriteName = assetDesc.iconSpriteName;
			}
			
			// Reassigns the sprite and calls MakePixelPerfect only when the atlas or name changes,
			// not every frame.
			if (uiSprite.atlas != atlas || uiSprite.spriteName != spriteName) {
				uiSprite.atlas = atlas;
				uiSprite.spriteName = spriteName;
				uiSprite.MakePixelPerfect();
			}
		}
		
		// Keeps the hidden icon from taking clicks.
		cachedCollider.enabled = showIcons;
	}
	
	void OnClick() {
		if (harapekoManager.ActiveHarapeko != null) {
			harapekoManager.UpdateAndOpenHarapekoDialog();
		}
	}
}
