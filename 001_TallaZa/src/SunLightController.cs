/*
 * Cycles through a list of sun light patterns in the Sweets scene and hides them in every other
 * scene. In Sweets, SetSunLight resets the counter, runs the ChangeSetting coroutine for the next
 * pattern, and hooks that pattern's LastAnimation finish to advance. ResetPatterns deactivates
 * every pattern and clears those handlers.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class SunLightController : MonoBehaviour {
	
	public List<SunLightPattern> sunLightPatterns;
	
	private int patternCount;


	void Awake() {
		ResetPatterns();
	}
	
	public void SetSunLight() {
		patternCount = 0;

		if(LSGameManager.CurrentScene != scenes_id.Sweets) {
			InitialSetting(false);
		} else {
			InitialSetting(true);
		}
	}
	
	private void InitialSetting(bool display) {
		if(display == true) {
			SunLightPattern nowPattern = GetPattern(NextPatternCount());

			if(nowPattern != null) {
				// The handler captures nowPattern, and ChangeAnimationPattern clears it on its
				// first call, so this hook advances the cycle only once.
				nowPattern.LastAnimation.AnimationFinished += (s) => {
					ChangeAnimationPattern(nowPattern);
				};

				StartCoroutine(ChangeSetting(nowPattern.patternList, nowPattern));
			}
		} else {
			ResetPatterns();
		}
	}
	
	private void ChangeAnimationPattern(SunLightPattern nowPattern) {
		nowPattern.LastAnimation.AnimationFinished = null;
		
		int nowPatternCount = NextPatternCount();
		SunLightPattern newPattern = GetPattern(nowPatternCount);
		
		Debug.Log("----------------------------pattern no =" + newPattern + "----------------------------");
		
		if(newPattern != null) {
			StartCoroutine(ChangeSetting(newPattern.patternList, newPattern));
		}
	}
	
	private void ResetPatterns() {
		foreach(SunLightPattern p in sunLightPatterns) {
			p.gameObject.SetActive(false);
			p.LastAnimation.AnimationFinished = null;
		}
	}
	
	private SunLightPattern GetPattern(int patternCount) {
		SunLightPattern pattern = sunLightPatterns[patternCount];
		
		if(pattern != null) {
			return pattern;
		}
		return null;
	}
	
	private int NextPatternCount() {
		// The counter increments before the modulo, so after SetSunLight the first pattern used is
		// index 1; with three patterns the order is 1, 2, 0, 1. An empty list makes the modulo
		// throw.
		patternCount++;
		return patternCount % sunLightPatterns.Count;
	}
	
	private void SsSpriteSetting(SsSprite sprite) {
		sprite.ResetAnimationStatus();
		sprite.PlayCount = 1;
		sprite.Play();
	}
}
