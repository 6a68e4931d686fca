/// <summary>
/// Adapts a delegate to the coin-balance query callback, passing the free, paid and total balances
/// and the result straight through. A null delegate makes the callback do nothing.
/// </summary>
public class HSPQueryCoinBalanceCallback : HSPCoin.HSPQueryCoinBalanceCB
{
	public delegate void OnQueryCoinBalanceDelegate( long freeCoinBalance, long paidCoinBalance, long totalCoinBalance, HSPResult result );
	
	private OnQueryCoinBalanceDelegate callback;
	
	public HSPQueryCoinBalanceCallback( OnQueryCoinBalanceDelegate callback )
	{
		this.callback = callback;
	}
	
	#region HSPQueryCoinBalanceCB members

	public void OnQueryCoinBalance( long freeCoinBalance, long paidCoinBalance, long totalCoinBalance, HSPResult result )
	{
		if( this.callback != null ) {
			this.callback( freeCoinBalance, paidCoinBalance, totalCoinBalance, result );
		}
	}

	#endregion
}
