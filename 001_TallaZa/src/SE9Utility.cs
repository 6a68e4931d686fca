using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Small helpers of the SE9 framework: random picks, nullable numbers, byte-limited text, streams
/// and time stamps.
/// </summary>
public class SE9Utility
{
	private static readonly SE9Utility instance = new SE9Utility();

	private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0);

	public static SE9Utility Instance
	{
		get { return instance; }
	}

	/// <summary>The value, or defaultValue when it is null.</summary>
	public int ConverNullableInteger(int? value, int defaultValue = 0)
	{
		return value.HasValue ? value.Value : defaultValue;
	}

	/// <summary>
	/// Cuts text that is longer than maxByte bytes (one byte for ASCII and half-width kana, two for
	/// the rest) and adds the suffix after the part that fits.
	/// </summary>
	public string TrimByte(string text, int maxByte, string suffix = "...")
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}

		int bytes = 0;
		for (int i = 0; i < text.Length; i++)
		{
			bytes += ByteCount(text[i]);
			if (bytes > maxByte)
			{
				return text.Substring(0, i) + suffix;
			}
		}
		return text;
	}

	private static int ByteCount(char c)
	{
		return (c <= '\u007f' || (c >= '\uff61' && c <= '\uff9f')) ? 1 : 2;
	}

	/// <summary>The names from the root down to the object, joined with '/'.</summary>
	public string GetGameObjectPath(GameObject obj)
	{
		var path = new StringBuilder("/" + obj.name);
		var parent = obj.transform.parent;
		while (parent != null)
		{
			path.Insert(0, "/" + parent.name);
			parent = parent.parent;
		}
		return path.ToString();
	}

	/// <summary>One of the given values, each as likely.</summary>
	public static T PickRandom<T>(T first, T second, params T[] others)
	{
		var items = new List<T> { first, second };
		items.AddRange(others);
		return SE9Linq.PickRandom(items);
	}

	/// <summary>One of the items, each as likely; default(T) when there are none.</summary>
	public static T PickRandom<T>(IEnumerable<T> items)
	{
		return SE9Linq.PickRandom(items);
	}

	public static T PickRandomWithWeight<T>(IDictionary<T, float> weights)
	{
		return SE9Linq.PickRandomWithWeight(weights);
	}

	public static T PickRandomWithWeight<T>(IDictionary<T, int> weights)
	{
		return SE9Linq.PickRandomWithWeight(weights);
	}

	public static void CopyStream(Stream input, Stream output, int bufferSize = 4096)
	{
		var buffer = new byte[bufferSize];
		int read;
		while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
		{
			output.Write(buffer, 0, read);
		}
	}

	/// <summary>Seconds from 1970-01-01 00:00 to the date's clock time.</summary>
	public static long GetTimeStampFromDateTime(DateTime dateTime)
	{
		return (long)(dateTime - UnixEpoch).TotalSeconds;
	}
}
