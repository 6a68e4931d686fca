using UnityEngine;

/// <summary>
/// Places panel windows on the manager's Panel layer.
/// </summary>
public class SE9UIPanel : SE9UIWindow
{
	public override string GetWindowType()
	{
		return "Panel";
	}

	public override SE9UILayer GetLayer()
	{
		return SE9UIManager.Instance.PanelLayer;
	}
}
