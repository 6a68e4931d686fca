using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

/// <summary>
/// Saves objects as XML files under the user data folder (SE9IOHelper.GetUserDataPath) and loads
/// them back.
/// </summary>
public class SE9SaveManager
{
	public void Save<T>(T data, string fileName)
	{
		var serializer = new XmlSerializer(typeof(T));
		using (var stream = new MemoryStream())
		{
			using (var writer = new StreamWriter(stream, new UTF8Encoding(false)))
			{
				serializer.Serialize(writer, data);
			}
			SE9IOHelper.WriteFileSafely(SE9IOHelper.GetUserDataPath(fileName), stream.ToArray());
		}
	}

	/// <summary>
	/// The saved object. With no file it is a new T when createNewIfNone is set, else default(T).
	/// </summary>
	public T Load<T>(string fileName, bool createNewIfNone)
	{
		var path = SE9IOHelper.GetUserDataPath(fileName);
		if (!File.Exists(path))
		{
			return createNewIfNone ? Activator.CreateInstance<T>() : default(T);
		}

		var serializer = new XmlSerializer(typeof(T));
		using (var stream = File.OpenRead(path))
		{
			return (T)serializer.Deserialize(stream);
		}
	}

	public static Dictionary<TKey, TValue> ConvertListToDictionary<TKey, TValue>(List<KeyAndValue<TKey, TValue>> list)
	{
		var dictionary = new Dictionary<TKey, TValue>();
		foreach (var pair in list)
		{
			dictionary[pair.Key] = pair.Value;
		}
		return dictionary;
	}

	public static List<KeyAndValue<TKey, TValue>> ConvertDictionaryToList<TKey, TValue>(IDictionary<TKey, TValue> dictionary)
	{
		var list = new List<KeyAndValue<TKey, TValue>>();
		foreach (var pair in dictionary)
		{
			list.Add(new KeyAndValue<TKey, TValue>(pair.Key, pair.Value));
		}
		return list;
	}
}
