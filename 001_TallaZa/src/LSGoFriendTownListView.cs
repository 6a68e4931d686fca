/*
 * Dialog list view for friend towns, with no behaviour of its own.
 */
using UnityEngine;

/// <summary>
/// dialog_go_friend_townで見えるtownリストビューはこいつ
/// </summary>
public class LSGoFriendTownListView : SE9UIDialogListView
{
	public LSGoFriendTownListView()
	{
	}
}
