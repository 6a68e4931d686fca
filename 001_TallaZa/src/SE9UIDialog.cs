using UnityEngine;

/// <summary>
/// Places dialog windows on the manager's Dialog layer.
/// </summary>
public class SE9UIDialog : SE9UIWindow
{
	public override string GetWindowType()
	{
		return "Dialog";
	}

	public override SE9UILayer GetLayer()
	{
		return SE9UIManager.Instance.DialogLayer;
	}
}
