/*
 * Drives one pooled ghost that drifts horizontally across the scrolling street view. ObakeManager
 * places the ghost and calls Set, which picks its speed, fade times, assets and direction and
 * starts a tween toward that side. Update then compares the ghost's position with the scroll
 * manager's visible bounds. Depending on the case, it wraps the ghost to the other edge while the
 * view scrolls, fades it out, or hands it back to the manager once it passes the far edge. A tap
 * on a tappable ghost grants its item and plays a one-shot tap animation that also ends in
 * SaveObake. Set and Update rely on the scroll manager, collider and mesh filter cached in
 * OnGetFromPool.
 */
using System;
using System.Linq;
using UnityEngine;

using TallaZa.Data;

public class ObakeController : PasserbyMoverBase
{
	/// <summary>
	/// お化けが出現するスクール方向
	/// Scroll direction of appearing Obake
	/// </summary>
	public enum SCROLL_STATE
	{
		none,
		left,
		right,
	}
	/// <summary>
	/// お化け出現時のスクロール方向
	/// Appearing Of scroll direction
	/// </summary>
	public enum LANDSCAPE_ORIENTATION
	{
		right,
		left,
	}
	/// <summary>
	/// お化け移動のタイプ
	/// Type move Obake
	/// </summary>
	public enum TWEEN_DIRECTION_TYPE
	{
		none,
		right,
		left,
	}
	/// <summary>
	/// お化けの状態
	/// State of Obake
	/// </summary>
	public enum OBAKE_STATE
	{
		none,
		move,
		feedin,
		feedout,
		tap
	}

	public const float OBAKE_FADE_IN_TIME = 3f;
	public const float OBAKE_FADE_OUT_TIME = 3f;
	public const float OBAKE_DEFAULT_MOVE_SPEED = 100f;
	float obakeSpeed = 200f;
	float obakeFadeInTime = 2f;
	float obakeFadeOutTime = 2f;
	public const float OBAKE_FADE_START_X = 500f;
	public const float OBAKE_MINIMUM_SCROLL = 5f;
	LANDSCAPE_ORIENTATION orientation = LANDSCAPE_ORIENTATION.left;

	public Obake obakeData { get; set; }
	/// <summary>
	/// Left visible bound seen on the previous frame; Update compares it with the current one to
	/// tell the scroll direction.
	/// </summary>
	private float beforScreenX;

	private LSScrollManager scrollManager;
	private SCROLL_STATE scrollState = SCROLL_STATE.none;
	public UITweener colorTweener { get; set; }
	private OBAKE_STATE obakeState = OBAKE_STATE.none;
	private ObakeAssets obakeAssets;
	private BoxCollider boxCollider;
	private Transform parentTrans;
	private Renderer spriteRenderer;
	private MeshFilter meshFilter;

	public GameObject ssSpriteObject;

	/// <summary>
	/// Subscribes to section additions, which SaveObake removes again, and resets the sprite tint
	/// to opaque white so no tint or transparency from an earlier use carries over.
	/// </summary>
	void OnGetFromPool()
	{
		this.scrollManager = SE9Singleton<LSScrollManager>.Instance;
		SE9Singleton<LSSectionManager>.Instance.OnAddSection += OnAddSectionEvent;
		
		this.boxCollider = gameObject.collider as BoxCollider;
		this.spriteRenderer = ssSpriteObject.renderer;
		this.meshFilter = spriteRenderer.GetComponent<MeshFilter>();
		var colorTween = ssSpriteObject.GetComponent<SsSprite>();
		if (colorTween != null)
		{
			colorTween.mulColor = Color.white;
		}
	}

	void Update()
	{
		if (parentTrans == null)
		{
			parentTrans = transform.parent.transform;
		}

		if (parentTrans != null && obakeData.IsTappable)
		{
			// The box collider follows the current mesh bounds every frame while the ghost is
			// tappable; its depth is forced to 1 so the box keeps thickness for raycasts against a
			// flat mesh.
			var bound = meshFilter.sharedMesh.bounds;
			var s = bound.size;
			s.z = 1f;
			boxCollider.size = s;
			boxCollider.center = bound.center;
		}

		if (obakeState != OBAKE_STATE.none)
		{
			// A left bound that grew by more than OBAKE_MINIMUM_SCROLL since the last frame counts
			// as scrolling right, and one that shrank by more counts as scrolling left; e.g. 100
			// then 108 gives right, while 100 then 103 gives none.
			if (beforScreenX < scrollManager.LeftLocalBoundX - OBAKE_MINIMUM_SCROLL)
			{
				scrollState = SCROLL_STATE.right;
			}
			else if (beforScreenX > scrollManager.LeftLocalBoundX + OBAKE_MINIMUM_SCROLL)
			{
				scrollState = SCROLL_STATE.left;
			}
			else
			{
				scrollState = SCROLL_STATE.none;
			}
			beforScreenX = scrollManager.LeftLocalBoundX;
		}

		float obakeWidthSize;
		var bounds = meshFilter.sharedMesh.bounds;
		var size = bounds.size;
		obakeWidthSize = size.x;
		// While the view is scrolling, a moving ghost that falls behind the trailing screen edge is
		// wrapped to the other side instead of leaving.
		if (scrollState != SCROLL_STATE.none && obakeState == OBAKE_STATE.move)
		{
			if ((scrollState == SCROLL_STATE.left && transform.localPosition.x >= scrollManager.RightLocalBoundX) || (scrollState == SCROLL_STATE.right && transform.localPosition.x <= scrollManager.LeftLocalBoundX))
			{
				RelocationObake();
			}
		}
		else if (obakeState == OBAKE_STATE.move && orientation == LANDSCAPE_ORIENTATION.right)
		{
			// A right-moving fading ghost starts its fade-out 500 units before the right bound,
			// and leaving the move state stops this check from firing again. A non-fading ghost is
			// pooled only once its x is half its mesh width past the bound; e.g. a bound of 1000
			// and a width of 200 give 1100.
			if (obakeData.IsGraduallyFeedOutToTransparent == 1 && transform.localPosition.x >= scrollManager.RightLocalBoundX - OBAKE_FADE_START_X)
			{
				obakeState = OBAKE_STATE.feedout;
				StartTweenAlpha();
			}
			else if (obakeData.IsGraduallyFeedOutToTransparent == 0 && transform.localPosition.x >= scrollManager.RightLocalBoundX + obakeWidthSize / 2)
			{
				SaveObake();
			}
		}
		else if (obakeState == OBAKE_STATE.move && orientation == LANDSCAPE_ORIENTATION.left)
		{
			// Mirror of the right-moving case, measured against the left bound.
			if (obakeData.IsGraduallyFeedOutToTransparent == 1 && transform.localPosition.x <= scrollManager.LeftLocalBoundX + OBAKE_FADE_START_X)
			{
				obakeState = OBAKE_STATE.feedout;
				StartTweenAlpha();
			}
			else if (obakeData.IsGraduallyFeedOutToTransparent == 0 && transform.localPosition.x <= scrollManager.LeftLocalBoundX - obakeWidthSize / 2)
			{
				SaveObake();
			}
		}
	}

	public void Set(Obake item)
	{
		obakeData = item;
		// Starting from the current bound means the first scroll check sees no movement.
		this.beforScreenX = scrollManager.LeftLocalBoundX;
		obakeState = OBAKE_STATE.feedin;
		// e.g. a MoveSpeed of 2 gives a speed of 200 and fade times of 1.5 seconds each.
		obakeSpeed = OBAKE_DEFAULT_MOVE_SPEED * obakeData.MoveSpeed;
		obakeFadeInTime = OBAKE_FADE_IN_TIME / obakeData.MoveSpeed;
		obakeFadeOutTime = OBAKE_FADE_OUT_TIME / obakeData.MoveSpeed;

		boxCollider.enabled = obakeData.IsTappable ? true : false;
		SetObakeAsset();
		if (obakeAssets != null)
		{
			SetAnimation(obakeAssets.anim);
		}
		// Fading ghosts start fully transparent and stay in feedin until StartTweenAlpha's fade-in
		// finishes. Other ghosts go straight to move, and StartTweenAlpha does nothing for them.
		if (obakeData.IsGraduallyFeedOutToTransparent == 1)
		{
			this.colorTweener = TweenSsSpriteColor.Begin(ssSpriteObject, 0f, new Color(1f, 1f, 1f, 0f));
		} else {
			obakeState = OBAKE_STATE.move;
		}
		// Orientation must be decided before ObakeMoveTo, whose target side depends on it;
		// DecisionOrientation reads the position the manager assigned before calling Set.
		DecisionOrientation();
		ObakeMoveTo();
		StartTweenAlpha();
	}

	protected virtual void SetAnimation(SsAnimation anim)
	{
		var sprite = ssSpriteObject.GetComponent<SsSprite>();
		if (sprite == null)
		{
			sprite = NGUITools.AddChild<SsSprite>(ssSpriteObject);
		}
		sprite.Animation = anim;
		// The normal animation gets PlayCount 0 and a random start frame between 0 and EndFrame,
		// unlike the tap animation, which plays once from frame 0.
		sprite.PlayCount = 0;
		sprite.AnimFrame = UnityEngine.Random.Range(0f, anim.EndFrame);
	}

	protected virtual void SetTapAnimation(SsAnimation anim)
	{
		var sprite = ssSpriteObject.GetComponent<SsSprite>();
		if (sprite == null)
		{
			sprite = NGUITools.AddChild<SsSprite>(ssSpriteObject);
		}
		sprite.Animation = anim;
		sprite.AnimFrame = 0;
		sprite.PlayCount = 1;
		// Obakeを保存する
		// Save Obake
		sprite.AnimationFinished -= OnTapAnimationFinished;
		sprite.AnimationFinished += OnTapAnimationFinished;

	}

	private void OnTapAnimationFinished(SsSprite _)
	{
		SaveObake();
	}
	/// <summary>
	/// Runs when the view scrolls and the ghost has dropped behind the trailing edge. It re-picks
	/// the direction: type 0 at random, 1 right, 2 left, and any other value keeps the current one.
	/// It then turns the ghost that way and re-enters it at the opposite edge, offset by the same
	/// overshoot.
	/// </summary>
	public void RelocationObake()
	{
		Vector3 localPosition = transform.localPosition;
		float localPositionX = localPosition.x;
		switch (obakeData.TweenDirectionType)
		{
		case 0:
			// 出現スクロール方向を毎回ランダムで決定
			// Every time it appears scrolling direction is determined at random
			if (UnityEngine.Random.Range(0, 2) == 0)
			{
				orientation = LANDSCAPE_ORIENTATION.right;
			}
			else
			{
				orientation = LANDSCAPE_ORIENTATION.left;
			}
			break;
		case 1:
			orientation = LANDSCAPE_ORIENTATION.right;
			break;
		case 2:
			orientation = LANDSCAPE_ORIENTATION.left;
			break;
		}

		// お化けを出現方向に応じて回転させる
		// Scroll direction of appearing Obake Rotate according to
		if (orientation == LANDSCAPE_ORIENTATION.right)
		{
			transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		}
		else
		{
			transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		}

		// 見切れているお化けから再出現するときの調整(リスポーンバグ回避の為)
		// It will be adjusted if appearance again from Maikireteiru Obake
		TweenComingIntoScene.Reset();
		if (scrollState == SCROLL_STATE.right)
		{
			// e.g. with bounds 100 to 1100 and x 80 while scrolling right, the overshoot is 20 and
			// the ghost reappears at 1080; a ghost not yet past the bound gets an overshoot of 0
			// and sits on the far edge.
			float moveSize = Mathf.Max(0, scrollManager.LeftLocalBoundX - localPositionX);
			localPositionX = scrollManager.RightLocalBoundX - moveSize;
		}
		else if (scrollState == SCROLL_STATE.left)
		{
			float moveSize = Mathf.Max(0, localPositionX - scrollManager.RightLocalBoundX);
			localPositionX = scrollManager.LeftLocalBoundX + moveSize;
		}

		// The height is re-rolled in the same 250 to 650 band that the manager uses for spawns.
		float obakeHeight = UnityEngine.Random.Range(ObakeManager.APPEAR_POSITION_Y_MIN_LANGE, ObakeManager.APPEAR_POSITION_Y_MAX_LANGE);
		transform.localPosition = new Vector3(localPositionX, obakeHeight, localPosition.z);
		ObakeMoveTo();
	}

	/// <summary>
	/// Reached when the ghost leaves the screen, finishes fading out, or finishes its tap
	/// animation. It stops movement, removes the color tween component if one was created, and
	/// unsubscribes from section events. It then hands the ghost to the manager, which drops it
	/// from its live list and pools it.
	/// </summary>
	public void SaveObake()
	{
		TweenComingIntoScene.Reset();
		if (colorTweener != null)
			Destroy(ssSpriteObject.GetComponent<TweenSsSpriteColor>());
		SE9Singleton<LSSectionManager>.Instance.OnAddSection -= OnAddSectionEvent;
		SE9Singleton<ObakeManager>.Instance.SaveObake(this);
	}

	public void StartTweenAlpha()
	{
		if (obakeData.IsGraduallyFeedOutToTransparent == 1)
		{
			if (obakeState == OBAKE_STATE.feedin)
			{
				this.colorTweener = TweenSsSpriteColor.Begin(ssSpriteObject, obakeFadeInTime, new Color(1f, 1f, 1f, 1f));
				// Only a finished fade-in lets Update begin its edge checks, which run only in the
				// move state.
				this.colorTweener.onFinished += (UITweener _) => {
					obakeState = OBAKE_STATE.move;
				};
			}
			else if (obakeState == OBAKE_STATE.feedout)
			{
				this.colorTweener = TweenSsSpriteColor.Begin(ssSpriteObject, obakeFadeOutTime, new Color(1f, 1f, 1f, 0f));
				this.colorTweener.onFinished += (UITweener _) => {
					SaveObake();
				};
			}
		}
	}

	public void ObakeMoveTo()
	{
		Vector3 moveTarget;
		var pos = transform.localPosition;
		if (orientation == LANDSCAPE_ORIENTATION.left)
		{
			// The target is a fixed x far out on the facing side, so the ghost keeps moving at
			// obakeSpeed until Update wraps or removes it; the handle in TweenComingIntoScene is
			// what the Reset calls elsewhere stop.
			moveTarget = new Vector3(-18999810f, pos.y, pos.z);
		}
		else
		{
			moveTarget = new Vector3(18999810f, pos.y, pos.z);
		}
		TweenComingIntoScene = this.MoveTo(moveTarget, obakeSpeed, null);
	}

	public void DecisionOrientation()
	{
		switch (obakeData.TweenDirectionType)
		{
		case 0:
			// Type 0 heads toward the view's centre, so a ghost at or left of the midpoint moves
			// right; e.g. bounds 0 and 1000 with x 400 give right.
			if (transform.localPosition.x <= (scrollManager.LeftLocalBoundX + scrollManager.RightLocalBoundX) / 2)
			{
				orientation = LANDSCAPE_ORIENTATION.right;
			}
			else
			{
				orientation = LANDSCAPE_ORIENTATION.left;
			}
			break;
		case 1:
			orientation = LANDSCAPE_ORIENTATION.right;
			break;
		case 2:
			orientation = LANDSCAPE_ORIENTATION.left;
			break;
		}

		if(orientation == LANDSCAPE_ORIENTATION.right)
		{
			transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		}
		else
		{
			transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		}
	}

	void OnClick()
	{
		// Taps count only in the move state, so fading ghosts and ghosts already tapped ignore
		// clicks; the collider is also disabled so no further click reaches this ghost.
		if (obakeState == OBAKE_STATE.move && obakeData.IsTappable && obakeAssets != null)
		{
			boxCollider.enabled = false;
			if(obakeAssets.se != null)
			{
				SoundManager.Instance.PlaySe(obakeAssets.se);
			}
			// Grants one of the ghost's item and records one ghost tap; the end of the tap
			// animation then pools the ghost.
			LSGameManager.GameContext.Street.PlayerItems.IncrementItem(obakeData.ItemId, 1);
			obakeState = OBAKE_STATE.tap;
			SetTapAnimation(obakeAssets.tapAnim);
			LSGameManager.GameContext.Street.PlayerActivities.TapObake(1);
		}
	}

	private void OnAddSectionEvent(SectionListDirection direction)
	{
		var localPositionBeforRelocate = transform.localPosition;
		// The position is captured before Reset and written back after it, and the move tween
		// restarts from there toward the same side.
		TweenComingIntoScene.Reset();
		transform.localPosition = localPositionBeforRelocate;
		ObakeMoveTo();
	}

	private void SetObakeAsset()
	{
		// If this lookup yields null, Set skips the animation and OnClick ignores taps.
		var assetBundle = LSGameManager.GameContext.AssetBundleData.Get(obakeData.AssetBundleId);
		this.obakeAssets = assetBundle.AssetBundleRef.GetObject<ObakeAssets>(obakeData.ResourceName);
	}

	/// <summary>
	/// The base class's passer-by hooks do nothing here; ghost movement comes from Set, Update and
	/// ObakeMoveTo.
	/// </summary>
	public override void ComeIntoScene() {}
	public override void GoNearToGetOffPosition() {}
	public override void GoGetOffPosition() {}
	public override void GoBeyondGetOffPosition() {}

	//被り防止のため空の関数定義
	//Wrong prevention
	public override void LeaveSceneWithoutEvent() {}
	public override void LeaveSceneAfterEvent() {}
}
