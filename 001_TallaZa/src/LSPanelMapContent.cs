/*
 * Shows the area map. A close overlay opens with the panel, and a workshop info button appears
 * only when the street has a Craft building. About 0.1 seconds after showing, the main street
 * animation starts, together with each door animation whose building the player owns. Closing
 * through OnCloseButtonClick hides every animation before the panel closes.
 */
using System.Collections;
using System.Linq;

/// <summary>
/// マップパネル画面
/// </summary>
public class LSPanelMapContent : LSBasePanel
{
    public SsSprite mainStreetAnimation;
    public SsSprite forestAnimation;
    public SsSprite craftAnimation;
    public SsSprite sweetsAnimation;
    public SsSprite warehouseAnimation;
	
	public UnityEngine.GameObject workshopInfoButtonObject;
	
    private LSCloseOverlap closeOverlap;

	/// <summary>
	/// Turned off here so that no map animation plays until MapAnimationStart runs it.
	/// </summary>
	public void Start() 
	{	
		this.mainStreetAnimation.PlayAtStart = false;
		this.forestAnimation.PlayAtStart = false;
		this.craftAnimation.PlayAtStart = false;
		this.sweetsAnimation.PlayAtStart = false;
		this.warehouseAnimation.PlayAtStart = false;
	}
	
    protected override IEnumerator OnShow()
    {
        //同じパネルが立ち上がってしまうのでクリアしておきます。
        this.relationalWindows.Clear();

        this.closeOverlap = SE9UIManager.CreateWindow<LSCloseOverlap>();
        this.closeOverlap.OnCloseBtnTap = this.Close;
        // Registered as a related window of this panel; its close button closes the map.
        this.RelationalWindows.Add(closeOverlap);
		
		var workshopBuildings = LSGameManager.GameContext.Street.PlayerBuildings.Where(x => x.BuildingType == buildings_building_type.Craft);
		this.workshopInfoButtonObject.SetActive(workshopBuildings.Any());
        // Invoked by name, so renaming MapAnimationStart breaks this call without any compile
        // error.
        Invoke("MapAnimationStart", 0.1f);
        		
        yield return this.StartCoroutine(base.OnShow());
    }
	
    public void OnCloseButtonClick()
    {
        CloseAnimation(mainStreetAnimation);
        CloseAnimation(forestAnimation);
        CloseAnimation(craftAnimation);
        CloseAnimation(sweetsAnimation);
        CloseAnimation(warehouseAnimation);
        Close();
    }

    private bool ShowMapIcon(buildings_id id)
    {
        // True when at least one building with this id is counted on the active street; a count of
        // 2 gives true and a count of 0 gives false.
        int count = LSGameManager.GameContext.ActiveStreet.PlayerBuildings.CountByBuildingId((int)id);

        if(count != 0)
        {
            return true;
        }

        return false;
    }

    private void StartAnimation(SsSprite sprite)
    {
        // Resets and plays the sprite, then turns its renderer, component and collider back on,
        // undoing CloseAnimation.
        sprite.ResetAnimationStatus();
        sprite.Play();
        sprite.gameObject.renderer.enabled = true;
        sprite.enabled = true;
        sprite.collider.enabled = true;
    }

    private void MapAnimationStart()
    {
        // The main street always plays; the four door animations depend on owned buildings.
        StartAnimation(mainStreetAnimation);
        
        if(ShowMapIcon(buildings_id.ForestDoor))
        {
            StartAnimation(forestAnimation);
        }

        if(ShowMapIcon(buildings_id.CraftDoor))
        {
            StartAnimation(craftAnimation);
        }

        if(ShowMapIcon(buildings_id.SweetsDoor))
        {
            StartAnimation(sweetsAnimation);
        }

        if(ShowMapIcon(buildings_id.WarehouseDoor))
        {
            StartAnimation(warehouseAnimation);
        }
    }

    private void CloseAnimation(SsSprite sprite)
    {
        if(sprite != null)
        {
            sprite.gameObject.renderer.enabled = false;
            sprite.enabled = false;
            sprite.collider.enabled = false;
        }
    }

    private void WorkshopInfoButtonOnClicked(){
        // The overlay mask stays shown until the info dialog raises OnClose.
        this.closeOverlap.ShowMask();
        var dialog = SE9UIManager.CreateWindow<LSWorkshopInfoListDialog>();
        dialog.OnClose += () =>{
            this.closeOverlap.HideMask();
        };
        dialog.Show();
    }
}
