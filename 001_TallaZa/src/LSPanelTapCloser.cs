/*
 * Dismisses the current panel through LSPanelController when a tap is reported to this object.
 */
using UnityEngine;

public class LSPanelTapCloser : MonoBehaviour
{
	private void OnTapDetected()
	{
		LSPanelController.Instance.DismissCurrent();
	}
}
