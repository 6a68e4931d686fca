/*
 * Cycles loading-screen tips on a label every intervalToChangeTips seconds while enabled, and
 * hides the label while there are no tips or the fonts are not loaded.
 */
using System;
using UnityEngine;
using System.Linq;

using TallaZa.Data;

public class LoadingTipMessage : MonoBehaviour
{
	public LSUILabel uiLabel;

	public float intervalToChangeTips = 5;

	int currentIdx = -1;

	void OnEnable()
	{
		InvokeRepeating("UpdateTipText", 0.001f, intervalToChangeTips);
	}

	void UpdateTipText()
	{
		var tips = LSGameManager.GameContext.Tips;

		if (tips == null || tips.Count == 0 || !LSFontManager.Instance.HasLoadedFonts) {
			uiLabel.enabled = false;
			return;
		}

		// currentIdx starts at -1, so the first tip shown is index 0; with three tips the order is
		// 0, 1, 2, 0.
		++currentIdx;
		if (currentIdx >= tips.Count)
			currentIdx = 0;

		uiLabel.enabled = true;
		uiLabel.text = tips.ElementAt(currentIdx).Message;
	}

	void OnFontLoaded(LSFontManager fontManager)
	{
		UpdateTipText();
	}

	void OnDisable()
	{
		CancelInvoke();
		uiLabel.enabled = false;
	}
}
