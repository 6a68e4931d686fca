/*
 * Supplies ClockDial's data mapping with one getter and one setter delegate per mapped field,
 * picked by the field name it is given. The Table attribute on ClockDial names this nested type as
 * its accessor provider.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public partial class ClockDial 
{
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{

		
		/// <summary>
		/// Each getter casts the object to ClockDial and returns the field boxed. Any name other
		/// than the five mapped fields throws NotSupportedException.
		/// </summary>
		public System.Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
				case "_id": return obj => ((ClockDial)obj)._id;
				case "_itemId": return obj => ((ClockDial)obj)._itemId;
				case "_clockNo": return obj => ((ClockDial)obj)._clockNo;
				case "_modified": return obj => ((ClockDial)obj)._modified;
				case "_created": return obj => ((ClockDial)obj)._created;
				default: throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}

		public System.Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
				// These are unboxing casts, so val must box exactly an int or DateTime. A boxed
				// long throws InvalidCastException, and a null val throws NullReferenceException,
				// so this setter cannot clear _id.
				case "_id": return (obj, val) => ((ClockDial)obj)._id = (int)val;
				case "_itemId": return (obj, val) => ((ClockDial)obj)._itemId = (int)val;
				case "_clockNo": return (obj, val) => ((ClockDial)obj)._clockNo = (int)val;
				case "_modified": return (obj, val) => ((ClockDial)obj)._modified = (DateTime)val;
				case "_created": return (obj, val) => ((ClockDial)obj)._created = (DateTime)val;
				default: throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
	}
}
