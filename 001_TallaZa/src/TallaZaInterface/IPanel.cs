/*
 * Panel that can show with an optional GameObject, hide, and return its LSPanel.
 */
using UnityEngine;

namespace TallaZaInterface
{
	public interface IPanel
	{
		void Show(GameObject go = null);
		void Hide();
		LSPanel GetPanelComponent();
	}
}
