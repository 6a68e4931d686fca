/*
 * Shop variant of the badge container: badge targets are shop tab items, and a badge on the
 * selected tab uses its own offset. On a tab switch, any shown badge message popup is closed. If
 * the shop menu is active and the new tab carries a campaign badge with a message, a fresh popup
 * shows that message. The popup is also closed whenever this component is disabled.
 */
using System.Linq;
using UnityEngine;

public class LSShopBadgesContainer : LSBadgesContainer
{
	public LSShopMenuMainPanel shopMenu;
	public Vector3 selectedTabBadgeOffset;
	public UIPanel panel;

	protected override void Awake()
	{
		base.Awake();
		shopMenu.OnTabSwitched += ShopMenu_TabSwitched;
	}
	
	void ShopMenu_TabSwitched(TabDefine tabDef)
	{
		HideBadgeMessage();
		// Matches the switched tab's object against the targets that received a badge in the last
		// UpdateBadges; a tab without a badge gets no popup.
		var targetObject = targetObjectsToBadges.Keys
			.FirstOrDefault(t => tabDef.TabItemScript.gameObject == t);
		if(targetObject != null)
		{
			if(shopMenu.gameObject.activeSelf)
			{
				var badge = targetObjectsToBadges[targetObject];
				if(badge.BadgeType == badges_badge_type.Campaign && !string.IsNullOrEmpty(badge.Message))
				{
					ShowBadgeMessage(badge);
				}
			}
		}
	}
	
	private void ShowBadgeMessage(Badge badgeData)
	{
		var popupMessage = SE9UIManager.CreateWindow<LSShopBadgeMessageOverlap>(string.Empty, true);
		popupMessage.Message = badgeData.Message;
		popupMessage.Show(false);
	}
	
	public void HideBadgeMessage()
	{
		var popupMessage = SE9UIManager.GetShownWindow<LSShopBadgeMessageOverlap>(false);
		if(popupMessage != null)
		{
			popupMessage.Close();
		}
	}
	
	public override void UpdateBadges()
	{
		base.UpdateBadges();
		
		// Refreshes the UIPanel after the base update so that badges placed in this pass are
		// redrawn by the panel.
		panel.Refresh();
	}
	
	protected override void AdjustBadgePosition(GameObject badge, GameObject targetObject)
	{
		badge.transform.parent = transform;
		SE9UnityTools.ResetTransform(badge.transform);
		badge.transform.localPosition = transform.InverseTransformPoint(targetObject.transform.position);
		// Every target must carry an LSShopTabItem, or tabItem is null here. The selected tab uses
		// selectedTabBadgeOffset in place of badgeOffset.
		var tabItem = targetObject.GetComponent<LSShopTabItem>();
		if(tabItem.IsSelected)
			badge.transform.localPosition += selectedTabBadgeOffset;
		else
			badge.transform.localPosition += badgeOffset;
	}
	
	void OnDisable()
	{
		// 「商品バッジ」のメッセージウインドウ
		HideBadgeMessage();
	}
}
