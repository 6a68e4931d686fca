/*
 * Icon base class that binds once to an auto collector, loads the sprite for its iconType, then
 * refreshes through the UpdateContents hook on initialization and on each later enable.
 */
using UnityEngine;

public class ItemAutoCollectorIcon : MonoBehaviour
{
    public UISprite uiSprite;

    public ItemAutoCollectorIconType iconType;

    protected bool initialized;

    protected PlayerItemAutoCollectorBuilding itemAutoCollector;

    public void Initialize(PlayerItemAutoCollectorBuilding itemAutoCollector)
    {
        if (this.initialized)
        {
            // A second call throws, so an icon cannot be rebound to another collector.
            throw new System.InvalidOperationException("Already initialized.");
        }
        this.initialized = true;
        this.itemAutoCollector = itemAutoCollector;
        itemAutoCollector.LoadIconSpriteTo(this.iconType, this.uiSprite);
        UpdateContents();
    }

    private void OnEnable()
    {
        // Enabling before Initialize skips the refresh because no collector is set yet.
        if (this.initialized)
        {
            UpdateContents();    
        }
    }

    protected virtual void UpdateContents()
    {
    }
}
