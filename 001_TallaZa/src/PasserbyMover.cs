using UnityEngine;

/// <summary>
/// Passerby mover.
/// </summary>
public class PasserbyMover : PasserbyMoverBase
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
	/// Passerby y-axis position.
	/// </summary>
	private const float PASSERBY_Y_POSITION = 0f;
	
	/// <summary>
	/// Passerby z-axis position.
	/// </summary>
	private const float PASSERBY_Z_POSITION = 212f;
	
	/// <summary>
	/// Passerby getoff precondition z-axis position.
	/// </summary>
	private const float PASSERBY_GETOFF_Z_POSITION = 188f;
	
	/// <summary>
	/// Passerby getoff precondition x-axis length.
	/// </summary>
	private const float PASSERBY_GETOFF_X_LENGTH = 180f;
	
	/// <summary>
	/// The passerby controller.
	/// </summary>
	private PasserbyController passerbyController = null;
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		passerbyController = GetComponent(typeof(PasserbyController)) as PasserbyController;
	}
	
	/// <summary>
	/// Do move in coming speed.
	/// </summary>
	public void MoveInComingSpeed()
	{
		// Both entry and exit run to the right end of the street at y 0, z 212; only the speed
		// differs, 200 or 600.
		TweenComingIntoScene = MoveTo(GetPasserbyRightEndPosition(PASSERBY_Y_POSITION, PASSERBY_Z_POSITION), COMING_SPEED,
			() => passerbyController.OnPasserbyEnd());
	}
	
	/// <summary>
	/// Do move in leaving speed.
	/// </summary>
	public void MoveInLeavingSpeed()
	{
		TweenComingIntoScene = MoveTo(GetPasserbyRightEndPosition(PASSERBY_Y_POSITION, PASSERBY_Z_POSITION), LEAVING_SPEED,
			() => passerbyController.OnPasserbyEnd());
	}
	
	public override void ComeIntoScene()
	{
		// Each pass starts from the left end, so a pooled object never resumes where it stopped.
		transform.localPosition = GetPasserbyLeftEndPosition(PASSERBY_Y_POSITION, PASSERBY_Z_POSITION);
		TweenComingIntoScene = MoveTo(GetPasserbyRightEndPosition(PASSERBY_Y_POSITION,PASSERBY_Z_POSITION), COMING_SPEED, 
			() => passerbyController.OnPasserbyEnd());
	}

	public override void GoNearToGetOffPosition()
	{
	}

	public override void GoGetOffPosition() {
		// Moves 180 right and forward to z 188 while keeping the current height, then hands the
		// get-off step to the controller.
		MoveTo(
			new Vector3(transform.localPosition.x + PASSERBY_GETOFF_X_LENGTH, transform.localPosition.y, PASSERBY_GETOFF_Z_POSITION),
			COMING_SPEED,
			() => passerbyController.OnGetNearToResidentAreaFinish()
		);
	}
	
	public override void GoBeyondGetOffPosition()
	{
		MoveTo(
			new Vector3(transform.localPosition.x + PASSERBY_GETOFF_X_LENGTH, PASSERBY_Y_POSITION, PASSERBY_Z_POSITION),
			LEAVING_SPEED,
			() => passerbyController.OnGetFarOfResidentAreaFinish()
		);
	}

	public override void LeaveSceneWithoutEvent()
	{
		TweenComingIntoScene = MoveTo(GetPasserbyRightEndPosition(PASSERBY_Y_POSITION, PASSERBY_Z_POSITION), COMING_SPEED,
			() => passerbyController.OnPasserbyEnd());
	}
	
	public override void LeaveSceneAfterEvent()
	{
		SoundManager.Instance.PlaySe (SoundManager.SeType.se11);
		var characterSprite = GetComponentInChildren<CharacterSprite>();
		if (characterSprite != null) {
			// The balloon is released before leaving so it does not travel off with the passerby.
			characterSprite.ReleaseBalloon (false);
		}

		TweenComingIntoScene = MoveTo(GetPasserbyRightEndPosition(PASSERBY_Y_POSITION, PASSERBY_Z_POSITION), LEAVING_SPEED,
			() => passerbyController.OnPasserbyEnd());
	}
}
