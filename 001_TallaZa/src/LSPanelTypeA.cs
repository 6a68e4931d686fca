/*
 * Minimal panel registered under PanelType.None that starts invisible and forwards Show and Hide
 * to LSPanel, ignoring the object passed to Show.
 */
using UnityEngine;

public class LSPanelTypeA : LSPanel
{
	public override void Start()
	{
		this.type = PanelType.None;
		this.id = LSPanelHelper.GetId(this.type);
		LSPanelController.Instance.RegisterPanel(id, this);
		this.uiPanelAlpha = this.GetComponent<UIPanelAlpha>();
		this.uiPanelAlpha.alpha = 0;
	}

	public override void Show(GameObject go = null)
	{
		base.Show(null);
	}

	public override void Hide()
	{
		base.Hide();
	}
}
