/*
 * Error passed to download callbacks when fetching or importing the initial resources fails.
 */
using System;

public class LSInitialResourceDownloadError : Exception
{
	public LSInitialResourceDownloadError()
	{
	}

	public LSInitialResourceDownloadError(string message, Exception ex = null) : base(message, ex)
	{
	}
}
