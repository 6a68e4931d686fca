/*
 * Runs a building's ride sequence for one character at a time. PlayBy waits for any earlier ride
 * to finish, then runs MovingProcess. MovingProcess plays the pre-ride, ride and post-ride motions
 * in turn, each once through, and then returns the building to its stopped motion. While mounted,
 * the character is re-parented to the sprite's "CharacterContainer" part. Its original parent,
 * position and rotation are saved so GetOffCharacter can put it back. Hiding the sprite, selling,
 * starting a position change or storing the building all go through CancelMoving, which dismounts
 * the character, stops the sequence and resets the flags.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(BuildingController))]
public class BuildingRideController : MonoBehaviour, IPlayableBuilding
{
	/// <summary>
	/// Added along world Z to the character's offset when it mounts, so it sits a tiny distance
	/// toward negative Z from the container part.
	/// </summary>
	public const float CHARACTER_Z_OFFSET = -0.009999f;

	/// <summary>
	/// Cached in Start; Sprite and every ride step go through it.
	/// </summary>
	private BuildingController buildingController;
	/// <summary>
	/// Set by PlayBy for the whole ride and cleared in its finally block; a non-null value makes
	/// CanPlay false, so only one character rides at a time.
	/// </summary>
	private GameObject playingCharacter;
	private bool readyToRide;
	/// <summary>
	/// True from RideCharacter until GetOffCharacter; MovingProcess and CancelMoving read it to
	/// decide whether the character still has to be dismounted.
	/// </summary>
	private bool riding;
	/// <summary>
	/// Guards MovingProcess so two sequences never overlap; a second PlayBy spins until it is false
	/// again.
	/// </summary>
	private bool moving;
	/// <summary>
	/// Becomes true only after Start subscribes to VisibleChanged, so visibility changes and
	/// position changes before then do not cancel anything.
	/// </summary>
	private bool started;
	/// <summary>
	/// Snapshot taken in RideCharacter and restored in GetOffCharacter; it is only valid while
	/// riding is true.
	/// </summary>
	private Vector3 characterOriginalPos;
	private Quaternion characterOriginalRot;
	private Transform characterOriginalParent;

	public bool CanPlay
	{
		get
		{
			// The null and busy checks run first, so the Sprite.Visible read is never reached with
			// a missing controller.
			if (gameObject == null || buildingController == null || this.playingCharacter != null || !this.Sprite.Visible)
			{
				return false;
			}
			// Buildings tagged as being placed, built, moved or shown in a palette cannot be
			// played; any other tag is allowed.
			switch (gameObject.tag)
			{
				case "underDeployment":
				case "underConstruction":
				case "PaletteItems":
				case "PaletteMoveObject":
				case "PaletteSelected":
				case "move":
				case "insert":
				case "replace":
					return false;
			}
			return true;
		}
	}

	private BuildingRideSprite Sprite
	{
		get
		{
			if (this.buildingController == null) return null;
			// The cast assumes the attached BuildingController always uses a BuildingRideSprite.
			return (BuildingRideSprite) this.buildingController.Sprite;
		}
	}

	private void Start()
	{
		this.buildingController = GetComponent<BuildingController>();
		// The handler is added here, after the controller is cached, because it reads this.Sprite.
		this.Sprite.VisibleChanged += Sprite_VisibleChanged;
		this.started = true;
	}

	private void Sprite_VisibleChanged(BuildingSpriteBase sender)
	{
		if (started && !this.Sprite.Visible)
		{
			this.CancelMoving();
		}
	}

	private void OnSell()
	{
		this.CancelMoving();
	}

	/// <summary>
	/// The started check makes position changes reported before Start has run a no-op.
	/// </summary>
	private void OnPositionChangeProcessStarted()
	{
		if (started) this.CancelMoving();
	}

	private void OnPutToWarehouse()
	{
		this.CancelMoving();
	}

	public IEnumerator PlayBy(ICharacter character)
	{
		this.playingCharacter = character.GetCharacterObject();
		try
		{
			while (this.moving)
			{
				yield return null;
			}
			// The coroutine is started by its string name because Unity's StopCoroutine(string),
			// used in CancelMoving, only stops coroutines that were started that way.
			yield return StartCoroutine("MovingProcess");
		}
		finally
		{
			this.playingCharacter = null;
		}
	}

	IEnumerator WaitAnimationOneTimeFinished()
	{
		// アニメーションが一回終了するまで待つ
		this.Sprite.PlayCount = 1;
		this.Sprite.ResetAnimationStatus();
		this.Sprite.Play();

		while (this.Sprite != null &&
			this.Sprite.enabled &&
			this.Sprite.Visible &&
			this.Sprite.IsPlaying())
		{
			yield return null;
		}

		// Resets the count after the wait so later playback is not limited to a single pass.
		if (this.Sprite != null) this.Sprite.PlayCount = 0;
	}

	IEnumerator MovingProcess()
	{
		// 待ち
		while (this.moving)
		{
			yield return null;
		}
		// Set only after the wait, so the flag is claimed right as the previous sequence releases
		// it.
		this.moving = true;

		// 乗る前のアニメーション
		if (this.Sprite.Visible && LoadMotion(BuildingRideMotion.PrePlaying))
		{
			yield return StartCoroutine(WaitAnimationOneTimeFinished());
		}

		// 乗るアニメーション
		if (this.Sprite.Visible && LoadMotion(BuildingRideMotion.Playing))
		{
			// readyToRide is true for exactly one frame, between these two yields, before the ride
			// motion starts playing.
			readyToRide = true;
			yield return null;
			readyToRide = false;
			yield return StartCoroutine(WaitAnimationOneTimeFinished());
			if (this.riding)
			{
				// 強制的に降ろす
				GetOffCharacter();
				yield return null;
			}
		}
		else if (this.Sprite.Visible)
		{
			// Warns only when the sprite is visible; a hidden sprite skips the ride phase
			// silently.
			Debug.LogWarning("Failed to load playing animation.");
		}

		// 降りた後のアニメーション
		if (Sprite.Visible && LoadMotion(BuildingRideMotion.PostPlaying))
		{
			yield return StartCoroutine(WaitAnimationOneTimeFinished());
		}

		// もどす
		RevertToStoppedAnimation();
		// Cleared again here in case the sequence ended without reaching the line that normally
		// clears it.
		readyToRide = false;
		this.moving = false;
	}

	void RideCharacter()
	{
		// Every failure path logs a warning and returns before any state changes, so riding stays
		// false and nothing needs restoring.
		if (playingCharacter == null)
		{
			Debug.LogWarning("No playing characters.");
			return;
		}
		var characterContainer = this.Sprite.GetPart("CharacterContainer");
		if (characterContainer == null)
		{
			Debug.LogWarning("Character container part is not found.");
			return;
		}
		var characterSprite = this.playingCharacter.GetComponent<CharacterSprite>();
		var rideSetting = this.buildingController.BuildingData.BuildingRide;
		// The character's motion, loop setting and facing all come from the building's ride data.
		var characterMotion = rideSetting.GetNextCharacterAnimation();
		characterSprite.SetBaseMotion(characterMotion.CharacterAnimation);
		characterSprite.Frame = 0;
		characterSprite.Loop = characterMotion.RepeatAnimation;
		characterSprite.visibleShadow = false;
		var characterTrans = this.playingCharacter.transform;
		this.characterOriginalPos = characterTrans.position;
		this.characterOriginalRot = characterTrans.rotation;
		this.characterOriginalParent = characterTrans.parent;

		var faceDirect = characterMotion.FaceDirection;
		// Only Left and Right change the flip; any other facing value keeps the character's
		// current flip.
		if (faceDirect == building_ride_character_animations_face_direction.Left)
		{
			characterSprite.SetHFlip(Vector3.left);
		}
		else if (faceDirect == building_ride_character_animations_face_direction.Right)
		{
			characterSprite.SetHFlip(Vector3.right);
		}

		var mountTrans = characterContainer.CreateTransform();
		characterTrans.parent = mountTrans;
		// The offset is measured from the character's sprite child, not its root transform. For
		// example, with the mount at (1,2,0) and the sprite at (0.5,0,0), the root moves by
		// (0.5,2,-0.009999) in world space. This lines the sprite up with the mount.
		var diff = mountTrans.position - characterSprite.SsSprite.transform.position + CHARACTER_Z_OFFSET * Vector3.forward;
		characterTrans.Translate(diff, Space.World);
		this.riding = true;
	}

	private void GetOffCharacter()
	{
		if (this.playingCharacter == null)
		{
			Debug.LogWarning("No playing characters.");
			return;
		}
		var characterTrans = this.playingCharacter.transform;
		// The parent is restored first. The saved position and rotation are world values, so they
		// land correctly under the old parent.
		characterTrans.parent = this.characterOriginalParent;
		characterTrans.position = this.characterOriginalPos;
		characterTrans.rotation = this.characterOriginalRot;
		var characterSprite = this.playingCharacter.GetComponent<CharacterSprite>();
		// Undoes the loop and shadow changes made in RideCharacter; the base motion and frame set
		// there are not restored here.
		characterSprite.Loop = true;
		characterSprite.visibleShadow = true;
		this.riding = false;
	}

	private void RevertToStoppedAnimation()
	{
		this.Sprite.PlayCount = 0;
		this.Sprite.ResetAnimationStatus();
		this.Sprite.Play();
		LoadMotion(BuildingRideMotion.Stopped);
	}

	private void CancelMoving()
	{
		// Dismounts before stopping the coroutine so the character is never left parented to the
		// building.
		if (riding)
		{
			GetOffCharacter();
		}
		StopCoroutine("MovingProcess");
		this.moving = false;
		this.readyToRide = false;
		// playingCharacter is not cleared here; PlayBy's finally block does that.
		RevertToStoppedAnimation();
	}

	/// <summary>
	/// A false return tells MovingProcess to skip that phase, for example when a building has no
	/// pre-ride motion.
	/// </summary>
	private bool LoadMotion(BuildingRideMotion motion)
	{
		this.Sprite.Motion = motion;
		this.Sprite.UpdateAnimation();
		return this.Sprite.IsAnimationLoaded;
	}
}
