/*
 * Manages one sprite-bearing object (floor, wallpaper, pin or combo background) through two
 * visibility ranges. Inside the inner margin, renderers are enabled and the sprite is loaded at
 * once. Entering the wider marginToLoadDelay range queues a deferred load, and leaving it unloads
 * the sprite. The deferred load keeps re-enqueueing itself on a task queue until scrolling slows
 * below a threshold while the game is Playing. IsSpriteLoaded gates both load paths, and
 * spriteChanged forces one reload after OnSpriteChanged. Loading checks the type flags as floor,
 * wallpaper, pin, combo, while unloading checks combo first.
 */
using System;

using UnityEngine;

/// <summary>
/// Disables objects which are not within red lines when scrolling the game screen.
/// </summary>
public class LSInvisibleSprite : LSInvisibleObjectDisablerBase
{
	/// <summary>The target whether combo or not.</summary>
	public bool isCombo;

	/// <summary>The target whether floor or not.</summary>
	public bool isFloor;

	/// <summary>The target whether wallpaper or not.</summary>
	public bool isWallpaper;

	/// <summary>The target whether pin or not.</summary>
	public bool isPin;

	/// <summary>Floor controller.</summary>
	public FloorController floorController;

	/// <summary>Wallpaper controller.</summary>
	public WallpaperController wallpaperController;

	/// <summary>Pin controller.</summary>
	public PinController pinController;

	/// <summary>The SsSprite.</summary>
	public SsSprite ssSprite;

	/// <summary>The UISprite.</summary>
	public UISprite uiSprite;

	/// <summary>UITexture.</summary>
	public UITexture uITexture;

	/// <summary>The combo.</summary>
	public Combo combosTableItem;

	/// <summary>The combo manager.</summary>
	private ComboManager comboManager;

	/// <summary>Task queue to load and unload sprite.</summary>
	private SE9UpdateTaskQueue animationUpdateQueue;

	/// <summary>Whether this component destroyed or not.</summary>
	private bool destroyed;

	/// <summary>Whether the sprite changed or not.</summary>
	private bool spriteChanged;

	/// <summary>Own entry to the visibility notifier.</summary>
	private LSVisibilityNotifier.ITargetEntry visibilityNotifierEntryToLoadDelay;

	/// <summary>Additional margin.</summary>
	public float marginToLoadDelay = 1000f;

	/// <summary>The threshold to load sprite immediately.</summary>
	public float scrollDeltaThresholdToLoadDelay = 0.05f;

	#region implemented abstract members of LSInvisibleObjectDisablerBase
	/// <summary>
	/// base.Awake must run first because it sets scrollManager and visibilityNotifier, which later
	/// methods use.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		animationUpdateQueue = SE9UpdateTaskQueue.GetInstance("LSInvisibleSprite.AnimationUpdater");

		cachedTrans = transform;

		// comboManager is only read in the combo branch of LoadSpriteImmediately.
		if (isCombo)
		{
			comboManager = ComboManager.Instance;
		}
	}

	protected override void Start()
	{
		// In Always mode no notifier entries are registered, so this loop only loads and
		// UnloadSprite is never reached.
		base.Start();

		if (updateMode == UpdateMode.Always)
		{
			UpdateManager.AddLateUpdate(this, 0, _ => {
				bool rectWithMarginIntersectsScreenEdge = scrollManager.IsVisibleOnMainCamera(cachedTrans, marginToLoadDelay);
				if (rectWithMarginIntersectsScreenEdge)
				{
					LoadSpriteDelay();
				}
			});
		}
	}

	protected override void RegisterToVisibilityNotifier()
	{
		// The base call registers the inner-margin entry; this adds a second entry for the same
		// transform with the wider margin.
		base.RegisterToVisibilityNotifier();

		Action process = () => {
			// Checked when the process actually runs, which can be frames later after waiting for
			// the root to scale.
			if (!enabled)
			{
				return;
			}
			bool isScrollTarget = updateMode == UpdateMode.WhenMovedRelatively;
			var entry = visibilityNotifier.AddTarget(cachedTrans, true, isScrollTarget, this);
			entry.Margin = marginToLoadDelay;
			entry.ApplyMarginInLocalSpace = true;
			entry.OnBecameVisible += () => LoadSpriteDelay();
			entry.OnBecameInvisible += () => UnloadSprite();
			visibilityNotifierEntryToLoadDelay = entry;
		};
		if (underUIRoot3D)
		{
			LSCoroutineExecutor.Start(ExecuteAfterUIRoot3DScaled(process));
		}
		else
		{
			process();
		}
	}

	protected override void RemoveFromVisibilityNotifier()
	{
		// Both entries are nulled after removal, so a repeated disable does nothing.
		base.RemoveFromVisibilityNotifier();

		if (visibilityNotifierEntryToLoadDelay != null)
		{
			visibilityNotifier.RemoveTarget(visibilityNotifierEntryToLoadDelay);
			visibilityNotifierEntryToLoadDelay = null;
		}
	}

	public override void UpdateTargetActive()
	{
		bool shouldBeActive = scrollManager.IsVisibleOnMainCamera(cachedTrans, margin);
		SetTargetActive(shouldBeActive);
		// With both margins at their default 1000, this second test matches the first, so a
		// deferred load is queued here only when marginToLoadDelay is larger.
		if (!shouldBeActive)
		{
			bool rectWithMarginIntersectsScreenEdge = scrollManager.IsVisibleOnMainCamera(cachedTrans, marginToLoadDelay);
			if (rectWithMarginIntersectsScreenEdge)
			{
				LoadSpriteDelay();
			}
		}
	}

	protected override void SetTargetActive(bool active)
	{
		// The sprite is loaded before the renderers are enabled; the call returns at once if the
		// sprite is already loaded.
		if (active)
		{
			LoadSpriteImmediately();
		}
		if (ssSprite != null)
		{
			// Either the component or its renderer being out of step causes both to be set.
			if (ssSprite.enabled != active || ssSprite.renderer.enabled != active)
			{
				ssSprite.enabled = active;
				ssSprite.renderer.enabled = active;
			}
		}
		if (uiSprite != null)
		{
			if (uiSprite.enabled != active)
			{
				uiSprite.enabled = active;
				if (active)
				{
					uiSprite.Update();
				}
			}
		}
		if (uITexture != null)
		{
			if (uITexture.enabled != active)
			{
				uITexture.enabled = active;
				if (active)
				{
					uITexture.Update();
				}
			}
		}
	}
	#endregion

	/// <summary>
	/// Called when sprite changed.
	/// </summary>
	public void OnSpriteChanged()
	{
		// A disabled component ignores the notice and leaves spriteChanged untouched.
		if (!enabled)
		{
			return;
		}

		spriteChanged = true;
		UpdateTargetActive();
	}

	/// <summary>
	/// Loads the sprite immediately.
	/// </summary>
	private void LoadSpriteImmediately()
	{
		if (gameObject == null || IsSpriteLoaded())
		{
			return;
		}

		// Captured before spriteChanged is cleared below, so the pin still learns that this load
		// follows a change.
		bool spriteHasBeenChanged = spriteChanged;

		if (isFloor)
		{
			if (floorController != null)
			{
				floorController.UpdateSprite();
			}
		}
		else if (isWallpaper)
		{
			if (wallpaperController != null)
			{
				wallpaperController.UpdateSprite();
			}
		}
		else if (isPin)
		{
			// A pin still under construction loads nothing, yet spriteChanged is cleared below
			// anyway.
			if (pinController != null && pinController.IsConstructionCompleted)
			{
				pinController.LoadAnimation(spriteHasBeenChanged);
			}
		}
		else if (isCombo && combosTableItem != null)
		{
			if (combosTableItem.BackgroundImageSpriteId > 0)
			{
				comboManager.UpdateComboBackground(combosTableItem, uiSprite, ssSprite);
			}
			else if (combosTableItem.BackgroundAnimationAssetBundleId > 0)
			{
				comboManager.UpdateComboBackground(combosTableItem, uiSprite, ssSprite);
			}
		}

		// Cleared whichever branch ran, including when none matched.
		spriteChanged = false;
	}

	/// <summary>
	/// Loads the sprite delay.
	/// </summary>
	private void LoadSpriteDelay()
	{
		if (gameObject == null || IsSpriteLoaded()) {
			return;
		}

		// Combos, pins under construction and objects with no type flag never become urgent, so
		// nothing is queued for them; they load only through the inner range.
		bool isUrgent = false;

		if (isFloor || isWallpaper)
		{
			isUrgent = true;
		}
		else if (isPin)
		{
			if (pinController.IsConstructionCompleted)
			{
				isUrgent = true;
			}
		}
		else if (isCombo)
		{
			isUrgent = false;
		}

		if (isUrgent)
		{
			Action action = null;
			// Declared before assignment so the lambda can enqueue itself again.
			action = () =>{
				if (destroyed)
				{
					return;
				}
				var scrollManager = LSScrollManager.Instance;
				var rectWithMargin = scrollManager.IsVisibleOnMainCamera(cachedTrans, marginToLoadDelay);
				// If the object has left the wider range by now, the chain ends without loading;
				// re-entering the range queues a new one.
				if (!rectWithMargin)
				{
					return;
				}
				// With threshold 0.05, a delta of 0.2 re-enqueues; a later turn with 0.01 while
				// Playing loads. The chain repeats for as long as neither condition holds.
				if (scrollManager.LastScrollDelta < scrollDeltaThresholdToLoadDelay && LSGameManager.GameState == LSGameState.Playing)
				{
					LoadSpriteImmediately();
				}
				else
				{
					animationUpdateQueue.Enqueue(action);
				}
			};
			// Each call starts a new chain, so one object can have several pending; the ones that
			// run after a load return early through IsSpriteLoaded.
			animationUpdateQueue.Enqueue(action);
			return;
		}
	}

	/// <summary>
	/// Unloads the sprite.
	/// </summary>
	private void UnloadSprite()
	{
		if (isCombo)
		{
			if (combosTableItem != null)
			{
				ComboManager.Instance.UnloadComboBackground(combosTableItem, uiSprite, ssSprite);
			}
		}
		else if (isFloor)
		{
			if (floorController != null)
			{
				floorController.UnloadSprite();
			}
		}
		else if (isWallpaper)
		{
			if (wallpaperController != null)
			{
				wallpaperController.UnloadSprite();
			}
		}
		else if (isPin)
		{
			if (pinController != null)
			{
				pinController.UnloadAnimation();
			}
		}
	}

	/// <summary>
	/// Ises the sprite loaded.
	/// </summary>
	/// <returns><c>true</c>, if sprite loaded was ised, <c>false</c> otherwise.</returns>
	private bool IsSpriteLoaded()
	{
		// A pending change reports not loaded for every type.
		if (spriteChanged)
		{
			return false;
		}

		if (isPin)
		{
			// A pin without an SsSprite counts as loaded, so both load paths skip it.
			if (ssSprite == null)
			{
				return true;
			}
			else
			{
				return ssSprite.Animation != null;
			}
		}
		else if (isFloor || isWallpaper)
		{
			return uiSprite.atlas != null;
		}
		else if (isCombo && combosTableItem != null)
		{
			// BackgroundType values other than these two fall through to true.
			switch (combosTableItem.BackgroundType)
			{
				case ComboBackgroundType.Static:
					return uiSprite.atlas != null;
				case ComboBackgroundType.Animation:
					return ssSprite.Animation != null;
			}
		}

		return true;
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Set after the base method unsubscribes; queued chains read it and stop.
		destroyed = true;
	}
}
