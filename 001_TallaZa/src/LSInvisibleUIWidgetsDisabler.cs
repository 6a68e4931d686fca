using UnityEngine;

/// <summary>
/// Disables UIWidgets which are not within red lines when scrolling the game screen.
/// </summary>
public class LSInvisibleUIWidgetsDisabler : LSInvisibleObjectDisablerBase<UIWidget>
{
	/// <summary>
	/// Sets whether the specified target is active or not.
	/// </summary>
	/// <param name="target">The target that is set its active state.</param>
	/// <param name="active">If set to <c>true</c>, the target is set to active.</param>
	protected override void SetTargetActive(UIWidget target, bool active)
	{
		if (target == null || target.gameObject == null)
		{
			return;
		}

		// Switches the widget without raising the usual enable or disable handling.
		target.SetActiveSilently(active);

		if (active)
		{
			// Refreshes the widget at once so it draws in the frame it becomes active.
			target.Update();
		}
	}
}
