using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class SunLightController {

	/// <summary>
	/// Shows only the given pattern and plays each of its sprites once, all together; the pattern's
	/// LastAnimation finishing moves on to the next one. The sprites start one frame after the
	/// pattern is turned on.
	/// </summary>
	private IEnumerator ChangeSetting(List<SsSprite> patternList, SunLightPattern pattern) {
		foreach(SunLightPattern p in sunLightPatterns) {
			p.gameObject.SetActive(p == pattern);
		}
		yield return null;

		foreach(SsSprite sprite in patternList) {
			SsSpriteSetting(sprite);
		}
	}
}
