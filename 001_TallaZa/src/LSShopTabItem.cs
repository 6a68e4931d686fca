/*
 * Wires one shop tab button to a target object and a handler name, and switches its sprite between
 * selected and unselected.
 */
using UnityEngine;

public class LSShopTabItem : MonoBehaviour
{
	public UISprite tabSprite;
	
	public TabDefine TabData
	{
		get;
		private set;
	}
	
	public bool IsSelected
	{
		get;
		private set;
	}
	
	public void ApplyData(TabDefine data, GameObject target, string functionName)
	{
		TabData = data;
		// Links the tab data back to this item, so the item can be reached from the data.
		TabData.TabItemScript = this;
		
		UIButtonMessage message = tabSprite.transform.GetComponent<UIButtonMessage>();
		message.target = target;
		message.functionName = functionName;
		
		// Every tab starts unselected.
		ActiveTab(false);
		
		gameObject.tag = data.tabTagName;
	}
	
	public void ActiveTab(bool isActive)
	{
		if(isActive)
		{
			// The selected sprite name is looked up through Localization, so it can differ per
			// language; the unselected name is used as it is.
			tabSprite.spriteName = Localization.instance.Get(TabData.onSpriteName);
		}
		else
		{
			tabSprite.spriteName = TabData.offSpriteName;
		}
		
		tabSprite.MakePixelPerfect();
		
		IsSelected = isActive;
	}
}
