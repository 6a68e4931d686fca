using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// Disables objects which are not within red lines when scrolling the game screen.
/// </summary>
public abstract class LSInvisibleObjectDisablerBase : MonoBehaviour
{
	/// <summary>
	/// Update mode.
	/// </summary>
	public enum UpdateMode
	{
		WhenScrolled,
		WhenMovedRelatively,

		/// <summary>
		/// Always compare own position with red lines.
		/// It is advised to use this mode only when the object might be teleported.
		/// </summary>
		Always,
	}

	/// <summary>
	/// Gets whether this component awakend.
	/// </summary>
	protected bool awoken;

	/// <summary>
	/// Gets whether this component started.
	/// </summary>
	protected bool started;

	/// <summary>
	/// Cached transform.
	/// </summary>
	protected Transform cachedTrans;

	/// <summary>
	/// Visibility manager.
	/// </summary>
	protected LSVisibilityNotifier visibilityNotifier;

	/// <summary>
	/// Scroll manager.
	/// </summary>
	protected LSScrollManager scrollManager;

	protected SE9MoveEventListener moveEventListener;

	/// <summary>
	/// Camera's own transform.
	/// </summary>
	protected Transform main3dCam;

	/// <summary>
	/// Own entry to the visibility notifier.
	/// </summary>
	protected LSVisibilityNotifier.ITargetEntry visibilityNotifierEntry;

	/// <summary>
	/// Additional margin.
	/// </summary>
	public float margin = 1000f;

	/// <summary>
	/// Update mode.
	/// </summary>
	public UpdateMode updateMode = UpdateMode.WhenMovedRelatively;

	/// <summary>
	/// Whether the object is under UIRoot3d or not.
	/// </summary>
	public bool underUIRoot3D = true;

	/// <summary>
	/// Disables all targets at first.
	/// </summary>
	public bool disableTargetsAtFirst = true;

	/// <summary>
	/// Sets whether the specified target is active or not.
	/// </summary>
	/// <param name="active">If set to <c>true</c>, the object is set to active.</param>
	protected abstract void SetTargetActive(bool active);

	protected virtual void Awake()
	{
		if (awoken)
		{
			return;
		}
		awoken = true;

		LSGameManager gameManager = LSGameManager.Instance;

		cachedTrans = transform;

		scrollManager = LSScrollManager.Instance;
		visibilityNotifier = LSVisibilityNotifier.Instance;

		main3dCam = gameManager.main3dCamera.transform;
	}

	private void HandleOnScrolled(Vector3 delta)
	{
		UpdateTargetActive();
	}

	private void HandleonMoved(GameObject go, Vector3 delta)
	{
		UpdateTargetActive();
	}

	protected virtual void Start()
	{
		if (started)
		{
			return;
		}
		started = true;
		if (updateMode == UpdateMode.Always)
		{
			// Always mode polls every LateUpdate and never registers with the visibility notifier.
			UpdateManager.AddLateUpdate(this, 0, _ => UpdateTargetActive());
		}
		else
		{
			RegisterToVisibilityNotifier();
		}

		// Runs once at start so the targets match the current scroll position before any notifier
		// callback arrives.
		UpdateTargetActive();
	}

	/// <summary>
	/// Raises the enable event. Be sure to call RegisterToVisibilityNotifier.
	/// </summary>
	protected virtual void OnEnable()
	{
		if (disableTargetsAtFirst)
		{
			// Targets are hidden on every enable, until a visibility check or callback turns them
			// back on.
			SetTargetActive(false);
		}
		// Before Start the services may not be ready, so registration on the first enable is left
		// to Start.
		if (started && updateMode != UpdateMode.Always)
		{
			RegisterToVisibilityNotifier();
		}
	}

	/// <summary>
	/// Raises the disable event. Be sure to call RemoveFromVisibilityNotifier.
	/// </summary>
	protected virtual void OnDisable()
	{
		if (updateMode != UpdateMode.Always)
		{
			RemoveFromVisibilityNotifier();
		}
	}

	/// <summary>
	/// Refresh the state of this object.
	/// </summary>
	public virtual void Refresh()
	{
		if (started)
		{
			UpdateTargetActive();
		}
		else
		{
			Start();
		}
	}

	/// <summary>
	/// Registers to the visibility notifier.
	/// </summary>
	protected virtual void RegisterToVisibilityNotifier()
	{
		Action process = () => {
			if (!enabled)
			{
				return;
			}
			bool isScrollTarget = updateMode == UpdateMode.WhenMovedRelatively;
			// The entry's callbacks switch the targets as the object moves past the margin,
			// instead of polling each frame.
			var entry = visibilityNotifier.AddTarget(transform, true, isScrollTarget, this);
			entry.Margin = margin;
			entry.ApplyMarginInLocalSpace = true;
			entry.OnBecameVisible += () => SetTargetActive(true);
			entry.OnBecameInvisible += () => SetTargetActive(false);
			visibilityNotifierEntry = entry;
		};
		if (underUIRoot3D)
		{
			// Registration waits until the Root3d UIRoot reports Scaled, since the check before
			// that would use unscaled positions.
			LSCoroutineExecutor.Start(ExecuteAfterUIRoot3DScaled(process));
		}
		else
		{
			process();
		}
	}

	/// <summary>
	/// Unregisters from the visibility notifier.
	/// </summary>
	protected virtual void RemoveFromVisibilityNotifier()
	{
		if (visibilityNotifierEntry != null)
		{
			visibilityNotifier.RemoveTarget(visibilityNotifierEntry);
			visibilityNotifierEntry = null;
		}
	}

	/// <summary>
	/// Updates the target active.
	/// </summary>
	public virtual void UpdateTargetActive()
	{
		bool shouldBeActive = scrollManager.IsVisibleOnMainCamera(cachedTrans, margin);
		SetTargetActive(shouldBeActive);
	}

	/// <summary>
	/// Marks the target as either its parent or this object's transform has changed.
	/// </summary>
	public virtual void MarkAsPositionChanged()
	{
		// Only WhenScrolled entries need a manual nudge; WhenMovedRelatively entries are
		// registered as scroll targets.
		if (updateMode == UpdateMode.WhenScrolled && visibilityNotifierEntry != null)
		{
			visibilityNotifierEntry.MarkAsPositionChanged();
		}
	}

	protected virtual void OnDestroy()
	{
		if (scrollManager != null)
		{
			scrollManager.OnScrolled -= HandleOnScrolled;
		}
		if (moveEventListener != null)
		{
			moveEventListener.onMoved -= HandleonMoved;
		}
	}

	protected IEnumerator ExecuteAfterUIRoot3DScaled(Action action)
	{
		SE9UIRoot uiRoot3D = null;
		// Stops once this object is destroyed, so the action never runs on a dead component.
		while (gameObject != null)
		{
			if (uiRoot3D == null)
			{
				GameObject uiRoot3DGO = GameObject.FindWithTag("Root3d");
				if (uiRoot3DGO != null)
				{
					uiRoot3D = uiRoot3DGO.GetComponent<SE9UIRoot>();
				}
			}

			if (uiRoot3D != null && uiRoot3D.Scaled)
			{
				action();
				yield break;
			}
			// Polls once per frame until Root3d exists and is scaled.
			yield return null;
		}
	}
}

/// <summary>
/// Disables objects which are not within red lines when scrolling the game screen.
/// </summary>
public abstract class LSInvisibleObjectDisablerBase<T> : LSInvisibleObjectDisablerBase
	where T : UnityEngine.Object
{
	/// <summary>The targets.</summary>
	public T[] targets;

	/// <summary>
	/// Updates the target active.
	/// </summary>
	public override void UpdateTargetActive()
	{
		// With no targets there is nothing to switch, so the visibility check is skipped.
		if (targets == null || targets.Length == 0)
		{
			return;
		}
		base.UpdateTargetActive();
	}

	/// <summary>
	/// Sets whether the specified target is active or not.
	/// </summary>
	/// <param name="active">If set to <c>true</c>, the object is set to active.</param>
	protected override void SetTargetActive(bool active)
	{
		if (targets == null)
		{
			return;
		}

		for (int i = 0, len = targets.Length; i < len; ++i)
		{
			SetTargetActive(targets[i], active);
		}
	}

	/// <summary>
	/// Sets whether the specified target is active or not.
	/// </summary>
	/// <param name="target">The target that is set its active state.</param>
	/// <param name="active">If set to <c>true</c>, the target is set to active.</param>
	protected abstract void SetTargetActive(T target, bool active);

	/// <summary>
	/// Adds a target.
	/// </summary>
	/// <param name="target">Target.</param>
	public virtual void AddTarget(T target)
	{
		if (target == null)
		{
			return;
		}

		SE9ArrayUtility.Add(ref targets, target);

		// After Awake the new target is synced at once to the current visibility; before Awake it
		// waits for Start.
		if (awoken)
		{
			bool shouldBeActive = scrollManager.IsVisibleOnMainCamera(cachedTrans, margin);
			SetTargetActive(target, shouldBeActive);
		}
	}

	/// <summary>
	/// Adds targets.
	/// </summary>
	/// <param name="targets">targets.</param>
	public virtual void AddTargets(T[] targets)
	{
		// A null array throws here, unlike AddTarget, which ignores null.
		if (targets.Length == 0)
		{
			return;
		}

		SE9ArrayUtility.AddRange(ref this.targets, targets);

		if (awoken)
		{
			bool shouldBeActive = scrollManager.IsVisibleOnMainCamera(cachedTrans, margin);
			for (int i = 0; i < targets.Length; i++)
			{
				SetTargetActive(targets[i], shouldBeActive);
			}
		}
	}

	/// <summary>
	/// Removes the target.
	/// </summary>
	/// <param name="target">Target.</param>
	public virtual void RemoveTarget(T target)
	{
		if (target == null)
		{
			return;
		}
		SE9ArrayUtility.Remove(ref targets, target);
	}

}
