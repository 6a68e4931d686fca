/*
 * Drives one swimming fish. Update samples orientOverTime to tilt the body and then sets heading
 * to the local right axis times direction. FixedUpdate samples speedOverTime for maxSpeed and
 * pushes the rigidbody along that heading. direction flips on a repeating timer, on Left or Right
 * WaterZone contact and in Escape, and FlipSprite mirrors the scale to match. FishDetector pauses
 * the fish through OnFishStop and hooks it through OnFishTaken; isTaken then halts steering until
 * Initialize clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Fish : MonoBehaviour {
  /// <summary>
  /// Frame count for ForceDownwardOrUpward; because the loop pre-decrements, it runs 59 frames.
  /// </summary>
  private const int CYCLE = 60;
  private const float ROT_DEG_CORRECTION = 1F;
  private const float FISH_ROTATION_Z = 90F;
  /// <summary>
  /// A limit on the quaternion's z component, not on degrees. For a pure z rotation that component
  /// is sin(angle/2), so 0.1 allows roughly ±11.5°.
  /// </summary>
  private const float FISH_MAX_ROTATION_Z = 0.1F;

  public bool useSsSprite;
  public float force = 0F;
  public AnimationCurve speedOverTime;
  public AnimationCurve orientOverTime;
  public float mass = 1f;
  public float maxSpeed = 1f;
  public float stopVelocity = 0.1f;
  public float escapeDistanceRange = 0f;
  /// <summary>
  /// Either -1 or 1. It multiplies the local right axis to give heading, and FlipSprite compares it
  /// with lastDirection to decide when to mirror.
  /// </summary>
  private float direction = -1f;
  public float randomDirectionTimeInterval = 5f;
  public FishGameManager manager;
  public FishDetector detector;
  public float[] offsetRespawnRelativeCamera;

  // cache
  private Rigidbody rb;
  private Transform tr;
  private SsSprite ss;

  private float rotationAmountInDegree;
  private Vector2 updatedVelocity;
  private Vector2 steering;
  private Vector2 heading;
  private float lastDirection;

  // flags
  private bool isResetRotation = false;
  private bool isForceRotation = false;
  private bool isTaken = false;
  private bool isTaking = false;


  /// <summary>
  /// Objects that lack a collider or rigidbody are deactivated before caching, so the rest of the
  /// class can rely on both. The first ChangeDirection runs after one interval, then once every
  /// interval.
  /// </summary>
  void Start() {
    if (!HasRequiredComponent()) {
      SE9Logger.LogWarning(gameObject.name + " is missing required component ! Fix please");
			gameObject.SetActive(false);
      return;
    }

    if (useSsSprite) {
      ss = GetComponent<SsSprite>();
    }

    rb = rigidbody;
    tr = transform;
    lastDirection = direction;

    InvokeRepeating("ChangeDirection", randomDirectionTimeInterval, randomDirectionTimeInterval);
  }

  private void ChangeDirection() {
    direction *= -1F;
  }

  public void Initialize() {
    isTaken = false;
    isTaking = false;
    OnDisable();
		gameObject.SetActive (false);
  }

  /// <summary>
  /// Removes the HingeJoint that FishDetector.GrabFish adds, so a reused fish is not left pinned to
  /// the rod.
  /// </summary>
  void OnDisable() {
    HingeJoint hj = GetComponent<HingeJoint>();
    if (hj)
      Destroy(hj);
  }

  private bool HasRequiredComponent() {
    return collider != null & rigidbody != null;
  }
	
	// Update is called once per frame
	void Update () {
    if (isTaken) {
      return;
    }
    // These degrees are applied once per rendered frame and are not scaled by frame time.
    rotationAmountInDegree = orientOverTime.Evaluate(Time.time);
    Orient();
	}

  void FixedUpdate() {
    if (isTaken) {
      return;
    }
    maxSpeed = speedOverTime.Evaluate(Time.fixedTime) * 2F; //increase times 2, cuz of tweak indexes
    Move();
    if (ss != null) {
      AdjustAnimationSpeed();
    }
  }

  void LateUpdate() {
    if (isTaking) {
      SetFishTakenRotation();
    }
  }

  /// <summary>
  /// Velocity accumulates across steps. With mass 1, force 0 and a 0.02 s step, each step adds 0.02
  /// along heading until the magnitude reaches maxSpeed. The Vector2 drops z, so the fish stays in
  /// its plane.
  /// </summary>
  void Move() {
    steering = CalculateSteering();
    Vector2 acceleration = steering / mass;
    updatedVelocity += acceleration * (Time.deltaTime + force);
    updatedVelocity = Vector3.ClampMagnitude(updatedVelocity, maxSpeed);
    rb.velocity = updatedVelocity;
  }

  Vector3 CalculateSteering() {
    return heading;
  }

  void Orient() {
    // While a forced rotation is active the curve tilt is skipped. Otherwise the tilted rotation
    // is kept only if it stays inside the z limit.
    if (!isResetRotation && !isForceRotation) {
      Quaternion deltaRot = Quaternion.AngleAxis(rotationAmountInDegree, tr.forward) * tr.rotation;
      if (deltaRot.z <= FISH_MAX_ROTATION_Z && deltaRot.z >= -FISH_MAX_ROTATION_Z) {
        tr.rotation = deltaRot;
      }
    }
    FlipSprite();
    heading = tr.right * direction;
  }

  private void ClampRotation() {
  }

  private void FlipSprite() {
    if (lastDirection == direction) {
      return;
    }
    
    Vector3 scale = tr.localScale;
    scale.x *= -1;
    tr.localScale = scale;

    lastDirection = direction;
  }

  private void ResetRotation() {
    rotationAmountInDegree = 0;
    Vector3 euler = tr.localEulerAngles;
    euler.z = euler.x = 0;
    tr.localEulerAngles = euler;
  }
  /// <summary>
  /// Turns the fish by amount times direction degrees per second for 59 frames, then zeroes the x
  /// and z angles. Meanwhile isForceRotation suppresses Orient and keeps OnZoneCollision from
  /// starting a second run.
  /// </summary>
  IEnumerator ForceDownwardOrUpward(float amount) {
    isForceRotation = true;
    var cycle = CYCLE;
    float rotationAmount = amount * direction;
    while (--cycle > 0) {
      tr.rotation = Quaternion.AngleAxis(rotationAmount * Time.deltaTime, tr.forward) * tr.rotation;
      yield return null;
    }
    ResetRotation();
    isForceRotation = false;
  }

  void OnZoneCollision(WaterZone.ZoneId zone) {
    if (isTaken) {
      return;
    }

    switch (zone) {
      case WaterZone.ZoneId.Up:
        if (!isForceRotation) {
          StartCoroutine("ForceDownwardOrUpward", -ROT_DEG_CORRECTION);
        }
        break;
      case WaterZone.ZoneId.Down:
        if (!isForceRotation) {
          StartCoroutine("ForceDownwardOrUpward", ROT_DEG_CORRECTION);
        }
        break;
      case WaterZone.ZoneId.Left:
      case WaterZone.ZoneId.Right:
        direction *= -1f;
        break;
    }
  }

  /// <summary>
  /// Stops the fish or lets it swim again.
  /// </summary>
  /// <param name="isStopped">If set to <c>true</c> the fish is stopped.</param>
  public void OnFishStop(bool isStopped) {
    SE9Logger.LogDebug("Fish status for stop is = " + isStopped);
    // Only the x velocity is overwritten. While isTaken is true, FixedUpdate no longer calls Move,
    // so rb.velocity stops being refreshed from updatedVelocity.
    rb.velocity = new Vector3(stopVelocity, rb.velocity.y, rb.velocity.z);
    isTaken = isStopped;
  }

  /// <summary>
  /// Called through FishDetector.GrabFish with the detector's transform. It disables the collider
  /// so no more triggers or zone hits arrive, then snaps the fish onto the hook.
  /// </summary>
  public void OnFishTaken(Transform t) {
    isTaken = true;
    isTaking = true;
    collider.enabled = false;
    rb.velocity = Vector3.zero;
    SetFishTakenRotation();
    tr.position = t.position;
  }

  /// <summary>
  /// A positive x scale sets -90° z and a mirrored one sets +90°. LateUpdate reapplies this every
  /// frame while isTaking.
  /// </summary>
  void SetFishTakenRotation() {
    if (tr.transform.localScale.x > 0) {
      tr.rotation = Quaternion.Euler(0, 0, -FISH_ROTATION_Z);
    } else {
      tr.rotation = Quaternion.Euler(0, 0, FISH_ROTATION_Z);
    }
  }

  public void Escape(Vector3 pos) {
    var dist = Vector3.Distance(transform.position, pos);
    if (dist < escapeDistanceRange) {
      detector.AbortTake();
      direction *= -1f;
      OnFishStop(false);
    }
  }

  public void RespawnFish() {

    Debug.Log("Respawn fish");
    // Needs at least one offset. Random.Range with ints excludes the upper bound, so randX is a
    // valid index only when the array is non-empty.
    var idx = offsetRespawnRelativeCamera.Length;
    int randX = Random.Range(0, idx);
    var localCoordBeforeStart = new Vector3(offsetRespawnRelativeCamera[randX], -422, -99);
  
    transform.localPosition = localCoordBeforeStart;
    transform.eulerAngles = Vector3.zero;
    collider.enabled = true;
  }

  private void AdjustAnimationSpeed() {
    // maxSpeed already includes the doubling from FixedUpdate, so 0.4 matches a curve value of
    // 0.2.
    if (maxSpeed < 0.4) {
      ss.Speed = 0.7f;
    } else {
      ss.Speed = 2.1f;
    }
  }

  private void OnDrawGizmos() {
    Gizmos.color = Color.red;
    Gizmos.DrawRay(transform.position, steering * maxSpeed * direction);

    Gizmos.color = Color.blue;
    Gizmos.DrawRay(transform.position, heading * maxSpeed);
  }
}
