/*
 * Holds the sprites of one sun light pattern, with LastAnimation naming the sprite whose finish
 * SunLightController waits for.
 */
using UnityEngine;
using System.Collections.Generic;

public class SunLightPattern : MonoBehaviour {

	public List<SsSprite> patternList;
	public SsSprite LastAnimation;

}
