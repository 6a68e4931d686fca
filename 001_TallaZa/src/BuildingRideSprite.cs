/*
 * Ride sprite whose animation follows a motion state. Setting Motion marks the sprite changed only
 * on a real change, and loading looks for names tied to that state.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingRideSprite : BuildingSpriteBase {
	private BuildingRideMotion _motion;

	public BuildingRideMotion Motion {
		get { return _motion; }
		set {
			if(value != _motion) {
				_motion = value;
				changed = true;
			}
		}
	}

	public override void CopyParametersTo(BuildingSpriteBase target) {
		base.CopyParametersTo(target);
		BuildingRideSprite targetSprite = target as BuildingRideSprite;
		if(targetSprite != null) {
			targetSprite.Motion = Motion;
		} else {
			Debug.LogWarning("Type mismatch.");
		}
	}

	protected override void Load() {
		// The Stopped state loads with no fallback animation; every other state allows one.
		if(Motion == BuildingRideMotion.Stopped) {
			Load(loadFallbackAnimationIfFailed: false, suppressWarningEvenIfFailed: false);
		} else {
			Load(loadFallbackAnimationIfFailed: true, suppressWarningEvenIfFailed: false);
		}
	}

	/// <summary>
	/// Tries the level-specific name first, then the generic one. Example: Level 2 while Playing
	/// yields "2_playing_ssa", then "playing_ssa". Unlisted states yield nothing.
	/// </summary>
	protected override IEnumerable<string> GetPossibleAnimationNames() {
		switch(Motion) {
		case BuildingRideMotion.Stopped:
			yield return string.Format("{0}_stopped_ssa", Level);
			yield return "stopped_ssa";
			break;
		case BuildingRideMotion.PrePlaying:
			yield return string.Format("{0}_pre_playing_ssa", Level);
			yield return "pre_playing_ssa";
			break;
		case BuildingRideMotion.Playing:
			yield return string.Format("{0}_playing_ssa", Level);
			yield return "playing_ssa";
			break;
		case BuildingRideMotion.PostPlaying:
			yield return string.Format("{0}_post_playing_ssa", Level);
			yield return "post_playing_ssa";
			break;
		}
	}
}
