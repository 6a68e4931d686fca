/*
 * Adapts a delegate to the friend-list query callback, passing the friend list, total friend count
 * and result through unchanged. If the delegate is null, the callback does nothing.
 */
using System.Collections.Generic;

using static HSPLine;

public class HSPQueryLineFriendsCallback : HSPLine.HSPQueryLineFriendsCB
{
	public delegate void OnFriendsReceiveDelegate( List<HSPLineProfile> friends, int totalLineFriendCount, HSPResult result );
	
	private OnFriendsReceiveDelegate callback;

	public HSPQueryLineFriendsCallback( OnFriendsReceiveDelegate callback )
	{
		this.callback = callback;
	}

	#region HSPQueryLineFriendsCB members

	public void OnFriendsReceive( List< HSPLineProfile > lineFriends, int totalLineFriendCount, HSPResult result )
	{
		if( this.callback != null ) {
			this.callback( lineFriends, totalLineFriendCount, result );
		}
	}

	#endregion
}
