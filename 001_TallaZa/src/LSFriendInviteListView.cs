/*
 * Dialog list view for friend invites, with no behaviour of its own.
 */
using UnityEngine;

/// <summary>
/// ilsdialog_friend_invite_miniで見える招待制リストビューはこいつ
/// </summary>
public class LSFriendInviteListView : SE9UIDialogListView
{
	public LSFriendInviteListView()
	{
	}
}
