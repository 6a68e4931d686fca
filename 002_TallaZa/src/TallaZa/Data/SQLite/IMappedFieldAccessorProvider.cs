using System;

namespace TallaZa.Data.SQLite
{
	/// <summary>
	/// Hands TableMapping the getter and setter of one mapped property or field, so rows are read and written
	/// without reflection; generated entities implement it with a switch on the member name.
	/// </summary>
	public interface IMappedFieldAccessorProvider
	{
		Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrField);
		Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrField);
	}
}
