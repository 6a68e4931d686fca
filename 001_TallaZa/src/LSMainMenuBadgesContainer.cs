/*
 * Extends the base badge placement for the main menu. Besides the badges on menu targets, it shows
 * a single trigger badge next to triggerObject while the menu is closed; clicking that badge fades
 * the menu in. The trigger badge uses one lazily created object per type, which is hidden on reset
 * instead of being pooled. Badges are marked as displayed only while the menu is opened or
 * opening, so badges placed while it is closed still count as unseen.
 */
using System.Linq;
using UnityEngine;

public class LSMainMenuBadgesContainer : LSBadgesContainer
{
	public GameObject triggerObject;
	public Vector3 triggerBadgeOffset;
	public int triggerBadgeLayer;
	public float triggerBadgeScale = 0.8f;
	
	public GameObject triggerNewBadgePrefab;
	public GameObject triggerCampaignBadgePrefab;
	
	private GameObject triggerNewBadge;
	private GameObject triggerCampaignBadge;
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	public override void UpdateBadges()
	{
		base.UpdateBadges();
		
		var state = MainMenuController.Instance.State;
		// The trigger badge appears only when the menu is closed or closing, no shop, items or
		// ticket panel is shown, and the scene is a player scene; otherwise the base reset has
		// already hidden it.
		if(state == MainMenuState.Closed || state == MainMenuState.Closing)
		{
			if(!SE9UIManager.WindowIsShown<LSShopMenuMainPanel>(false) && 
				!SE9UIManager.WindowIsShown<LSPanelItems>(false) && 
				!SE9UIManager.WindowIsShown<LSTakarakujiMyTicketPanel>(false) && 
				LSGameManager.IsPlayerScene)
			{
				UpdateTriggerBadge();
			}
		}
	}
	
	private void UpdateTriggerBadge()
	{
		// Picks one badge from those the base update placed, campaign first. For example, a new
		// badge on one target and a campaign badge on another give the campaign trigger badge.
		var badgeData = targetObjectsToBadges.Values
			.OrderBy(b => b.BadgeType == badges_badge_type.Campaign ? 0 : 1)
			.FirstOrDefault(b => b != null);
		if(badgeData == null)
			return;
		var badgeObject = GetTriggerBadgeObject(badgeData);
		if(badgeObject == null)
			return;
		
		// Same placement steps as AdjustBadgePosition, but measured from triggerObject with its
		// own offset; the scale is multiplied by triggerBadgeScale after the transform reset.
		badgeObject.transform.parent = transform;
		SE9UnityTools.ResetTransform(badgeObject.transform);
		badgeObject.transform.localPosition = transform.InverseTransformPoint(triggerObject.transform.position);
		badgeObject.transform.localPosition += triggerBadgeOffset;
		badgeObject.transform.localScale *= triggerBadgeScale;
	}
	
	public override void ResetBadges()
	{
		base.ResetBadges();
		
		// Trigger badges are deactivated, not destroyed, so GetTriggerBadgeObject can reuse them
		// on the next update.
		if(triggerNewBadge != null)
			triggerNewBadge.SetActive(false);
		if(triggerCampaignBadge != null)
			triggerCampaignBadge.SetActive(false);
	}
	
	protected GameObject GetTriggerBadgeObject(Badge badgeData)
	{
		GameObject triggerBadgeObject;
		if(badgeData.BadgeType == badges_badge_type.New)
		{
			// Created once per type on first need and reused afterwards; the click handler is
			// attached only at creation, so it is never added twice.
			if(triggerNewBadge == null)
			{
				triggerNewBadge = Instantiate(triggerNewBadgePrefab) as GameObject;
				UIEventListener.Get(triggerNewBadge).onClick += _ => {
					MainMenuController.Instance.FadeInMenu();
				};
			}
			triggerBadgeObject = triggerNewBadge;
		}
		else if(badgeData.BadgeType == badges_badge_type.Campaign)
		{
			if(triggerCampaignBadge == null)
			{
				triggerCampaignBadge = Instantiate(triggerCampaignBadgePrefab) as GameObject;
				UIEventListener.Get(triggerCampaignBadge).onClick += _ => {
					MainMenuController.Instance.FadeInMenu();
				};
			}
			triggerBadgeObject = triggerCampaignBadge;
		}
		else
		{
			Debug.LogWarning("unknown badge type: "+badgeData.BadgeType);
			return null;
		}
		// Activated again here because ResetBadges deactivates it on every update; the layer comes
		// from triggerBadgeLayer, not from this container's layer.
		triggerBadgeObject.SetActive(true);
		NGUITools.SetLayer(triggerBadgeObject, triggerBadgeLayer);
		return triggerBadgeObject;
	}
	
	protected override void ShowBadge(GameObject targetObject, Badge badgeData)
	{
		var badgeObject = GetBadgeObject(badgeData);
		if(badgeObject == null)
			return;
		
		AdjustBadgePosition(badgeObject, targetObject);
		// With displayNewBadgeOnlyOnce, a new badge keeps appearing until it has been shown once
		// while the menu is open or opening.
		var state = MainMenuController.Instance.State;
		if(state == MainMenuState.Opened || state == MainMenuState.Opening)
		{
			var badgeStatus = badgeStatuses.GetStatus(badgeData);
			badgeStatus.IsOnceDisplayed = true;
		}
	}
}
