/*
 * Drives a character through a sequence of movement aims and lets other code pause it. Start runs
 * MovingSequence over and over. Each pass takes the reserved aim, or else asks the subclass
 * through DecideMovingAim. It then steps toward the aim's NextTargetPoint once per frame until the
 * aim is arrived or cancelled, runs its target action and raises OnAimArchived. Three flags,
 * shared with the nested Interrupter, coordinate pauses. A lock holder sets interruptionRequested.
 * The sequence answers by setting interruptionRequestReceived and idling until the request is
 * cleared. aimReset drops the current aim without running its action.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// キャラクター移動コントローラのベースクラス.
/// </summary>
public abstract class CharacterMoveControllerBase : MonoBehaviour
{		
	protected CharacterMovingAim aim;
	protected SpeedType speedType;
	protected float movingXAmount;
	/// <summary>
	/// Together these two flags form a handshake: an Interrupter sets the request, and
	/// MovingSequence sets the received flag once it has stopped and is idling.
	/// </summary>
	protected bool interruptionRequested;
	protected bool interruptionRequestReceived;
	/// <summary>
	/// Cleared at the start of every pass, so ResetAim only drops the aim that is in progress.
	/// </summary>
	protected bool aimReset;
	/// <summary>
	/// Taken in preference to DecideMovingAim on the next pass, then cleared.
	/// </summary>
	protected CharacterMovingAim reservedNextAim;
		
	public float marginToThinDownMovingOutOfScreen = 500f;

	private Transform cachedTrans;
	private int instanceID;
	/// <summary>
	/// Stays null until RegisterToVisibilityNotifier runs; while it is null, IsOnScreen is false
	/// and movement is throttled as off-screen.
	/// </summary>
	private LSVisibilityNotifier.ITargetEntry visibilityCheckEntry;
	private bool _inHouse;
	protected CharacterSprite sprite;
	
	public event System.Action<CharacterMoveControllerBase, CharacterMovingAim> OnAimArchived;
		
	public enum SpeedType
	{
		Slow,
		Normal,
		Dash
	}	

	public float CurrentSection
	{
		get
		{
			return LSMoveObjectUtil.CalcSectionNumberOf(gameObject);
		}
	}

	public Lane CurrentLane
	{
		get
		{
			return LSMoveObjectUtil.CalcLaneOf(gameObject);
		}
	}

	/// <summary>
	/// 自身が建造物内にいるかどうか.
	/// 移動の停止中に変更される可能性がある.
	/// </summary>
	public bool InHouse {
		get { return _inHouse; }
		set {
			// The event fires only on an actual change; assigning the current value does nothing.
			if (_inHouse != value) {
				_inHouse = value;
				if (InHouseStatusChanged != null)
					InHouseStatusChanged (this, _inHouse);
			}
		}
	}

	public event System.Action<CharacterMoveControllerBase, bool> InHouseStatusChanged;

	protected virtual void Awake()
	{
		cachedTrans = transform;
		instanceID = GetInstanceID ();
		sprite = GetComponent<CharacterSprite> ();
	}
	
	protected virtual IEnumerator Start()
	{
		// Each pass waits for a whole MovingSequence to finish before the next aim is chosen.
		while (true) {
			yield return StartCoroutine(this.MovingSequence());
		}
	}
		
	protected void RegisterToVisibilityNotifier ()
	{
		var visibilityNotifier = SE9Singleton<LSVisibilityNotifier>.Instance;
		visibilityCheckEntry = visibilityNotifier.AddTarget (cachedTrans, observeTargetMoving: false, behaviour: this);
		// The 1000-unit margin is applied in local space, so a character counts as visible
		// slightly before it enters the screen.
		visibilityCheckEntry.Margin = 1000;
		visibilityCheckEntry.ApplyMarginInLocalSpace = true;
	}
	
	protected virtual void LateUpdate ()
	{
	}
		
	bool IsOnScreen()
	{
		return visibilityCheckEntry != null && visibilityCheckEntry.State == LSVisibilityNotifier.TargetState.Visible;
	}
	
	public void UpdateSpriteVisibility () {
		// The sprite is hidden both off-screen and while the character is inside a building.
		var enable = IsOnScreen () && !InHouse ;
		sprite.SetVisibility (enable);
	}
	
	protected virtual IEnumerator MovingSequence ()
	{
		aimReset = false;
		if (reservedNextAim == null)
		{
			aim = DecideMovingAim();
		}
		else
		{
			aim = reservedNextAim;
			reservedNextAim = null;
		}
		// With no aim, the pass waits one frame so the loop in Start does not spin within a single
		// frame. It also acknowledges any pending interruption before returning.
		if (aim == null) {
			yield return null;
			if (interruptionRequested) {
				interruptionRequestReceived = true;
				while (interruptionRequested) {
					yield return null;
				}
				interruptionRequestReceived = false;
			}
			yield break;
		}
		speedType = GetSpeedType ();
		
		// One step per frame. Interruption or reset leaves the loop early, before the aim is
		// reached.
		while (!aim.IsCancelled && !aim.IsArrived)
		{
			if (interruptionRequested) {
				break;
			}
			if (aimReset) {
				break;
			}
			MoveTowards (aim.NextTargetPoint);
			yield return null;
		}
		
		// Passing these checks means the loop ended because the aim arrived, so the target action
		// runs only on a genuine arrival.
		if (!aim.IsCancelled && !interruptionRequested && !aimReset)
		{
			yield return StartCoroutine(aim.DoTargetAction ());
			AimArchived (aim);
		}
		
		// Acknowledges the request; the lock holder's _AcquireLock is waiting for this flag.
		// Movement stays paused until Release clears interruptionRequested.
		if (interruptionRequested) {
			interruptionRequestReceived = true;
			while (interruptionRequested) {
				yield return null;
			}
			interruptionRequestReceived = false;
		}
	}
	
	public virtual void AimArchived (CharacterMovingAim aim)
	{
		if (OnAimArchived != null)
			OnAimArchived (this, aim);
	}
	
	protected virtual SpeedType GetSpeedType ()
	{
		// This base only yields Dash or Normal; Slow is reachable only through overrides or
		// ForceMoveTo.
		if (aim != null && aim.RequiresDash)
			return SpeedType.Dash;
		return SpeedType.Normal;
	}
		
	/// <summary>
	/// Moves to the given target. The steping which is passed through is determined by current FPS and speed type. 
	/// </summary>
	/// <param name='target'>target local position.</param>
	protected void MoveTowards (Vector3 target)
	{
		// A target equal to the current position means standing still, as CharacterStoppingAim and
		// resting aims return, so the wait motion is shown and nothing moves.
		if (target == cachedTrans.localPosition) {
			SetWaitAnimation ();
			return;
		}

		var deltaTime = Time.deltaTime;
		if (! IsOnScreen ())
		{
			// Off-screen characters move on one frame in ten, staggered by instance ID so they do
			// not all update together. deltaTime is scaled by ten to keep the average speed: at 60
			// fps, Normal speed 100 moves about 16.7 units every tenth frame instead of about 1.67
			// each frame.
			if ((Time.frameCount + instanceID) % 10 != 0)
				return;
			deltaTime *= 10; // 移動量を補正
		}
		
		SetAnimation (speedType);
		sprite.SetHFlip (target - cachedTrans.localPosition);
		
		// Actually move
		float speed = GetSpeed (speedType);
		// Vector3.MoveTowards never overshoots, so the final step lands exactly on the target.
		cachedTrans.localPosition = Vector3.MoveTowards (cachedTrans.localPosition, target, speed * deltaTime);
		OnPositionChanged ();
	}
	
	protected IEnumerator MoveTo (Vector3 to, bool force = false)
	{
		return MoveTo (to, speedType, force);
	}
		
	/// <summary>
	/// The direction is fixed from the start position, and the remaining distance is used up step
	/// by step, the last step clamped to what is left. For example, 5 units at speed 100 and 60 fps
	/// take steps of about 1.67, 1.67 and 1.66. Unless force is set, the move stops on interruption
	/// or reset.
	/// </summary>
	protected IEnumerator MoveTo (Vector3 to, SpeedType speedType, bool force = false)
	{
		float speed = GetSpeed (speedType);
		var movingVec = to - cachedTrans.localPosition;
		var direction = movingVec.normalized;
		float distance = movingVec.magnitude;
		
		sprite.SetHFlip (direction);
		SetAnimation (speedType);
		
		while (distance > 0) {
			if (!force && (interruptionRequested || aimReset)) {
				break;
			}
			
			float magnitude = Mathf.Min (distance, speed * Time.deltaTime);
			Vector3 translation = direction * magnitude;
			cachedTrans.localPosition = cachedTrans.localPosition + translation;
			OnPositionChanged ();
			distance -= magnitude;
			
			yield return null;
		}
	}

	protected virtual void SetWaitAnimation ()
	{
		sprite.SetBaseMotion (CharacterMotionType.Wait);
		sprite.SetSpeed (1.0f);
	}
	
	protected float GetSpeed (SpeedType speedType)
	{
		// Speeds are in local units per second; they are multiplied by deltaTime when moving.
		switch (speedType)
		{
		case SpeedType.Slow:
			return 50;
		case SpeedType.Normal:
			return 100;
		case SpeedType.Dash:
			return 250;
		default:
			SE9Logger.LogWarning ("unknown speed type: " + speedType);
			return 100;
		}
	}
	
	protected virtual void SetAnimation (SpeedType speedType)
	{
		CharacterMotionType baseMotionType;
		float speed;

		// Playback speeds follow the movement speeds in the same ratio, 0.5, 1 and 2.5 against 50,
		// 100 and 250. An unknown type leaves the sprite unchanged.
		switch (speedType)
		{
		case SpeedType.Slow:
			baseMotionType = CharacterMotionType.Plod;
			speed = 0.5f;
			break;
		case SpeedType.Normal:
			baseMotionType = CharacterMotionType.Walk;
			speed = 1.0f;
			break;
		case SpeedType.Dash:
			baseMotionType = CharacterMotionType.Run;
			speed = 2.5f;
			break;
		default:
			SE9Logger.LogWarning ("unknown speed type: " + speedType);
			return;
		}
		sprite.SetBaseMotion (baseMotionType);
		sprite.SetSpeed (speed);
	}

	/// <summary>
	/// Forces the movement to the destination. Any other moving is invalidated.
	/// </summary>
	/// <param name='to'>Destination local position.</param>
	public Coroutine ForceMoveTo (Vector3 to)
	{
		return ForceMoveTo (to, this.speedType);
	}

	/// <summary>
	/// Forces the movement to the destination. Any other moving is invalidated.
	/// </summary>
	/// <param name="to">Destination local position.</param>
	/// <param name='speedType'>Speed type.</param>
	public Coroutine ForceMoveTo (Vector3 to, SpeedType speedType)
	{
		return StartCoroutine (_ForceMoveTo (to, speedType));
	}

	protected IEnumerator _ForceMoveTo (Vector3 destLocalPos, SpeedType speedType)
	{
		SE9Logger.LogDebug (string.Format ("{0}: force move to {1}", this.name, destLocalPos));
		// force is true, so this move ignores interruption and aim resets and always covers the
		// full distance.
		yield return StartCoroutine(MoveTo (destLocalPos, speedType, true));
	}
	
	public void OnTriggerEnter (Collider otherCollider)
	{
		// The honey is recognised by object name and must still be on the floor. Disabling its
		// collider keeps it from triggering again. The current aim is reset and the slip aim
		// reserved, so the next pass of MovingSequence picks it up.
		if (otherCollider.name.Equals("Honey"))
		{
			var honey = otherCollider.GetComponent<Honey>();
			if (honey != null && honey.state == Honey.State.onFloor)
			{
				otherCollider.enabled = false;
				ResetAim();
				ReserveNextAim(new CharacterHoneySlipAim(gameObject, honey));
			}
		}
		return ;
	}
		
	/// <summary>
	/// Behaviors which take the character away from movement should interrupt.
	/// </summary>
	public Coroutine InterruptMovingAndDo (IEnumerator action)
	{
		return StartCoroutine (_InterruptMovingAndDo (action));
	}
		
	protected IEnumerator _InterruptMovingAndDo (IEnumerator action)
	{	
		// The lock is acquired before the action runs and released in the finally block once the
		// action ends.
		var interrupter = CreateInterrupter ();
		
		try
		{
			yield return interrupter.AcquireLock ();
			yield return StartCoroutine(action);
		}
		finally
		{
			interrupter.Release ();
		}
	}
	
	public void ResetAim ()
	{
		// Takes effect at the next check in MovingSequence or MoveTo, at most one frame later.
		aimReset = true;
	}
	
	public void ReserveNextAim (CharacterMovingAim aim)
	{
		// Only one aim can be reserved; a second call before the next pass replaces the first.
		reservedNextAim = aim;
	}
	
	protected void OnPositionChanged ()
	{
		if (visibilityCheckEntry != null)
			visibilityCheckEntry.MarkAsPositionChanged ();
	}
	
	/// <summary>How soon a lock stops the character: Immediately asks at once, in the same frame.</summary>
	public enum InterruptablePriority
	{
		Immediately,
	}

	public Interrupter CreateInterrupter ()
	{
		return new Interrupter(this);
	}

	/// <summary>
	/// Each instance holds at most one request. Locked becomes true only after the controller has
	/// acknowledged the request and stopped.
	/// </summary>
	public class Interrupter
	{
		CharacterMoveControllerBase move;
		bool lockRequesting;

		public Interrupter (CharacterMoveControllerBase move)
		{
			this.move = move;
			lockRequesting = false;
		}
		
		public bool Locked {
			get {
				return lockRequesting && move.interruptionRequestReceived;
			}
		}
		
		~Interrupter()
		{
			// Also releasing from the finalizer clears the controller's request if an Interrupter
			// is dropped while still holding it.
			Release ();
		}

		public UnityEngine.Coroutine AcquireLock ()
		{
			return move.StartCoroutine (_AcquireLock ());
		}

		protected IEnumerator _AcquireLock ()
		{
			// A second call while this instance already requests does nothing. Otherwise it waits
			// for any other holder to release, then raises the request and waits for the
			// acknowledgement.
			if (lockRequesting) {
				yield break;
			}
			
			while (move.interruptionRequested)
				yield return null;
			
			move.interruptionRequested = true;
			lockRequesting = true;
			
			while (!move.interruptionRequestReceived) {
				yield return null;
			}
		}

		public UnityEngine.Coroutine TryLock(int timeoutFrames = 0)
		{
			return move.StartCoroutine (_TryLock (timeoutFrames));
		}

		IEnumerator _TryLock(int timeoutFrames)
		{
			var acquireLockEnum = _AcquireLock ();
			// Steps the acquisition by hand, ending when it completes or after timeoutFrames + 1
			// frames, whichever comes first; Locked afterwards tells whether the lock was
			// acquired.
			for (var frames = 0; acquireLockEnum.MoveNext () && frames <= timeoutFrames; ++frames) {
				yield return null;
			}
		}

		public void Release ()
		{
			// Without its own request this does nothing, so one Interrupter cannot clear a request
			// made by another.
			if (!lockRequesting) {
				return;
			}
			
			lockRequesting = false;
			move.interruptionRequested = false;
		}
	}
		
	/// <summary>
	/// May return null; MovingSequence then idles for a frame and tries again on the next pass.
	/// </summary>
	protected abstract CharacterMovingAim DecideMovingAim ();		
}
