/*
 * Holds one ghost type's normal animation, its tap animation and the sound played on tap.
 */
using UnityEngine;

public class ObakeAssets : ScriptableObject {
	public SsAnimation anim;

	public SsAnimation tapAnim;

	public AudioClip se;
}
