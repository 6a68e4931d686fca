/*
 * Forwards a coin action's total balance and result to the wrapped Action, doing nothing if it was
 * constructed with null.
 */
using System;

public class HSPCoinActionCallback : HSPCoin.HSPCoinActionCB
{
	private Action<long, HSPResult> callback;

	public HSPCoinActionCallback( Action<long, HSPResult> callback )
	{
		this.callback = callback;
	}
	
	#region HSPCoinActionCB members
	
	public void OnCoinAction( long totalCoinBalance, HSPResult result )
	{
		if( this.callback != null ) {
			this.callback( totalCoinBalance, result );
		}
	}

	#endregion
}
