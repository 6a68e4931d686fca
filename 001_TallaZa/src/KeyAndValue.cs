using System;

/// <summary>
/// A key and its value that XmlSerializer can write (it cannot write dictionaries); see
/// SE9SaveManager.ConvertDictionaryToList.
/// </summary>
[Serializable]
public class KeyAndValue<TKey, TValue>
{
	public TKey Key;
	public TValue Value;

	public KeyAndValue()
	{
	}

	public KeyAndValue(TKey key, TValue value)
	{
		this.Key = key;
		this.Value = value;
	}
}
