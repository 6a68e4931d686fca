/// <summary>
/// Adapts a parameterless delegate to the account-mapping listener, invoking it when the event
/// fires and ignoring the event if no delegate was given.
/// </summary>
public class HSPAfterMappingToAccountCallback : HSPCore.HSPAfterMappingToAccountListener
{
	public delegate void OnAfterMappingToAccountDelegate();
	
	private OnAfterMappingToAccountDelegate callback;

	public HSPAfterMappingToAccountCallback( OnAfterMappingToAccountDelegate callback )
	{
		this.callback = callback;
	}

	#region HSPAfterMappingToAccountListener members

	public void OnAfterMappingToAccount()
	{
		if( this.callback != null ) {
			this.callback();
		}
	}

	#endregion
}
