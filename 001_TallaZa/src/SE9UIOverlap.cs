/*
 * Window type reporting "Overlap" and drawn on the manager's overlap layer.
 */
using UnityEngine;

public class SE9UIOverlap : SE9UIWindow
{
	public override string GetWindowType()
	{
		return "Overlap";
	}

	public override SE9UILayer GetLayer()
	{
		return SE9UIManager.Instance.OverlapLayer;
	}	
}
