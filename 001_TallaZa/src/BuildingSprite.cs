/*
 * Building sprite that lists candidate animation names from level, colour, building id and the
 * generating-item flag. Example: Level 3, generating, colour "red", Id 10 yields
 * "3_generating_ssa", "3_red_ssa", "10_3_red_ssa".
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SsSprite))]
public class BuildingSprite : BuildingSpriteBase {
	private bool _isGeneratingItem;

	public bool IsGeneratingItem {
		get { return _isGeneratingItem; }
		set {
			if(value != _isGeneratingItem) {
				_isGeneratingItem = value;
				changed = true;
			}
		}
	}

	protected override IEnumerable<string> GetPossibleAnimationNames() {
		// With no building set it logs a warning and yields no names.
		if(Building == null) {
			Debug.LogWarning("Building not set.");
			yield break;
		}
		if(IsGeneratingItem) {
			yield return string.Format("{0}_generating_ssa", Level);
		}
		if(Color != null) {
			var colorName = Color.Name;
			yield return string.Format("{0}_{1}_ssa", Level, colorName);
			yield return string.Format("{0}_{1}_{2}_ssa", Building.Id, Level, colorName);
		} else {
			yield return string.Format("{0}_ssa", Level);
			yield return string.Format("{0}_{1}_ssa", Building.Id, Level);
		}
	}
}
