/*
 * Base for decoration deployment panels. Awake wires OK and Cancel to the subclass's abstract
 * handlers, and SetTarget gives both buttons the same target. OnShow fades out an open main menu,
 * and Reset clears both targets.
 */
using UnityEngine;
using System.Collections;

public abstract class LSDeploymentDecoPanelBase : LSBasePanel
{
	[SerializeField]
	protected LSDecoControllButton uiOkButton;
	[SerializeField]
	protected LSDecoControllButton uiCancelButton;

	protected override void Awake()
	{
		base.Awake();
		
		// Plain assignment replaces any earlier onClick handler instead of adding to it.
		UIEventListener.Get(uiOkButton.gameObject).onClick = UIOkButton_OnClick;
		UIEventListener.Get(uiCancelButton.gameObject).onClick = UICancelButton_OnClick;
	}

	protected void SetTarget(IDeploymentTarget target)
	{
		uiOkButton.Target = target;
		uiCancelButton.Target = target;
	}

	protected override IEnumerator OnShow()
	{
		MainMenuController menu = MainMenuController.Instance;
		if (menu.IsMenuOpen())
		{
			menu.FadeOutMenu();
		}

		return base.OnShow();
	}

	protected abstract void UIOkButton_OnClick(GameObject sender);

    protected abstract void UICancelButton_OnClick(GameObject sender);

	public override void Reset()
	{
		uiOkButton.Target = null;
		uiCancelButton.Target = null;

		base.Reset();
	}
}
