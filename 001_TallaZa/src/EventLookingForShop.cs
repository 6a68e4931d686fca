/*
 * Runs a session in which a resident asks the player to find a shop building in the current scene.
 * Start shows a bubble over the searcher; tapping it picks a random shop, preferring available
 * ones, opens a panel, adds a tap filter and sets the main 3D camera's UICamera event mask to
 * nothing, saving the old mask. A tap on a building with the target's id calls Resolve, which
 * plays effects, sends the searcher to visit that shop and counts the activity. Finish restores
 * the mask and filter, closes the panel and raises Finished, and does nothing once the session is
 * over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EventLookingForShop : IResidentEvent
{
	private const float THANK_YOU_DURATION = 2f;

	private GameObject searcherGO;

	private LSPanelLookingForShop panel;

	private LayerMask origMaskOfUICamera;

	/// <summary>
	/// Set only while a mask is held, so Finish writes back a mask only if one was actually
	/// captured.
	/// </summary>
	private bool origMaskSaved;

	public PlayerCharacter Searcher { get; private set; }

	public Building TargetShop { get; private set; }

	public bool InSession { get; private set; }

	public DateTime FinishedAt { get; private set; }

	public event Action<EventLookingForShop> Finished;

	public EventLookingForShop(PlayerCharacter searcher)
	{
		Searcher = searcher;
		searcherGO = CharacterObjectManager.Instance.Get(searcher);
	}

	public bool Start()
	{
		if (InSession)
		{
			return false;
		}
		if (!GetTargetableShops().Any())
		{
			return false;
		}
		if (searcherGO == null)
		{
			return false;
		}
		InSession = true;
		ResidentIconController component = searcherGO.GetComponent<ResidentIconController>();
		component.AddOneTimeTappedDelegate(ResidentIconType.LookingForShop, delegate
		{
			ShowLookingMessage();
		});
		component.Activate(ResidentIconType.LookingForShop);
		return true;
	}

	private void ShowLookingMessage()
	{
		ResidentIconController component = searcherGO.GetComponent<ResidentIconController>();
		component.Inactivate(ResidentIconType.LookingForShop);
		IEnumerable<Building> source = GetTargetableShops();
		if (!source.Any())
		{
			// When no shop is currently available, any shop in the scene is used instead.
			source = GetTargetableShops(false);
		}
		TargetShop = source.ElementAt(UnityEngine.Random.Range(0, source.Count()));
		panel = SE9UIManager.CreateWindow<LSPanelLookingForShop>(string.Empty);
		panel.Event = this;
		if (!panel.Show(false))
		{
			Finish();
			return;
		}
		TapManager instance = TapManager.Instance;
		instance.CanReceiveGesture = (Func<TapGesture, bool>)Delegate.Combine(instance.CanReceiveGesture, new Func<TapGesture, bool>(DenyAllTapGestureAndCheckTarget));
		UICamera uiCamera = LSGameManager.Instance.main3dCamera.GetComponent<UICamera>();
		origMaskOfUICamera = uiCamera.eventReceiverMask;
		origMaskSaved = true;
		// A mask of 0 selects no layers, so this UICamera delivers no events to scene objects
		// while the search runs.
		uiCamera.eventReceiverMask = 0;
	}

	public bool CanStart()
	{
		return CanStart(GetTargetableShops());
	}

	/// <summary>
	/// Unlike Start, this does not check whether the searcher has a scene object.
	/// </summary>
	private bool CanStart(IEnumerable<Building> targetableShops)
	{
		if (InSession || targetableShops.Count() == 0)
		{
			return false;
		}
		return true;
	}

	public void Resolve(GameObject foundShopGO)
	{
		if (!InSession)
		{
			return;
		}
		FlyingStatusObjectManager.StartFlyingFrom(foundShopGO, FlyingObjectType.Melody, null, LSGameManager.Instance.main3dCamera.camera, null);
		if (searcherGO != null)
		{
			ResidentIconController.Get(Searcher).ActivateTemporarily(ResidentIconType.ThankYou, 2f);
			// The data attached to the tapped shop's BuildingController is taken as a
			// PlayerShopBuilding and becomes the destination of the visit.
			PlayerShopBuilding playerShopBuilding = foundShopGO.GetComponent<BuildingController>().PlayerBuildingData as PlayerShopBuilding;
			ResidentMove residentMove = ResidentMove.Get(Searcher);
			// The visit aim is reserved first and the current aim is reset afterwards, which sends
			// the searcher to the found shop.
			residentMove.ReserveNextAim(new ResidentVisitToBuildingAim(Searcher, playerShopBuilding, true));
			residentMove.ResetAim();
		}
		SoundManager.Instance.PlaySe(SoundManager.SeType.se08);
		LSGameManager.GameContext.Street.PlayerActivities.SearchShop(1);
		Finish();
	}

	public void Finish()
	{
		if (!InSession)
		{
			return;
		}
		InSession = false;
		FinishedAt = LSDateTime.LocalNow;
		TapManager instance = TapManager.Instance;
		instance.CanReceiveGesture = (Func<TapGesture, bool>)Delegate.Remove(instance.CanReceiveGesture, new Func<TapGesture, bool>(DenyAllTapGestureAndCheckTarget));
		if (origMaskSaved)
		{
			UICamera component = LSGameManager.Instance.main3dCamera.GetComponent<UICamera>();
			component.eventReceiverMask = origMaskOfUICamera;
			origMaskSaved = false;
		}
		if (panel != null && panel.Shown)
		{
			panel.Close();
		}
		if (this.Finished != null)
		{
			this.Finished(this);
		}
	}

	/// <summary>
	/// With isAvailable true, only shops whose IsAvailable check passes are kept; with false, every
	/// shop in the current scene is kept. Distinct collapses several placed copies of one shop into
	/// one entry.
	/// </summary>
	private IEnumerable<Building> GetTargetableShops(bool isAvailable = true)
	{
		return (from val in LSGameManager.GameContext.ActiveStreet.PlayerBuildings.GetAllWithoutSpecialDeco()
			where val.BuildingData != null && val.BuildingData.BuildingType == buildings_building_type.Shop && val.SceneId == LSGameManager.CurrentScene && (!isAvailable || ((PlayerShopBuilding)val).IsAvailable(LSGameManager.IsPlayerScene))
			select val.BuildingData).Distinct();
	}

	/// <summary>
	/// Any placed building whose id equals the target shop's id resolves the event. Every path
	/// returns false.
	/// </summary>
	private bool DenyAllTapGestureAndCheckTarget(TapGesture gesture)
	{
		if (gesture.Selection != null)
		{
			BuildingController component = gesture.Selection.GetComponent<BuildingController>();
			if (component != null && component.PlayerBuildingData.BuildingId == TargetShop.Id)
			{
				Resolve(gesture.Selection);
			}
		}
		return false;
	}
}
