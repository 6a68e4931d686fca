/*
 * Runs one Harapeko on the street as a state machine. It walks in from the left and falls down
 * when clicked. While down it waits to be fed, and it can also time up. It then runs off to the
 * right, or an ambulance carries it away. Then it finishes and resets to an inactive Ready state.
 * Update moves it by movingSpeed and checks each state's exit condition every frame. Sprite
 * AnimationFinished callbacks, a get-up tween and an Invoke-based limit timer drive the other
 * transitions. A screen icon is created in Awake and follows iconPosition.
 */
using UnityEngine;
using System;

public class Harapeko : MonoBehaviour {

	public SsSprite sprite;
	/// <summary>
	/// The spawned icon's viewport follower tracks this transform.
	/// </summary>
	public Transform iconPosition;
	public GameObject iconPrefab;

	public GameObject shadow;
	
	/// <summary>
	/// Moves the character sideways while the get-up animation plays.
	/// </summary>
	public TweenPosition tweenPosition;
	
	const string PREFAB_AMBULANCE_PATH = "Prefab/Ambulance/HarapekoAmbulance";
	
	/// <summary>
	/// Added to a base depth of 212 for the walk lane, so the default gives z = 182.
	/// </summary>
	public float zOffset = -30f;
	/// <summary>
	/// Speeds are in local x units per second and are applied in Update.
	/// </summary>
	public float speedWhileComing = 1.0f;
	public float speedWhileGoingAwayWithFilledStomach = 1.5f;
	
	public event Action<Harapeko> OnClick;
	public event Action<Harapeko> OnFinished;
	public event Action<Harapeko> OnCameIntoStreet;
	public event Action<Harapeko> OnFallingDownStarted;
	public event Action<Harapeko> OnStayingStarted;
	public event Action<Harapeko> OnTimedUp;
	
	/// <summary>
	/// Created lazily the first time a Harapeko leaves by ambulance.
	/// </summary>
	SE9PrefabObjectPool ambulancePool;
	
	Transform cachedTrans;
	/// <summary>
	/// Positive only while walking in or running off; Update adds movingSpeed * deltaTime to local
	/// x, so 1.5 at 60 fps moves 0.025 per frame.
	/// </summary>
	float movingSpeed;
	GameObject icon;
	
	PlayerHarapekoModelData playerHarapekoModelData;
	public PlayerHarapekoModelData PlayerHarapekoData {
		get {
			return playerHarapekoModelData;
		}
		// Moves the OnUpdated subscription to the new record, so only the current record
		// reschedules the limit timer; assigning null just detaches.
		set {
			if (playerHarapekoModelData != null) {
				playerHarapekoModelData.OnUpdated -= PlayerHarapekoDataUpdated;
			}
			playerHarapekoModelData = value;
			if (playerHarapekoModelData != null) {
				playerHarapekoModelData.OnUpdated += PlayerHarapekoDataUpdated;
			}
		}
	}
		
	public float SectionPosition {
		get {
			// Unity's overloaded null check also treats a destroyed object as null, and that case
			// yields section 0.
			if (this.gameObject != null) {
				return LSMoveObjectUtil.CalcSectionNumberOf(this.gameObject);
			} else {
				return 0f;
			}
		}
	}
	
	HarapekoAmbulance ambulance;

	public HarapekoObjectState State {
		get;
		private set;
	}
	
	public bool BeyondRightEnd {
		get {
			int endSectionNumber = SE9Singleton<LSSectionManager>.Instance.MaxSectionNumber;
			// More than 10 sections past the last one, mirroring the start point 10 sections
			// before the first; with a max of 20 this is true beyond section 30.
			return LSMoveObjectUtil.CalcSectionNumberOf(cachedTrans) > endSectionNumber + 10;
		}
	}
	
	public bool IsOnScreen {
		get {
			var cam = LSGameManager.Instance.Foreground3dCamera.camera;
			var viewportPos = cam.WorldToViewportPoint(cachedTrans.position);
			// Only the horizontal viewport range is tested; y and depth are ignored.
			return 0f <= viewportPos.x && viewportPos.x <= 1f;
		}
	}
	
	// Use this for initialization
	void Awake () {
		State = HarapekoObjectState.Ready;
		
		// Made once per Harapeko and parented under the object tagged IconsContainer, not under
		// this object, which is why OnDestroy destroys it explicitly.
		icon = Instantiate(iconPrefab) as GameObject;
		icon.transform.parent = GameObject.FindWithTag("IconsContainer").transform;
		SE9UnityTools.ResetTransform(icon.transform);
		var follower = icon.GetComponent<LSPositionFollowerOnViewport>();
		follower.followTo = iconPosition;
		icon.SetActive(false);
		
		// Clicks on the sprite and on its icon go through the same handler.
		UIEventListener.Get(sprite.gameObject).onClick += Clicked;
		UIEventListener.Get(icon).onClick += Clicked;
		
		cachedTrans = transform;
	}
	
	// Update is called once per frame
	void Update () {
		// Movement runs before the state checks, so BeyondRightEnd sees this frame's position.
		if (movingSpeed > 0f) {
			var localPos = cachedTrans.localPosition;
			localPos.x += movingSpeed * Time.deltaTime;
			cachedTrans.localPosition = localPos;
		}

		switch (State) {
		case HarapekoObjectState.Staying:
			if (PlayerHarapekoData != null && PlayerHarapekoData.Status == PlayerHarapekoStatus.FullyFed) {
				// Departure waits until the record is fed, rewards are received, and both Harapeko
				// dialogs are closed.
				if (PlayerHarapekoData.HasReceivedRewards && !SE9UIManager.WindowIsShown<LSHarapekoDialog>() && !SE9UIManager.WindowIsShown<LSHarapekoThanksDialog>()) {
					GoAwayWithFilledStomach();
				}
			}
			break;
		case HarapekoObjectState.ComingIntoStreet:
		case HarapekoObjectState.GoingAwayWithFilledStomach:
		case HarapekoObjectState.GoingAwayWithUnfilledStomach:
			if (BeyondRightEnd) {
				Finish();
			}
			break;
		case HarapekoObjectState.TimeUp:
			// A timed-up Harapeko stays put until play has started and the starting panel is gone.
			if (LSGameManager.WasPlayButtonPushed && !SE9UIManager.WindowIsShown<LSStartingPanel>()) {
				GoAwayWithUnfilledStomach();
			}
			break;
		}
	
		UpdateIcon();
	}
	
	void UpdateIcon() {
		// Runs every frame, so it overrides the activation done in OnEnable; in the player scene
		// the icon is always hidden.
		if (LSGameManager.IsPlayerScene) {
			icon.gameObject.SetActive(false);
			return;
		}
		
		if (State == HarapekoObjectState.Staying) {
			icon.gameObject.SetActive(true);
		} else {
			icon.gameObject.SetActive(false);	
		}
	}
	
	void Clicked(GameObject go) {
		// Only a walking Harapeko falls down. Its section position is stored before the record is
		// created on the server, and Resume later uses that position to place it. OnClick fires on
		// every click, whatever the state.
		if (State == HarapekoObjectState.ComingIntoStreet) {
			FallDown();
			PlayerHarapekoData.PositionX = SectionPosition;
			PlayerHarapekoData.CreateOnServer(true);
		}
		
		if (OnClick != null) {
			OnClick(this);
		}
	}
	
	public void ComeIntoStreet(HarapekoData masterHarapekoData) {
		if (State != HarapekoObjectState.Ready) {
			Debug.LogWarning("invalid harapeko state: " + State);
			return;
		}
		
		State = HarapekoObjectState.ComingIntoStreet;
		Debug.Log("come into street");
		
		var player = LSGameManager.GameContext.Player;
		// Setting the property subscribes to the new record. This must happen before
		// SwitchAnimation, which does nothing without data.
		PlayerHarapekoData = new PlayerHarapekoModelData(LSGameManager.GameContext, player.Id, masterHarapekoData, false);
		
		SwitchAnimation(HarapekoData.AnimationType.Walk, false);
		
		gameObject.SetActive(true);
		MoveToInitialPosition();
		
		movingSpeed = GetMovingSpeed(HarapekoObjectState.ComingIntoStreet);
		if (OnCameIntoStreet != null) {
			OnCameIntoStreet(this);
		}
	}
	
	void FallDown() {
		if (State != HarapekoObjectState.ComingIntoStreet) {
			Debug.LogWarning("invalid harapeko state: " + State);
			return;
		}
		
		State = HarapekoObjectState.FallingDown;
		Debug.Log("harapeko fall down");
		
		// Played once so that AnimationFinished fires. The callback clears itself first, so Stay
		// runs a single time.
		SwitchAnimation(HarapekoData.AnimationType.Down1, true);
		
		sprite.AnimationFinished = _ => {
			sprite.AnimationFinished = null;
			Stay();
		};
		
		movingSpeed = 0f;
		
		if (OnFallingDownStarted != null) {
			OnFallingDownStarted(this);
		}
	}
	
	void Stay() {
		if (State != HarapekoObjectState.FallingDown) {
			Debug.LogWarning("invalid harapeko state: " + State);
			return;
		}
		
		// Down2 is set to loop and the object stays here until Update sees the fed condition.
		State = HarapekoObjectState.Staying;
		Debug.Log("harapeko stay");
	
		movingSpeed = 0f;
		SwitchAnimation(HarapekoData.AnimationType.Down2, false);
		
		if (OnStayingStarted != null) {
			OnStayingStarted(this);
		}
	}
	
	/// <summary>
	/// Called through Invoke from UpdateLimitTimer. A Hungry record becomes TimeUp only once the
	/// local clock has reached its limit. Any record already at TimeUp moves this object to TimeUp
	/// from whatever state it was in.
	/// </summary>
	void BeTimeUp() {
		if (PlayerHarapekoData == null) {
			Debug.LogWarning("player harapeko data is null.");
			return;
		}
		
		if (State == HarapekoObjectState.TimeUp) {
			Debug.Log("harapeko already timed up.");
			return;
		}
		if ((PlayerHarapekoData.Status == PlayerHarapekoStatus.Hungry && LSDateTime.LocalNow >= PlayerHarapekoData.LimitDateTime)) {
			PlayerHarapekoData.Status = PlayerHarapekoStatus.TimeUp;
		}
		
		if (PlayerHarapekoData.Status == PlayerHarapekoStatus.TimeUp) {
			State = HarapekoObjectState.TimeUp;
			Debug.Log("be time up");
			movingSpeed = 0f;
		
			if (OnTimedUp != null) {
				OnTimedUp(this);
			}
		}
	}
	
	void GoAwayWithFilledStomach() {
		if (State != HarapekoObjectState.Staying) {
			Debug.LogWarning("invalid harapeko state: " + State);
			return;
		}
		
		State = HarapekoObjectState.GoingAwayWithFilledStomach;
		Debug.Log("go away with filled stomach");
		
		movingSpeed = 0f;
		// GetUp plays once while the tween shifts local x by gettingUpTweenOffsetX after the
		// configured delay. When GetUp ends, the Run loop starts at the filled-stomach speed.
		SwitchAnimation(HarapekoData.AnimationType.GetUp, true);
		PlayerHarapekoModelData modelData = playerHarapekoModelData;
		HarapekoAssetDescription assetDescription = modelData.AssetDescription;
		
		Vector3 localPos = transform.localPosition;
		tweenPosition.from = transform.localPosition;
		Vector3 toLocalPos = new Vector3(localPos.x + assetDescription.gettingUpTweenOffsetX, localPos.y, localPos.z);
		tweenPosition.to = toLocalPos;
		tweenPosition.delay = assetDescription.gettingUpTweenDelay;
		tweenPosition.duration = assetDescription.gettingUpTweenDuration;
		tweenPosition.animationCurve = assetDescription.gettingUpTweenAnimationCurve;
		// Resets the tween so that it restarts from the newly set from position.
		tweenPosition.Reset();
		tweenPosition.enabled = true;
		
		sprite.AnimationFinished = _ => {
			sprite.AnimationFinished = null;
			movingSpeed = GetMovingSpeed(HarapekoObjectState.GoingAwayWithFilledStomach);
			SwitchAnimation(HarapekoData.AnimationType.Run, false);
		};
	}
	
	public void GoAwayWithUnfilledStomach() {
		if (State != HarapekoObjectState.TimeUp) {
			Debug.LogWarning("invalid harapeko state: " + State);
			return;
		}
		
		// A present record must already be TimeUp; only then is it marked as gone.
		if (PlayerHarapekoData != null && PlayerHarapekoData.Status != PlayerHarapekoStatus.TimeUp) {
			Debug.LogWarning("not yet timed up.");
			return;
		}
		
		State = HarapekoObjectState.GoingAwayWithUnfilledStomach;
		
		movingSpeed = 0f;
		
		PlayerHarapekoData.MarkAsTimedUpAndGone();
		
		if (ambulancePool == null) {
			HarapekoAmbulance ambulancePrefab = Resources.Load<GameObject>(PREFAB_AMBULANCE_PATH).GetComponent<HarapekoAmbulance>();
			ambulancePool = SE9PrefabObjectPool.GetPool(ambulancePrefab);
		}
		
		// The pooled ambulance is reset before use, put under the same parent as this Harapeko,
		// and started. Its finish handler returns it to the pool and clears the field.
		ambulance = (HarapekoAmbulance)ambulancePool.Get();
		ambulance.Reset();
		ambulance.transform.parent = transform.parent;
		SE9UnityTools.ResetTransform(ambulance.transform);
		ambulance.Harapeko = this;
		ambulance.ComeIntoStreet();
		ambulance.OnFinished += _ => {
			SE9PrefabObjectPool.SaveToPool(ambulance);
			ambulance = null;
		};
	}
	
	/// <summary>
	/// The event fires before Reset, so handlers still see the current State and record.
	/// </summary>
	public void Finish() {
		Debug.Log("Harapeko finish.");
		if (OnFinished != null) {
			OnFinished(this);
		}
		Reset();
	}
	
	public void Reset() {
		State = HarapekoObjectState.Ready;
		sprite.AnimationFinished = null;
		// With the record cleared first, UpdateLimitTimer only cancels the pending BeTimeUp and
		// schedules nothing.
		PlayerHarapekoData = null;
		UpdateLimitTimer();
		gameObject.SetActive(false);
		// If an ambulance is still held, it goes back to the pool and is reset, which also drops
		// its OnFinished handler.
		if (ambulance != null) {
			SE9PrefabObjectPool.SaveToPool(ambulance);
			ambulance.Reset();
			ambulance = null;
		}
	}
	
	float GetMovingSpeed(HarapekoObjectState state) {
		switch (state) {
		case HarapekoObjectState.ComingIntoStreet:
			return speedWhileComing;
		case HarapekoObjectState.GoingAwayWithFilledStomach:
			return speedWhileGoingAwayWithFilledStomach;
		// States without their own speed log a warning and fall back to the walking speed.
		default:
			Debug.LogWarning("speed not defined: " + state);
			return speedWhileComing;
		}
	}
	
	/// <summary>
	/// Rebuilds a Harapeko from a saved record. This works only from Ready with a non-null record.
	/// A record that is already finished is finished at once. Hungry or FullyFed records resume as
	/// Staying, and every other status resumes as TimeUp.
	/// </summary>
	public void Resume(PlayerHarapekoModelData playerHarapeko) {
		if (State != HarapekoObjectState.Ready) {
			Debug.LogWarning("invalid state: " + State);
			return;
		}
		
		if (playerHarapeko == null) {
			Debug.LogWarning("playerHarapko is null.");
			return;
		}
		
		Debug.Log("harapeko resume");
		
		PlayerHarapekoData = playerHarapeko;
		
		if (PlayerHarapekoData.IsAlreadyFinished) {
			Finish();
			return;
		}
		
		if (PlayerHarapekoData.Status == PlayerHarapekoStatus.Hungry || PlayerHarapekoData.Status == PlayerHarapekoStatus.FullyFed) {
			State = HarapekoObjectState.Staying;
		} else {
			State = HarapekoObjectState.TimeUp;
		}	
		
		gameObject.SetActive(true);
		UpdateLimitTimer();
		
		SwitchAnimation(HarapekoData.AnimationType.Down2, false);
		// Sets y and z for the lane, then replaces x with the saved section position.
		MoveToInitialPosition();
		movingSpeed = 0f;
		
		Vector3 localPos = cachedTrans.localPosition;
		localPos.x = LSMoveObjectUtil.ConvertSectionNumberToXPosition(PlayerHarapekoData.PositionX);
		cachedTrans.localPosition = localPos;
	}
	
	void UpdateLimitTimer() {
		Debug.Log("update limit timer");
		CancelInvoke("BeTimeUp");
		
		if (PlayerHarapekoData != null) {
			TimeSpan timeRemaining = (PlayerHarapekoData.LimitDateTime - LSDateTime.LocalNow);
			
			// Fires one second after the limit so that BeTimeUp's clock check passes; for example,
			// 90 s remaining schedules it at 91 s. Any pending call is cancelled first, so
			// reschedules never stack.
			Invoke("BeTimeUp", (float)timeRemaining.TotalSeconds + 1f);
		}
	}
	
	void PlayerHarapekoDataUpdated(PlayerHarapekoModelData playerHarapekoData) {
		UpdateLimitTimer();
	}
	
	void MoveToInitialPosition() {
		int startSectionNumber = SE9Singleton<LSSectionManager>.Instance.MinimumSectionNumber;
		// Starts 10 sections before the first section.
		float xPos = LSMoveObjectUtil.ConvertSectionNumberToXPosition(startSectionNumber - 10);
		float yPos = 0;
		float zPos = 212f + zOffset;
		
		cachedTrans.localPosition = new Vector3(xPos, yPos, zPos);
	}
	
	void SwitchAnimation(HarapekoData.AnimationType animType, bool once) {
		if (PlayerHarapekoData == null || PlayerHarapekoData.MasterData == null) {
			return;
		}
		SsAnimation anim = PlayerHarapekoData.MasterData.LoadAnimation(animType);
		sprite.Animation = anim;
		sprite.hFlip = true;
		
		// A play count of 1 is used for one-shot animations that rely on AnimationFinished; 0 is
		// used for the looping phases.
		if (once) {
			sprite.PlayCount = 1;
		} else {
			sprite.PlayCount = 0;	
		}
		sprite.ResetAnimationStatus();
		sprite.Play();
		
		HarapekoAssetDescription ad = PlayerHarapekoData.AssetDescription;
		// The cast shadowScale gets 1 added to its z component.
		shadow.transform.localScale = (Vector3)ad.shadowScale + new Vector3(0, 0, 1);
		
		// The collider is resized 0.1 s later from the sprite mesh, not at once.
		Invoke("UpdateCollider", 0.1f);
	}
	
	void UpdateCollider() {
		var col = sprite.collider as BoxCollider;
		// Only a BoxCollider is fitted; any other collider is left unchanged.
		if (col == null) {
			return;
		}
		Mesh mesh = sprite.GetComponent<MeshFilter>().sharedMesh;
		col.size = mesh.bounds.size;
		col.center = mesh.bounds.center;
	}
	
	void OnApplicationPause(bool pauseStatus) {
		// On resume the limit delay is recomputed from the current clock.
		if (!pauseStatus) {
			// unpaused
			UpdateLimitTimer();
		}
	}
	
	void OnEnable() {
		if (icon != null) {
			icon.SetActive(true);
		}
	}
	
	void OnDisable() {
		if (icon != null) {
			icon.SetActive(false);	
		}
	}
	
	void OnDestroy() {
		if (icon != null) {
			Destroy(icon);
		}
	}
}
