/*
 * Time-zone changer that stacks two NGUI sprites from one atlas and fades the upper one in over
 * the lower. Start creates both child sprites before base.Start, because registering can call
 * SwitchImage. SwitchImage loads the atlas from uiAtlasPath on every call. It gives the lower
 * sprite the previous zone's name and the upper sprite the new zone's name, and resizes each with
 * MakePixelPerfect. RefreshAlpha keeps the lower sprite opaque and sets the upper sprite's alpha
 * to the fade factor.
 */
using UnityEngine;

public class SpriteChangerByTimeZone : ImageChangerByTimeZoneBase
{
    public string uiAtlasPath;
    public string[] spriteSchedules;
	public bool useScheduledResource = true;
	
	[SerializeField] private bool useDepthAdBase;	
	[SerializeField] private int baseZ;
	[SerializeField] private int baseDepth;
	[SerializeField] private UIWidget.Pivot pivot = UIWidget.Pivot.Center;
	[SerializeField] private UISprite.Type spriteType;

    private UISprite activeSprite;
    private UISprite fadingInSprite;
    
	protected override void Start()
	{
		// With useDepthAdBase set, the fading sprite is ordered by a depth one higher than the
		// active sprite. Otherwise both keep their depth and the fading sprite sits 0.01 lower on
		// Z.
		activeSprite = this.PrepareSprite("activeSprite", baseZ + 0.010F, baseDepth + 0);
		fadingInSprite = this.PrepareSprite("fadingInSprite", baseZ + 0.000F, baseDepth + 1);

		base.Start();
	}

	private UISprite PrepareSprite(string name, float z, int depth)
	{
		var obj = NGUITools.AddChild(this.gameObject);
		obj.name = name;
		var sprite = obj.AddComponent<UISprite>();
		sprite.pivot = this.pivot;
		obj.transform.localPosition = Vector3.zero;
		if (useDepthAdBase) {
			sprite.depth = depth;
		} else {
			sprite.transform.localPosition = new Vector3(0, 0, z);
		}
		sprite.type = this.spriteType;
		return sprite;
	}

    protected override int GetNumSchedules()
    {
        return spriteSchedules.Length;
    }

    protected override void RefreshAlpha(float factor)
    {
        fadingInSprite.alpha = factor;
        activeSprite.alpha = 1.0f;
	}

	protected override void SwitchImage(int timeZoneIdx)
    {
        // Wraps to the last entry for zone 0: with 5 names, (0 + 5 - 1) % 5 = 4.
        var scheduleIdx = (timeZoneIdx + spriteSchedules.Length - 1) % spriteSchedules.Length;
		
		GameObject liteAtlas = null;
		if (useScheduledResource) {
			liteAtlas = LSInjectableResources.Load<GameObject>(uiAtlasPath);
		} else {
			liteAtlas = Resources.Load<GameObject>(uiAtlasPath);
		}
        var atlas = liteAtlas.GetComponent<UIAtlas>();
		
        var fromSpr = spriteSchedules[scheduleIdx];
        var toSpr = spriteSchedules[timeZoneIdx];

        activeSprite.atlas = atlas;
        activeSprite.spriteName = fromSpr;
        activeSprite.MakePixelPerfect();
        fadingInSprite.atlas = atlas;
        fadingInSprite.spriteName = toSpr;
        fadingInSprite.MakePixelPerfect();
	}
}
