/// <summary>
/// Adapts a delegate to the mapping-request callback, forwarding the result when OnIdpIDMap fires
/// and doing nothing if the delegate is null.
/// </summary>
public class HSPRequestMappingToAccountCallback : HSPCore.HSPRequestMappingToAccountCB
{
	public delegate void OnIdpIDMapDelegate( HSPResult result );

	private OnIdpIDMapDelegate callback;

	public HSPRequestMappingToAccountCallback( OnIdpIDMapDelegate callback )
	{
		this.callback = callback;
	}

	#region HSPRequestMappingToAccountCB members

	public void OnIdpIDMap( HSPResult result )
	{
		if( this.callback != null ) {
			this.callback( result );
		}
	}

	#endregion
}
