using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// LSUI base class.
/// 
/// * fix issue that LSUI background after LSUI isn't closed on a PC client,
/// when close LSUI.
/// </summary>
public class LSBasePanel : SE9UIPanel 
{
	#region implements SE9UIPanel

	protected override IEnumerator OnShow()
	{
		yield return StartCoroutine(base.OnShow());
		// Gestures are turned off and the current panel dismissed only after the base show
		// animation has finished.
		this.SetGestureActive(false);
		LSPanelController.Instance.DismissCurrent();
	}

	#endregion
}
