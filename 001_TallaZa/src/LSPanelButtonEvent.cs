/*
 * Turns a button click into one of a fixed set of actions picked in the inspector. Start resolves
 * buttonAction to a delegate once and OnClick calls it, so changing buttonAction after Start has
 * no effect.
 */
using UnityEngine;
using System;

public class LSPanelButtonEvent : MonoBehaviour
{	
	public enum ButtonAction 
	{
		Act1,
		Act2,
		Act3,
		Dismiss,
		ProgressBar
	}

	public ButtonAction buttonAction;
	public ProgressBarType progressBar;

	private RaycastHit hit;
	private Action process;
	
	private void Act1() {
	}
	
	private void Act2() {
	}
	
	private void Act3() {
	}
	
	private void Dismiss() {
		SE9Logger.LogDebug("Dismiss panel");
		LSPanelController.Instance.DismissCurrent();
	}
	
	private void ProgressBarEvent() {
		// Only the water wheel bar has a handler, and other ProgressBarType values do nothing. The
		// as cast yields null when the current panel's component is not an LSPanelWaterWheel, and
		// that null is passed on.
		switch (progressBar) {
		case ProgressBarType.WaterWheel:
			LSPanelWaterWheel panel = LSPanelController.Instance.CurrentInUse.GetPanelComponent() as LSPanelWaterWheel;
			ProgressBarNotificationCenter.FillBucket(panel);
			ProgressBarNotificationCenter.LinkSpriteAnimation(progressBar);
			break;
		}
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start() {
		process = SetButtonAction();
	}
	
	/// <summary>
	/// Raises the click event.
	/// </summary>
	void OnClick() {
		if (process != null) {
			process();
		}
	}
	
	/// <summary>
	/// Sets the button action.
	/// </summary>
	/// <returns>The button action.</returns>
	private Action SetButtonAction() {
		switch (buttonAction) {
			case ButtonAction.Act1:
				return Act1;
			case ButtonAction.Act2:
				return Act2;
			case ButtonAction.Act3:
				return Act3;
			case ButtonAction.Dismiss:
				return Dismiss;
			case ButtonAction.ProgressBar:
				return ProgressBarEvent;
			default:
				return null;
		}
	}
}
