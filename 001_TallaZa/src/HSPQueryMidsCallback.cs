/*
 * Adapts a delegate to the mid-query callback, passing the long-keyed dictionary and the result
 * through unchanged. With a null delegate the callback does nothing.
 */
using System.Collections.Generic;

public class HSPQueryMidsCallback : HSPLine.HSPQueryMidsCB
{
	public delegate void OnMidsReceiveDelegate( Dictionary< long, string > midDictionary, HSPResult result );
	
	private OnMidsReceiveDelegate callback;

	public HSPQueryMidsCallback( OnMidsReceiveDelegate callback )
	{
		this.callback = callback;
	}

	#region HSPQueryMidsCB members

	public void OnMidsReceive( Dictionary<long, string> midDictionary, HSPResult result )
	{
		if( this.callback != null ) {
			this.callback( midDictionary, result );
		}
	}

	#endregion
}
