using UnityEngine;

/// <summary>
/// List view shown over dialogs: it scrolls on the manager's DialogDraggable layer.
/// </summary>
public class SE9UIDialogListView : SE9UIListView
{
	public override DraggableType GetDraggableType()
	{
		return DraggableType.DialogDraggable;
	}
}
