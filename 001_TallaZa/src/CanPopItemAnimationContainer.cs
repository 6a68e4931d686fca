/*
 * Wraps a legacy SsAnimation in a ScriptableObject asset, and the factory always marks the wrapped
 * animation to use the pop item icon.
 */
using UnityEngine;

public class CanPopItemAnimationContainer : ScriptableObject {
	public SsAnimation customCollectingAnimation;
	public bool shouldUsePopItemIcon;
	
	public static CanPopItemAnimationContainer CreateFromOldVersionSsAnimation(SsAnimation customCollectingAnimation) {
		var result = CreateInstance<CanPopItemAnimationContainer>();
		result.customCollectingAnimation = customCollectingAnimation;
		result.shouldUsePopItemIcon = true;
		return result;
	}
}
