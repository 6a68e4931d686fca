/// <summary>
/// Adapts a delegate to the login callback, passing the result and playable flag through unchanged
/// and skipping the call if the delegate is null.
/// </summary>
public class HSPLoginCallback : HSPCore.HSPLoginCB
{
	public delegate void OnLoginDelegate( HSPResult result, bool isPlayable );
	
	private OnLoginDelegate callback;
	
	public HSPLoginCallback( OnLoginDelegate callback )
	{
		this.callback = callback;
	}
	
	#region HSPLoginCB members

	public void OnLogin( HSPResult result, bool isPlayable )
	{
		if( this.callback != null ) {
			this.callback( result, isPlayable );
		}
	}
	#endregion

}
