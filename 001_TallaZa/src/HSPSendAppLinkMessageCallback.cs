/// <summary>
/// Adapts a delegate to the app-link message callback, forwarding the send result when
/// OnMessageSend fires. A null delegate makes the callback do nothing.
/// </summary>
public class HSPSendAppLinkMessageCallback : HSPLine.HSPSendAppLinkMessageCB
{
	public delegate void OnMessageSendDelegate( HSPResult result );

	private OnMessageSendDelegate callback;

	public HSPSendAppLinkMessageCallback( OnMessageSendDelegate callback )
	{
		this.callback = callback;
	}

	#region HSPSendAppLinkMessageCB members

	public void OnMessageSend( HSPResult result )
	{
		if( this.callback != null ) {
			this.callback( result );
		}
	}

	#endregion
}
