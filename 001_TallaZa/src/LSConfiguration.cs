/*
 * Serializable settings for one environment: API and font base URLs, connection name, and logging
 * and debug modes.
 */
using EVVEVEX;
using System;

[Serializable]
public class LSConfiguration
{
	public string name;

	public string apiBaseUrl;

	public string connectionName;

	public LogLevel logLevel;

	public LSDebugModeType debugModeType;

	public string fontBaseUrl;

	public SE9Logger.OutputMode logOutputMode = SE9Logger.OutputMode.Console;
}
