/*
 * Dialog list view of friends for a harapeko call. Each added item carries the friend and the
 * current PlayerHarapeko, so set PlayerHarapeko before adding.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ilsdialog_harapeko_call_arigatou_listで見える口コミリストビューはこいつ
/// </summary>
public class LSHarapekoCallFriendsListView : SE9UIDialogListView
{
	public LSHarapekoCallFriendsListView()
	{
	}

	public PlayerHarapekoModelData PlayerHarapeko { get; set; }

	public SE9UIListViewItem AddItem(LSFriend friend)
	{
		var hash = new Hashtable();
		hash.Add("HARAPEKO_FRIEND_DATA", friend);
		hash.Add("PLAYER_HARAPEKO", PlayerHarapeko);
		return AddItem(hash, true);
	}
}
