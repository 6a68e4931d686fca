// Stand-in for NGUI's UIPanelAlpha (with the game's UpdateImmediately/OnFinishUpdateAlpha): applies its alpha to the
// panel on the same object (or the panels below), then reports that the alpha was applied.
using System;
using UnityEngine;

public class UIPanelAlpha : MonoBehaviour
{
	public float alpha = 1f;
	public Action<UIPanelAlpha> OnFinishUpdateAlpha;

	float mApplied = -1f;

	void Update()
	{
		if (mApplied != alpha) UpdateImmediately();
	}

	/// Applies the alpha now instead of in the next Update.
	public void UpdateImmediately()
	{
		mApplied = alpha;
		UIPanel[] panels = GetComponentsInChildren<UIPanel>(true);
		for (int i = 0; i < panels.Length; ++i) panels[i].alpha = alpha;
		if (panels.Length == 0)
		{
			UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
			for (int i = 0; i < widgets.Length; ++i) widgets[i].alpha = alpha;
		}
		if (OnFinishUpdateAlpha != null) OnFinishUpdateAlpha(this);
	}
}
