/*
 * Confirmation overlay that fills its labels from localization on show. On OK it stores the chosen
 * language on the player, then resets the game.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using EVVEVEX;
using TallaZa.Data;

public class LSResetConfirmOverlap : SE9UIOverlap {
	public LSUILabel titleLabel;
	public LSUILabel messageLabel;
	public LSUILabel noticeLabel;
	public LSUILabel okButton;

	LSUserLanguage language;

	public LSUserLanguage Language {
		get { return language; }
		set { language = value; }
	}

	protected override IEnumerator OnShow() {
		titleLabel.text = Localization.instance.Get("LSResetConfirmOverlapTitle");
		messageLabel.text = Localization.instance.Get("LSResetConfirmOverlapMessageLabel");
		noticeLabel.text = Localization.instance.Get("LSResetConfirmOverlapNoticeLabel");
		okButton.text = Localization.instance.Get("LSResetConfirmOverlapOkButton");

		yield return StartCoroutine(base.OnShow());
	}

	void OkClick() {
		// The language is stored before ResetGame so that the reset sees the new value.
		LSGameManager.GameContext.Player.Language = Language;

		LSGameManager.Instance.ResetGame(false, true, false);
	}

	public override void Close() {
		base.Close();
	}
}
