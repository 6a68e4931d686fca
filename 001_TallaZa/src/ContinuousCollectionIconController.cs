/*
 * Adds an icon to a building that toggles the pop-item collection panel's get mode when clicked
 * and shows the on or off sprite for that mode. The icon starts hidden with the off sprite.
 * UpdateIcon shows it for the player's own constructed buildings, the panel's mode-switch event
 * swaps the sprite through SetIcon, and a scene switch resets it to off. Awake uses
 * LSGameManager.Instance and the panel without null checks, so both must exist, and OnDestroy
 * unsubscribes both handlers.
 */
using UnityEngine;

public class ContinuousCollectionIconController : BuildingIconController {
    public GameObject CCIconPrefab;
    private UISprite CCIcon;
    private LSPopItemCollectionPanel popItemCollectionPanel;

    private const string ICON_SPRITE_ON = "hukidashi_on";
    private const string ICON_SPRITE_OFF = "hukidashi_off";

    protected override void Awake()
    {
        base.Awake();

        // The string passed here is the name of ContinuousCollectionIconClick below; the icon is
        // added to this building's own GameObject.
        CCIcon = AddIcon(CCIconPrefab, gameObject, "ContinuousCollectionIconClick", 1)
            .GetComponent<UISprite>();

        popItemCollectionPanel = LSPopItemCollectionPanel.Instance;

        // シーン切り替えを検知
        LSGameManager.Instance.OnSceneSwitched += this.SetContentsActivation;
        popItemCollectionPanel.OnPopItemGetModeSwitched += PopItemGetModeSwitched;

        CCIcon.spriteName = ICON_SPRITE_OFF;
        
        controller = GetComponent<BuildingController>();
        HideCCIcon();
    }

    public override void UpdateIcon()
    {
        if(gameObject == null || !gameObject.activeInHierarchy
            || !enabled)
        {
            return;
        }

        base.UpdateIcon();
        
        // The icon is only ever shown here, never hidden: for a friend's data or an unfinished
        // building it keeps its current state, hidden from Awake.
        if (LSGameManager.CurrentData == DataType.Player 
            && controller.PlayerBuildingData.IsConstructed)
        {
            ShowCCIcon();
        }
    }
    
    public void ShowCCIcon()
    {
        if(gameObject == null || !gameObject.activeInHierarchy
            || !enabled)
        {
            return;
        }
        
        CCIcon.gameObject.SetActive(true);
    }
    
    public void HideCCIcon()
    {
        CCIcon.gameObject.SetActive(false);
    }
    
    private void SetContentsActivation()
    {
        CCIcon.spriteName = ICON_SPRITE_OFF;
    }
    
    private void PopItemGetModeSwitched()
    {
        SetIcon();
    }
    
    /// <summary>
    /// The panel decides the new mode; the sprite follows through the mode-switch event and
    /// SetIcon.
    /// </summary>
    private void ContinuousCollectionIconClick()
    {
        popItemCollectionPanel.ModeChanged();
    }
    
    public void SetIcon()
    {
        if (popItemCollectionPanel.IsPopItemGetMode)
        {
            CCIcon.spriteName = ICON_SPRITE_ON;
        }
        else
        {
            CCIcon.spriteName = ICON_SPRITE_OFF;
        }
    }
    
    protected override void OnDestroy() {
		base.OnDestroy();

		LSGameManager gameManager = LSGameManager.Instance;
		if (gameManager != null)
		{
			// OnSceneSwitchedイベントを削除
			gameManager.OnSceneSwitched -= SetContentsActivation;
		}

		if (popItemCollectionPanel != null)
		{
			// OnPopItemGetModeSwitchedイベントを削除
			popItemCollectionPanel.OnPopItemGetModeSwitched -=
				PopItemGetModeSwitched;
		}
	}
}
