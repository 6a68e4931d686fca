using UnityEngine;

/// <summary>
/// Panel whose prefab is loaded from UI/DragPanel/ (see SE9UIManager.CreateWindow); it shows on
/// the Panel layer like any panel.
/// </summary>
public class SE9UIDragPanel : SE9UIPanel
{
}
