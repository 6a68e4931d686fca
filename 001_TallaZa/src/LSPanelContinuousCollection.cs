/*
 * Right-side panel that only registers itself under its PanelType id, doing so before base.Start
 * runs.
 */
using UnityEngine;
using TallaZaInterface;
using TallaZa.Data;

public class LSPanelContinuousCollection : LSRightPanelBase
{		

	public override void Start()
	{
		type = PanelType.LSPanelContinuousCollection;			
		
		id = LSPanelHelper.GetId(type);
		LSPanelController.Instance.RegisterPanel(id, this);
		
		base.Start();
	}
}
