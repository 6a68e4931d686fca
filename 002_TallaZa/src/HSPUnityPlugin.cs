/*
 * Holds plugin-wide state and helpers: a lazy singleton, an accessor for the scene's controller, a
 * logging hook, and parsers for '$'-delimited text. Each Get*Value call consumes one field from
 * the front of source through the ref parameter. Repeated calls therefore walk the fields in order
 * and must match the order in which they were written.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HSPUnityPlugin
{
	public static HSPUnityPlugin _instance;

	public static string debugLevel;

	public HSPUnityPluginController _controller;

	public static bool useLog;

	public static string version
	{
		get
		{
			return "2.21.1";
		}
	}

	static HSPUnityPlugin()
	{
		HSPUnityPlugin.useLog = true;
	}

	public static HSPUnityPlugin instance
	{
		get
		{
			if (HSPUnityPlugin._instance == null)
			{
				HSPUnityPlugin._instance = new HSPUnityPlugin();
			}
			return HSPUnityPlugin._instance;
		}
	}

	/// <summary>
	/// When no controller is stored, this finds one in the loaded scene and calls its Awake. It
	/// then returns whatever _controller holds after that call.
	/// </summary>
	public HSPUnityPluginController controller
	{
		get
		{
			if (this._controller == null)
			{
				HSPUnityPluginController found = (HSPUnityPluginController)UnityEngine.Object.FindObjectOfType(typeof(HSPUnityPluginController));
				found.Awake();
			}
			return this._controller;
		}
		set
		{
			if (this._controller == value)
			{
				return;
			}
			this._controller = value;
		}
	}

	public static void Log(object message)
	{
	}

	/// <summary>
	/// Example: source "42$7$" sets resInt to 42 and leaves "7$". With no '$' it returns false and
	/// leaves both refs untouched; a non-numeric field throws from int.Parse.
	/// </summary>
	public static bool GetIntValue(ref string source, ref int resInt)
	{
		int separatorIndex = source.IndexOf("$");
		if (separatorIndex == -1)
		{
			return false;
		}
		string field = source.Substring(0, separatorIndex);
		resInt = int.Parse(field);
		source = source.Remove(0, separatorIndex + 1);
		return true;
	}

	public static bool GetLongValue(ref string source, ref long resLong)
	{
		int separatorIndex = source.IndexOf("$");
		if (separatorIndex == -1)
		{
			return false;
		}
		string field = source.Substring(0, separatorIndex);
		resLong = long.Parse(field);
		source = source.Remove(0, separatorIndex + 1);
		return true;
	}

	public static bool GetDoubleValue(ref string source, ref double resDouble)
	{
		int separatorIndex = source.IndexOf("$");
		if (separatorIndex == -1)
		{
			return false;
		}
		string field = source.Substring(0, separatorIndex);
		// double.Parse uses the current culture, so the decimal separator it accepts follows the
		// device locale.
		resDouble = double.Parse(field);
		source = source.Remove(0, separatorIndex + 1);
		return true;
	}

	public static bool GetBoolValue(ref string source, ref bool resBool)
	{
		int separatorIndex = source.IndexOf("$");
		if (separatorIndex == -1)
		{
			return false;
		}
		// Only the exact text "true" gives true; "True" or "1" give false.
		resBool = (source.Substring(0, separatorIndex) == "true");
		source = source.Remove(0, separatorIndex + 1);
		return true;
	}

	/// <summary>
	/// Strings are length-prefixed, so they may contain '$'. Example: "5$hello$3$abc$" yields
	/// "hello", then Remove(0, 6) drops the text and the separator after it, leaving "3$abc$".
	/// </summary>
	public static bool GetStringValue(ref string source, ref string resString)
	{
		int separatorIndex = source.IndexOf("$");
		if (separatorIndex == -1)
		{
			return false;
		}
		string lengthText = source.Substring(0, separatorIndex);
		int length = int.Parse(lengthText);
		source = source.Remove(0, separatorIndex + 1);
		resString = source.Substring(0, length);
		source = source.Remove(0, length + 1);
		return true;
	}
}
