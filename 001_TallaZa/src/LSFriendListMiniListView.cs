/*
 * Dialog list view of friends. AddItem wraps a friend and its LineProfile in a settings table and
 * adds it with auto reposition.
 */
using System.Collections;

/// <summary>
/// ilsdialog_friend_list_miniで見えるtownリストビューはこいつ
/// </summary>
public class LSFriendListMiniListView : SE9UIDialogListView
{
	public LSFriendListMiniDialog.DialogType dialogType;

	public LSFriendListMiniListView()
	{
	}
	
	public void AddItem(LSFriend friendData)
	{
		Hashtable hash;
		hash = new Hashtable();
        hash["FRIEND_PLAYER_DATA"] = friendData;
        hash["LINE_DATA"] = friendData.LineProfile;

		AddItem(hash, true);
	}
}
