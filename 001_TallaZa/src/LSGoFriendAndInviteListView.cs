/// <summary>
/// ilsdialog_go_tomo_and_invite_miniで見えるtownリストビューはこいつ
/// </summary>
public class LSGoFriendAndInviteListView : LSFriendListMiniListView
{
	/// <summary>
	/// Inherits all behaviour, including AddItem, from LSFriendListMiniListView.
	/// </summary>
	public LSGoFriendAndInviteListView ()
	{
	}
}
