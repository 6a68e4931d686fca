/*
 * Building controller that mirrors the pop-item collection panel's get mode onto a
 * ContinuousCollectionBuildingSprite. Awake subscribes to the panel's mode-switch event and to the
 * game manager's scene switch. Either event pushes the current mode into the sprite through
 * UpdateSpriteParameters and restarts its animation; a scene switch first turns the panel's mode
 * off. OnDestroy removes both handlers unless the application is quitting.
 */
using UnityEngine;

public class ContinuousCollectionIconBuildingController : BuildingController
{
	/// <summary>
	/// A null base sprite stays null through the cast, which the null checks below rely on.
	/// </summary>
	private ContinuousCollectionBuildingSprite Sprite
	{
		get
		{
			return (ContinuousCollectionBuildingSprite)base.Sprite;
		}
	}
	
	/// <summary>
	/// False whenever no panel exists, so the sprite then gets normal mode.
	/// </summary>
	private bool IsContinuousCollectionModeEnabled
	{
        get
        {
            LSPopItemCollectionPanel popItemCollectionPanel = LSPopItemCollectionPanel.Instance;

            return popItemCollectionPanel != null
                && popItemCollectionPanel.IsPopItemGetMode;
        }
    }

    protected override void Awake() {
		base.Awake();

        if (LSPopItemCollectionPanel.Instance != null)
        {
		    LSPopItemCollectionPanel.Instance.OnPopItemGetModeSwitched +=
                this.PopItemGetMode_StatusChanged;
        }

        if (LSGameManager.Instance != null)
        {
            LSGameManager.Instance.OnSceneSwitched += this.Initialize;
        }
    }
    
    protected override void UpdateSpriteParameters()
    {
        if (Sprite != null)
        {
            Sprite.IsContinuousCollectionModeEnabled = IsContinuousCollectionModeEnabled;
        }

        base.UpdateSpriteParameters();
    }
	
    void PopItemGetMode_StatusChanged()
    {
        UpdateSpriteParameters();
        if (Sprite != null)
        {
            Sprite.UpdateAnimation();
        }
    }

    void Initialize()
    {
        if (LSPopItemCollectionPanel.Instance != null)
        {
            // Switching scenes always leaves get mode before the sprite is refreshed.
            LSPopItemCollectionPanel.Instance.IsPopItemGetMode = false;
        }
        UpdateSpriteParameters();
        if (Sprite != null)
        {
            Sprite.UpdateAnimation();
        }
    }

    protected override void OnDestroy() {
		if (!LSGameManager.applicationQuit)
        {
            if (LSPopItemCollectionPanel.Instance != null)
            {
			    LSPopItemCollectionPanel.Instance.OnPopItemGetModeSwitched -=
					PopItemGetMode_StatusChanged;
            }

            // ContinuousCollectionIconController から登録解除を行うだけではタイミングの関係で対応足りないので
            // 表示オブジェクトになる建物側も同時に登録解除
            if (LSGameManager.Instance != null)
            {
				LSGameManager.Instance.OnSceneSwitched -= this.Initialize;
            }
        }

		base.OnDestroy();
	}
}
