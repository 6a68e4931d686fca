using EVVEVEX.Promise;
using System;
using UnityEngine;

public static class LSAPIHelper
{
	/// <summary>
	/// Creates the promise from APICallback process
	/// <param name="callApi">Executor of APICallback</param>
	/// </summary>
	public static IPromise ToPromise(Action<Action<bool>> callApi) {
		// The promise settles exactly once, with whatever success flag the wrapped call reports; a
		// failure becomes a rejection with a fixed message.
		return Promise.Create((resolve, reject) =>
		{
			callApi(succeeded =>
			{
				if (succeeded)
				{
					resolve();
				}
				else
				{
					reject("Failed to call API.");
				}
			});
		});
	}
}
