using UnityEngine;

/// <summary>
/// Disables MonoBehaviours which are not within red lines when scrolling the game screen.
/// </summary>
public class LSInvisibleMonoBehaviourDisabler : LSInvisibleObjectDisablerBase<MonoBehaviour>
{
	protected override void SetTargetActive(MonoBehaviour target, bool active)
	{
		if (target != null && target.gameObject != null)
		{
			// Assigns only on a real change, so OnEnable or OnDisable on the target is not raised
			// for no reason.
			if (target.enabled != active)
			{
				target.enabled = active;
			}
		}
	}
}
