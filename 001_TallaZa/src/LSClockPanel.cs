/*
 * Shows which clock dials the player has completed and opens hint dialogs for them. SetClock runs
 * on every show. It pairs the i-th dial in the set's enumeration order with clockItem[i], and
 * shows that entry's complete or unfinished object depending on whether the player holds the
 * dial's item. OnClockNumber parses its text as a dial id and shows either the completion message
 * or that id's hint.
 */
using UnityEngine;
using System;
using TallaZa.Data;
using System.Collections;
using System.Collections.Generic;

public class LSClockPanel : LSBasePanel {
	public ClockItemParameter[] clockItem;
	string COMPLETE_ITEM_MESSAGE_KEY = "LewisClock_MouMotteru";

	protected override void Awake () {
		base.Awake ();
	}

	protected override IEnumerator OnShow () {
		SetClock ();
		yield return StartCoroutine (base.OnShow ());
	}

	void SetClock () {
		foreach(ClockItemParameter item in clockItem) {
			item.completeItem.gameObject.SetActive (false);
		}
		StreetContext street = LSGameManager.GameContext.Street;
		ClockDialSet dials = LSGameManager.GameContext.ClockDials;
		// Pairs the i-th dial with clockItem[i], so the inspector array must follow the dial set's
		// order.
		int index = 0;
		foreach (ClockDial dial in dials) {
			if (street.PlayerItems.HasItem (dial.ItemId)) {
				clockItem[index].unfinished.gameObject.SetActive (false);
				clockItem [index].completeItem.gameObject.SetActive (true);
			} else {
				clockItem[index].unfinished.gameObject.SetActive (true);
				clockItem [index].completeItem.gameObject.SetActive (false);
			}
			index++;
		}
	}

	void OnClockNumber(string text) {
		LSHintDialog cronJangDlg = SE9UIManager.CreateWindow<LSHintDialog>(string.Empty, true);
		string texts = string.Empty;
		StreetContext street = LSGameManager.GameContext.Street;
		ClockDialSet dials = street.ClockDials;
		if (dials.ContainsId (Int32.Parse (text))) {
			ClockDial dial = dials.Get(Int32.Parse (text));
			if (street.PlayerItems.HasItem (dial.ItemId)) {
				texts = Localization.instance.Get (COMPLETE_ITEM_MESSAGE_KEY);
			} else {
				texts = street.ClockDialMessages.GetHintMessage (Int32.Parse (text));
			}
		} else {
			// Ids that are not in the dial set still get a hint message.
			texts = street.ClockDialMessages.GetHintMessage (Int32.Parse (text));
		}
		cronJangDlg.SetDialog (texts, text);
		SE9UIManager.ShowWindow (cronJangDlg, false, true);
	}
}
