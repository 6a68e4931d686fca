/*
 * Dictionary that implements IXmlSerializable so XmlSerializer can handle it: each entry is
 * written as one serialized KeyValueItem element inside the dictionary's own element, and reading
 * rebuilds the entries by deserializing those elements in order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

/*
 * これは Dictionary をシリアライズするための継承クラスです。
 * .NET 標準 Framework のクラスとほぼ同じ名前ですが、別クラスですので注意してください。
 */
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
{
	#region IXmlSerializable Members

	public class KeyValueItem<TKeyInner, TValueInner>
	{
		public KeyValueItem(TKeyInner key, TValueInner value)
		{
			Key = key;
			Value = value;
		}

		public KeyValueItem()
		{
		}

		public TKeyInner Key { get; set; }

		public TValueInner Value { get; set; }
	}

	public SerializableDictionary()
	{
	}

	public SerializableDictionary(Dictionary<TKey, TValue> dic)
		: base(dic)
	{
	}

	public XmlSchema GetSchema()
	{
		return null;
	}

	public void ReadXml(XmlReader reader)
	{
		var KeyValueItemSerializer = new XmlSerializer(typeof(KeyValueItem<TKey, TValue>));

		// An empty element has no children and no end tag, so the single Read consumes all of it.
		var wasEmpty = reader.IsEmptyElement;
		reader.Read();

		if (wasEmpty)
			return;

		try
		{
			while (reader.NodeType != XmlNodeType.EndElement)
			{
				// A child that is not a KeyValueItem ends reading early, and the finally block
				// still consumes one node; a duplicate key makes Add throw ArgumentException.
				if (!KeyValueItemSerializer.CanDeserialize(reader))
					return;

				var item = KeyValueItemSerializer.Deserialize(reader) as KeyValueItem<TKey, TValue>;

				Add(item.Key, item.Value);
			}
		}
		finally
		{
			reader.Read();
		}
	}

	public void WriteXml(XmlWriter writer)
	{
		var xsn = new XmlSerializerNamespaces();
		// Mapping the empty prefix to the empty namespace stops xsi and xsd declarations being
		// written on every item.
		xsn.Add(string.Empty, string.Empty);

		var KeyValueItemSerializer = new XmlSerializer(typeof(KeyValueItem<TKey, TValue>));
		foreach (var item in Keys.Select(key => new KeyValueItem<TKey, TValue>(key, this[key])))
		{
			KeyValueItemSerializer.Serialize(writer, item, xsn);
		}
	}

	#endregion
}
