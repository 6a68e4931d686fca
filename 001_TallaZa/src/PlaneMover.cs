using UnityEngine;

/// <summary>
/// Plane movement.
/// </summary>
public class PlaneMover : PasserbyMoverBase
{
	/// <summary>
	/// Passerby coming speed.
	/// </summary>
	private const float COMING_SPEED = 200f;
	
	/// <summary>
	/// Passerby leaving speed.
	/// </summary>
	private const float LEAVING_SPEED = 600f;
	
	/// <summary>
	/// Plane y-axis position.
	/// </summary>
	private const float PLANE_Y_POSITION = -500f;
	
	/// <summary>
	/// Plane z-axis position.
	/// </summary>
	private const float PLANE_Z_POSITION = -280f;
	
	/// <summary>
	/// Plane move movement global vector.
	/// </summary>
	private readonly Vector3 PLANE_MOVELOOP_UP_GLOBAL_VECTOR = new Vector3(1f, 0.3f, 0f);
	private readonly Vector3 PLANE_MOVELOOP_DOWN_GLOBAL_VECTOR = new Vector3(1f, -0.3f, 0f);
	
	/// <summary>
	/// Plane moveloop x-axis length.
	/// </summary>
	private const float PLANE_MOVELOOP_X_LENGTH = 100f;

	/// <summary>
	/// Passerby getoff y-axis position.
	/// </summary>
	private const float PASSERBY_GETOFF_Y_POSITION = 0f;
	
	/// <summary>
	/// Passerby getoff precondition z-axis position.
	/// </summary>
	private const float PASSERBY_GETOFF_Z_POSITION = 170f;
	
	/// <summary>
	/// Passerby getoff precondition x-axis length.
	/// </summary>
	private const float PASSERBY_GETOFF_X_LENGTH = 300f;
	
	/// <summary>
	/// Passerby getoff precondition z-axis rotation.
	/// </summary>
	private const float PASSERBY_GETOFF_Z_ROTATION = 15f;
	
	/// <summary>
	/// The passerby controller.
	/// </summary>
	private PasserbyController passerbyController = null;

	/// <summary>
	/// The vehicle.
	/// </summary>
	private Transform vehicle = null;
	
	/// <summary>
	/// Vehicle object name.
	/// </summary>
	private const string VEHICLE_OBJECT_NAME = "NormalRotation/vehicle";

	private bool moveUpward = true;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		passerbyController = GetComponent(typeof(PasserbyController)) as PasserbyController;
		vehicle = transform.Find(VEHICLE_OBJECT_NAME);
	}

	public override void ComeIntoScene()
	{
		transform.localPosition = GetPasserbyLeftEndPosition(PLANE_Y_POSITION, PLANE_Z_POSITION);
		// The plane advances in zigzag steps of one world unit to the right, alternating 0.3 up
		// and 0.3 down.
		PlaneMoveTo(GetNextLocalPosition(), COMING_SPEED);
	}

	private void PlaneMoveTo(Vector3 destination, float speed)
	{
		var goalSite = GetPasserbyRightEndPosition (PLANE_Y_POSITION, PLANE_Z_POSITION);
		TweenComingIntoScene = MoveTo (destination, speed, () => {
			// Keeps stepping until x reaches the right end, then ends the pass once.
			if (transform.localPosition.x < goalSite.x) {
				PlaneMoveTo(GetNextLocalPosition(), speed);
			}
			else {
				passerbyController.OnPasserbyEnd ();
			}
		}
		);
	}

	private Vector3 GetNextLocalPosition()
	{
		Vector3 globalUnit;
		if (moveUpward) {
			globalUnit = PLANE_MOVELOOP_UP_GLOBAL_VECTOR;
			moveUpward = false;
		}
		else {
			globalUnit = PLANE_MOVELOOP_DOWN_GLOBAL_VECTOR;
			moveUpward = true;
		}

		var nextGlobalPos = transform.position + globalUnit;
		// Steps are worked out in world space and turned into the parent's local space, since
		// MoveTo takes local positions.
		var nextLocalPos = transform.parent.InverseTransformPoint (nextGlobalPos);
		return nextLocalPos;
	}

	public override void GoNearToGetOffPosition()
	{
	}

	public override void GoGetOffPosition()
	{
		// Moves 300 right down to y 0, z 170, then tilts the vehicle 15 degrees for the get-off.
		MoveTo(new Vector3(transform.localPosition.x + PASSERBY_GETOFF_X_LENGTH,0f,PASSERBY_GETOFF_Z_POSITION),COMING_SPEED,
		       () => {
					vehicle.localRotation = Quaternion.Euler(new Vector3(0,0,PASSERBY_GETOFF_Z_ROTATION));
					passerbyController.OnGetNearToResidentAreaFinish();
			});
	}
	
	public override void GoBeyondGetOffPosition()
	{
		SoundManager.Instance.PlaySe (SoundManager.SeType.se11);
		// The tilt from GoGetOffPosition is undone before climbing back to the plane lane at y
		// -500, z -280.
		vehicle.localRotation = Quaternion.Euler(Vector3.zero);
		MoveTo(new Vector3(transform.localPosition.x + PASSERBY_GETOFF_X_LENGTH,PLANE_Y_POSITION,PLANE_Z_POSITION),LEAVING_SPEED,
			() => passerbyController.OnGetFarOfResidentAreaFinish());
	}

	public override void LeaveSceneWithoutEvent()
	{
		PlaneMoveTo(GetNextLocalPosition(), COMING_SPEED);
	}
	
	public override void LeaveSceneAfterEvent()
	{
		var characterSprite = GetComponentInChildren<CharacterSprite>();
		if (characterSprite != null) {
			characterSprite.ReleaseBalloon (false);
		}
		// Continues the zigzag from the current position rather than flying straight to the right
		// end.
		PlaneMoveTo(GetNextLocalPosition(), LEAVING_SPEED);
	}
}
