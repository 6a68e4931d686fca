/*
 * Runs a short game session in which one resident asks the player to find another resident on
 * screen. Start shows a bubble over the searcher, and tapping it picks a random other resident,
 * opens a panel, adds a tap filter to TapManager and starts a coroutine that stops the target from
 * moving. A tap whose raycast hits the target calls Resolve, which pays coins, shows thanks and
 * ends through Finish. Finish is the one teardown path: it removes the filter, releases the
 * target, closes the panel and raises Finished, and its InSession guard makes later calls do
 * nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EventLookingForOtherResident : IResidentEvent
{
	private const float THANK_YOU_DURATION = 2f;

	private const int REWARD_BASE = 10;

	private const float SHOWING_THANK_YOU_MSG_SECONDS = 2f;

	private GameObject searcherGO;

	private GameObject targetObject;

	private CharacterObjectManager characterObjectManager;

	private LSPanelLookingForOther panel;

	private LayerMask origMaskOfUICamera;

	private CharacterMoveControllerBase.Interrupter targetInterrupter;

	private Camera characterCamera;

	public PlayerCharacter Searcher { get; private set; }

	public PlayerCharacter Target { get; private set; }

	public bool InSession { get; private set; }

	public DateTime FinishedAt { get; private set; }

	public event Action<EventLookingForOtherResident> Finished;

	/// <summary>
	/// When the searcher has no scene object, searcherGO and characterCamera stay null and Start
	/// refuses to begin.
	/// </summary>
	public EventLookingForOtherResident(PlayerCharacter searcher)
	{
		characterObjectManager = CharacterObjectManager.Instance;
		Searcher = searcher;
		searcherGO = characterObjectManager.Get(searcher);
		if (searcherGO != null)
		{
			// The camera that renders the searcher's layer is the one used to raycast taps onto
			// residents.
			characterCamera = NGUITools.FindCameraForLayer(searcherGO.layer);
		}
	}

	/// <summary>
	/// Returns false when a session is already running, when no other resident exists or when the
	/// searcher has no object. InSession turns true before the bubble is tapped, so Cancel can end
	/// a session that is still waiting for that tap.
	/// </summary>
	public bool Start()
	{
		if (InSession)
		{
			return false;
		}
		if (!GetTargetableResidentObjects().Any())
		{
			return false;
		}
		if (searcherGO == null)
		{
			return false;
		}
		InSession = true;
		ResidentIconController component = searcherGO.GetComponent<ResidentIconController>();
		// The one-time delegate removes itself after the first tap, so a second tap cannot open a
		// second panel.
		component.AddOneTimeTappedDelegate(ResidentIconType.LookingForOther, delegate
		{
			ShowLookingMessage();
		});
		component.Activate(ResidentIconType.LookingForOther);
		return true;
	}

	private void ShowLookingMessage()
	{
		ResidentIconController component = searcherGO.GetComponent<ResidentIconController>();
		component.Inactivate(ResidentIconType.LookingForOther);
		// The candidates are queried again because residents may have come or gone since Start;
		// the lazy query is enumerated anew by each Any, Count and ElementAt.
		IEnumerable<GameObject> enumerable = GetTargetableResidentObjects();
		if (!enumerable.Any())
		{
			Finish();
			return;
		}
		// The integer overload excludes the upper bound, so with 3 candidates the index is 0, 1 or
		// 2.
		int index = UnityEngine.Random.Range(0, enumerable.Count());
		targetObject = enumerable.ElementAt(index);
		Target = characterObjectManager.GetModel<PlayerCharacter>(targetObject);
		panel = SE9UIManager.CreateWindow<LSPanelLookingForOther>(string.Empty);
		panel.Event = this;
		if (!panel.Show(false))
		{
			Finish();
			return;
		}
		TapManager instance = TapManager.Instance;
		// Finish removes this same method with Delegate.Remove, which matches on target and
		// method, so a new delegate instance still removes this one.
		instance.CanReceiveGesture = (Func<TapGesture, bool>)Delegate.Combine(instance.CanReceiveGesture, new Func<TapGesture, bool>(DenyAllTapGestureAndCheckTarget));
		TapManager.Instance.DenyNGUIMessageToNonNGUI();
		characterObjectManager.StartCoroutine(LockTargetMoving());
	}

	/// <summary>
	/// If the session ended while the lock was being acquired, the lock is released at once so the
	/// target is not left frozen.
	/// </summary>
	private IEnumerator LockTargetMoving()
	{
		targetInterrupter = ResidentMove.Get(targetObject).CreateInterrupter();
		yield return targetInterrupter.AcquireLock();
		if (!InSession)
		{
			targetInterrupter.Release();
			yield break;
		}
		CharacterSprite targetSprite = CharacterSprite.Get(targetObject);
		targetSprite.SetBaseMotion(CharacterMotionType.Found);
		targetSprite.SetSpeed(1f);
	}

	public void Resolve()
	{
		if (InSession)
		{
			FlyingStatusObjectManager.StartFlyingFrom(targetObject, FlyingObjectType.Melody);
			// The reward is 10 coins per player level, so level 7 pays 70.
			int reward = GetReward();
			LSGameManager.GameContext.Player.AddCoin((ProtectedInteger)reward, "FIND_MISSING_CHARACTER");
			panel.Close();
			LSPanelTopMessage.EnqueueMessage(string.Format(Localization.instance.Get("Looking_Thankyou"), reward), 2f);
			if (searcherGO != null)
			{
				ResidentIconController.Get(Searcher).ActivateTemporarily(ResidentIconType.ThankYou, 2f);
			}
			SoundManager.Instance.PlaySe(SoundManager.SeType.se08);
			LSGameManager.GameContext.Street.PlayerActivities.SearchResident(null, 1);
			Finish();
		}
	}

	public void Cancel()
	{
		if (InSession)
		{
			Finish();
		}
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
		TapManager.Instance.AllowNGUIMessageToNonNGUI();
		if (targetInterrupter != null)
		{
			targetInterrupter.Release();
		}
		if (panel != null && panel.Shown)
		{
			panel.Close();
		}
		// Finished is raised only after all cleanup, so a listener sees the session already
		// closed.
		if (this.Finished != null)
		{
			this.Finished(this);
		}
	}

	private int GetReward()
	{
		return 10 * (int)LSGameManager.GameContext.Player.Level;
	}

	/// <summary>
	/// Every resident object except the searcher's own is a candidate, matched by comparing models
	/// with Searcher.Equals.
	/// </summary>
	private IEnumerable<GameObject> GetTargetableResidentObjects()
	{
		return from residentObject in characterObjectManager.GetAllPlayerCharacterGameObjects()
			let resident = characterObjectManager.GetModel<PlayerCharacter>(residentObject)
			where !Searcher.Equals(resident)
			select residentObject;
	}

	/// <summary>
	/// Every path returns false. The tap only resolves the event, as a side effect, when its
	/// raycast hits the target.
	/// </summary>
	private bool DenyAllTapGestureAndCheckTarget(TapGesture gesture)
	{
		if (characterCamera == null)
		{
			return false;
		}
		Ray ray = characterCamera.ScreenPointToRay(gesture.Position);
		RaycastHit hitInfo;
		// The ray is limited to the layers in the character camera's culling mask.
		if (!Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, characterCamera.cullingMask))
		{
			return false;
		}
		GameObject gameObject = hitInfo.collider.gameObject;
		// A hit on a child of the target, such as a sub-collider, counts as finding the target.
		if (targetObject == gameObject || NGUITools.IsChild(targetObject.transform, gameObject.transform))
		{
			Resolve();
		}
		return false;
	}
}
