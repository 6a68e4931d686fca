using System;
using System.Collections;

/// <summary>
/// One launching-state request made by HSPCore.GetHSPLaunchingState: the service properties are
/// loaded again, and the launching state they carry is handed over once they are in.
/// </summary>
public class HSPLaunchingStateRequest : HSPServiceProperties.HSPLoadServicePropertiesCB
{
	private readonly HSPServiceProperties serviceProperties;
	private HSPResult result;

	public HSPLaunchingStateRequest(HSPServiceProperties serviceProperties)
	{
		this.serviceProperties = serviceProperties;
	}

	/// <summary>
	/// Sends the request and ends when its answer has come back: onSucess gets the
	/// HSPServiceProperties.HSPLaunchingState (boxed), onError the failed result.
	/// </summary>
	public IEnumerator WaitUntilRoutine(Action<object> onSucess, Action<HSPResult> onError)
	{
		this.result = null;
		this.serviceProperties.LoadServiceProperties(this);
		while (this.result == null)
		{
			yield return null;
		}

		if (this.result.IsSuccess())
		{
			onSucess(this.serviceProperties.GetLaunchingState());
		}
		else
		{
			onError(this.result);
		}
	}

	public void OnServicePropertiesLoad(HSPResult result)
	{
		this.result = result;
	}
}
