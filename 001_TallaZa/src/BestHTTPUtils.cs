using System;
using BestHTTP;

/// <summary>
/// Helpers on BestHTTP requests, for code that polls a request once a frame instead of waiting for
/// its callback.
/// </summary>
public static class BestHTTPUtils
{
	/// <summary>
	/// True once the request reached a final state: finished (whatever the status), failed, aborted or
	/// timed out.
	/// </summary>
	public static bool IsDone(this HTTPRequest request)
	{
		switch (request.State)
		{
			case HTTPRequestStates.Finished:
			case HTTPRequestStates.Error:
			case HTTPRequestStates.Aborted:
			case HTTPRequestStates.ConnectionTimedOut:
			case HTTPRequestStates.TimedOut:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Downloaded share of the body, 0 to 1; 0 while the length is unknown, 1 once done.
	/// </summary>
	public static float GetProgress(this HTTPRequest request)
	{
		if (request.IsDone())
			return 1f;
		if (request.DownloadLength <= 0)
			return 0f;
		return Math.Min(1f, (float)request.Downloaded / request.DownloadLength);
	}

	/// <summary>
	/// Text describing why the request did not succeed, for logs and error objects.
	/// </summary>
	public static string GetErrorMessage(this HTTPRequest request)
	{
		switch (request.State)
		{
			case HTTPRequestStates.Finished:
				if (request.Response == null)
					return "Request finished without a response.";
				if (request.Response.IsSuccess)
					return string.Empty;
				return string.Format("Request finished with status {0} {1}: {2}", request.Response.StatusCode, request.Response.Message, request.Response.DataAsText);
			case HTTPRequestStates.Error:
				return "Request finished with an error: " + (request.Exception != null ? request.Exception.Message : "unknown error");
			case HTTPRequestStates.Aborted:
				return "Request aborted.";
			case HTTPRequestStates.ConnectionTimedOut:
				return "Connection timed out.";
			case HTTPRequestStates.TimedOut:
				return "Processing the request timed out.";
			default:
				return "Request not finished: " + request.State;
		}
	}
}
