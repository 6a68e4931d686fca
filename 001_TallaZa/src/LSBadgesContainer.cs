/*
 * Places pooled New and Campaign badge objects over target objects chosen by each badge's
 * TargetId. On every scene switch, UpdateBadges returns all placed badges to their pools. It then
 * filters the game's badge list by place id, player language, display term and current scene, and
 * maps each target to the first badge that reaches it. Finally it shows one pooled object per
 * mapped target and marks that badge's status as displayed. Awake must run first, because it sets
 * the statuses and pools that every later call uses. Subclasses change placement, showing and
 * object lookup through the virtual methods.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class LSBadgesContainer : MonoBehaviour
{
	public badges_place_id placeId;
	public GameObject newBadgePrefab;
	public GameObject campaignBadgePrefab;
	public GameObject[] badgeTargets;
	public Vector3 badgeOffset;
	public bool displayNewBadgeOnlyOnce;
	
	/// <summary>
	/// Badge objects taken from each pool during the current update, kept so ResetBadges can return
	/// every one of them to the pool it came from.
	/// </summary>
	private List<GameObject> newBadges = new List<GameObject>();
	private List<GameObject> campaignBadges = new List<GameObject>();
	protected PlayerBadgeStatusSet badgeStatuses;
	/// <summary>
	/// Target object to the badge shown on it; rebuilt by each UpdateBadges and read by subclasses
	/// after the base update has run.
	/// </summary>
	protected Dictionary<GameObject, Badge> targetObjectsToBadges = new Dictionary<GameObject, Badge>();
	private SE9PrefabObjectPool newBadgesPool;
	private SE9PrefabObjectPool campaignBadgesPool;
	
	protected virtual void Awake()
	{
		badgeStatuses = LSGameManager.GameContext.Street.PlayerBadgeStatuses;
		newBadgesPool = SE9PrefabObjectPool.GetPool(newBadgePrefab);
		campaignBadgesPool = SE9PrefabObjectPool.GetPool(campaignBadgePrefab);
		// Paired with the removal in OnDestroy, so the manager does not keep a handler for a
		// destroyed container.
		LSGameManager.Instance.OnSceneSwitched += OnSceneSwitched;
	}
	
	private void OnSceneSwitched()
	{
		UpdateBadges();
	}
	
	public virtual void UpdateBadges()
	{
		ResetBadges();
		
		var currentScene = LSGameManager.CurrentScene;
		var player = LSGameManager.GameContext.Player;
		var badges = LSGameManager.GameContext.Badges
			.Where(b => b.PlaceId == placeId)
			.Where(b => b.IsActiveWithLanguage(player.Language))
			.Where(b => b.IsWithinDisplayTerm() && b.IsDisplayableIn(currentScene))
			.OrderBy(b => b.BadgeType == badges_badge_type.Campaign ? 0 : 1);
		foreach(var badgeData in badges)
		{
			// IsOnceDisplayed is set by ShowBadge; on later updates it is what the New-badge skip
			// below checks.
			var badgeStatus = badgeStatuses.GetStatus(badgeData);
			// 「New」バッジは一回だけ表示
			if(displayNewBadgeOnlyOnce && badgeData.BadgeType == badges_badge_type.New && badgeStatus.IsOnceDisplayed)
				continue;
			var targetObject = FindTargetObject(badgeData);
			if(targetObject == null)
				continue;
			
			// The first badge to reach a target wins, so when a campaign badge and a new badge
			// both point at target 2, only the campaign badge is shown there.
			if(!targetObjectsToBadges.ContainsKey(targetObject))
				targetObjectsToBadges[targetObject] = badgeData;
		}
		
		foreach(var targetObject in targetObjectsToBadges.Keys)
		{
			var badgeData = targetObjectsToBadges[targetObject];
			if(badgeData == null)
				continue;
			
			ShowBadge(targetObject, badgeData);
		}
	}
	
	protected virtual void ShowBadge(GameObject targetObject, Badge badgeData)
	{
		var badgeObject = GetBadgeObject(badgeData);
		if(badgeObject == null)
			return;
		
		AdjustBadgePosition(badgeObject, targetObject);
		var badgeStatus = badgeStatuses.GetStatus(badgeData);
		// This flag feeds the displayNewBadgeOnlyOnce skip in UpdateBadges on later passes.
		badgeStatus.IsOnceDisplayed = true;
	}
	
	public virtual void ResetBadges()
	{
		// The map is cleared first so that subclasses reading it after a reset see no stale
		// targets. Each pooled object is then saved back before its list is emptied.
		targetObjectsToBadges.Clear();
		foreach(var badgeObject in newBadges)
		{
			newBadgesPool.Save(badgeObject, true);
		}
		newBadges.Clear();
		foreach(var badgeObject in campaignBadges)
		{
			campaignBadgesPool.Save(badgeObject, true);
		}
		campaignBadges.Clear();
	}
	
	protected virtual GameObject FindTargetObject(Badge badgeData)
	{
		// TargetId is 1-based: id 1 maps to badgeTargets[0]. An id of 0, a negative id, or an id
		// above the array length logs a warning and returns null, which UpdateBadges skips.
		if(0 < badgeData.TargetId && badgeData.TargetId <= badgeTargets.Length)
			return badgeTargets[badgeData.TargetId-1];
		Debug.LogWarning("target id out of range: "+badgeData.TargetId);
		return null;
	}
	
	protected virtual GameObject GetBadgeObject(Badge badgeData)
	{
		GameObject badgeObject;
		// Each object is recorded in the list matching its pool, so ResetBadges returns it to the
		// right pool; any other badge type gets no object.
		if(badgeData.BadgeType == badges_badge_type.New)
		{
			badgeObject = newBadgesPool.Get() as GameObject;
			newBadges.Add(badgeObject);
		}
		else if(badgeData.BadgeType == badges_badge_type.Campaign)
		{
			badgeObject = campaignBadgesPool.Get() as GameObject;
			campaignBadges.Add(badgeObject);
		}
		else
		{
			Debug.LogWarning("unknown badge type: "+badgeData.BadgeType);
			return null;
		}
		// Gives the pooled badge this container's layer, applied through NGUITools to the badge
		// and its children.
		NGUITools.SetLayer(badgeObject, gameObject.layer);
		return badgeObject;
	}
	
	protected virtual void AdjustBadgePosition(GameObject badge, GameObject targetObject)
	{
		// The badge is parented here and its transform reset, then the target's world position is
		// converted to local space and badgeOffset is added. For example, a target at local
		// (100,50,0) with offset (20,20,0) puts the badge at (120,70,0).
		badge.transform.parent = transform;
		SE9UnityTools.ResetTransform(badge.transform);
		badge.transform.localPosition = transform.InverseTransformPoint(targetObject.transform.position);
		badge.transform.localPosition += badgeOffset;
	}
	
	void OnDestroy()
	{
		var gameManager = LSGameManager.Instance;
		// The manager may already be gone during teardown, so the null check avoids touching it.
		if(gameManager != null)
		{
			gameManager.OnSceneSwitched -= OnSceneSwitched;
		}
	}
}
