/*
 * Message overlay that records when it was shown and closes itself from Update after lifeTime
 * seconds, 3 by default.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using EVVEVEX;

public class LSShopBadgeMessageOverlap : SE9UIOverlap {
	private float shownAt;

	public LSUILabel uiMessage;

	public float lifeTime = 3f;

	public string Message { 
		get {
			return uiMessage.text;
		}
		set {
			uiMessage.text = value;
		}
	}

	protected override IEnumerator OnShow() {
		shownAt = Time.time;
		return base.OnShow();
	}

	protected override void Update() {
		base.Update();

		// Compares against game time, so the countdown follows Time.time scaling.
		if (Shown && Time.time - shownAt > lifeTime) {
			Close();
		}
	}
}
