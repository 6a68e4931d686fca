using System;
using SQLite4Unity3d;
using System.Reflection;
using TallaZa.Support;

namespace TallaZa.Data
{
	#region Extends Column, Indexed, Ignore, Unique, MaxLength, NotNull, Collation attibutes.

	/// <summary>
	/// Extends Column.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class ColumnAttribute : SQLite4Unity3d.ColumnAttribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ColumnAttribute"/> class.
		/// </summary>
		/// <param name="name">Name.</param>
		public ColumnAttribute (string name)
			: base (name)
		{
		}
	}

	/// <summary>
	/// This attribute provides functions to fetch streaming every fields by a Entity from database.
	/// </summary>
	public class DbEntitySetPropertyAttribute : EntitySetPropertyAttribute
	{
		/// <value><c>true</c> if save to db; otherwise, <c>false</c>.</value>
		public bool SaveToDb {
			get;
			set;
		}
	}

	/// <summary>
	/// The EntitySet attribute property attribute is used internally to tag relational entities as collection properties.
	/// </summary>
	public class EntitySetPropertyAttribute : System.Attribute
	{
	}
		
	/// <summary>
	/// This attribute provides functions to access streaming every fields in a Entity from dat source.
	/// </summary>
	[AttributeUsageAttribute(AttributeTargets.Property)]
	public class SyncFromServerAttribute : System.Attribute
	{
	}
		
	/// <summary>
	/// This attribute provides functions to access streaming every fields in a Entity into server.
	/// </summary>
	[AttributeUsageAttribute(AttributeTargets.Property)]
	public class SaveToServerAttribute : System.Attribute
	{
	}

	/// <summary>
	/// This attribute provides functions to handle streaming every fields in a Entity.
	/// </summary>
	[AttributeUsageAttribute(AttributeTargets.Property)]
	public class TransferOnDeviceChangedAttribute : System.Attribute
	{
	}

	/// <summary>
	/// This attribute provides functions to manage streaming every fields in a Entity.
	/// </summary>
	[AttributeUsageAttribute(AttributeTargets.Method)]
	public class OnMappedAttribute : System.Attribute
	{
	}
	/// <summary>
	/// Marks the name of a database table
	/// </summary>
	[AttributeUsageAttribute (AttributeTargets.Class)]
	public class TableAttribute : SQLite4Unity3d.TableAttribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TableAttribute"/> class.
		/// </summary>
		/// <param name="name">Table Name.</param>
		public TableAttribute (string name)
			: base (name)
		{
			// default Validation of Wrong Table Annotation Use.
			this.OptIn = true;
			this.CheckCollationAttribute = true;
			this.CheckPrimaryKeyAttribute = true;
			this.CheckAutoIncrementAttribute = true;
			this.CheckIndexedAttribute = true;
			this.CheckNotNullAttribute = true;
			this.CheckMaxStringLengthAttribute = true;
		}

		public bool OptIn { get; set; }
		public bool CheckCollationAttribute { get; set; }
		public bool CheckPrimaryKeyAttribute { get; set; }
		public bool CheckAutoIncrementAttribute { get; set; }
		public bool CheckIndexedAttribute { get; set; }
		public bool CheckNotNullAttribute { get; set; }
		public bool CheckMaxStringLengthAttribute { get; set; }
		/// <value>The type of the mapped field accessor provider.</value>
		public System.Type MappedFieldAccessorProviderType { get; set; }
	}
	#endregion

	/// <summary>
	/// This class is wraped abstracting Property or Field class.
	/// </summary>
	public class PropertyOrFieldInfo
	{
		private PropertyInfo _prop;

		private FieldInfo _field;

		/// <summary>
		/// This constructor is used for accessing Property class. <br />
		/// </summary>
		/// <param name="prop">Property class.</param>
		public PropertyOrFieldInfo(PropertyInfo prop)
		{
			this._prop = prop;
		}

		/// <summary>
		/// This constructor is used for accessing Field class. <br />
		/// </summary>
		/// <param name="field">Field class.</param>
		public PropertyOrFieldInfo(FieldInfo field)
		{
			this._field = field;
		}

		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <value>The name.</value>
		public string Name
		{
			get
			{
				return this.AsMemberInfo().Name;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="PropertyOrFieldInfo"/> can write.
		/// </summary>
		/// <value><c>true</c> if can write; otherwise, <c>false</c>.</value>
		public bool CanWrite
		{
			get
			{
				// A field can always be written, so only a property is asked.
				if (this._prop == null) {
					return true;
				}
				return this._prop.CanWrite;
			}
		}

		/// <summary>
		/// Gets the type of the property or field.
		/// </summary>
		/// <value>The type of the property or field.</value>
		public System.Type PropertyOrFieldType
		{
			get
			{
				if (this._prop == null) {
					return this._field.FieldType;
				}
				return this._prop.PropertyType;
			}
		}

		/// <summary>
		/// Sets the value to Field or Property.
		/// </summary>
		/// <param name="obj">Object.</param>
		/// <param name="value">Value.</param>
		public void SetValue(object obj, object value)
		{
			if (this._prop == null) {
				this._field.SetValue(obj, value);
			} else {
				this._prop.SetValue(obj, value, null);
			}
		}

		/// <summary>
		/// Gets the value from Field or Property.
		/// </summary>
		/// <returns>The value.</returns>
		/// <param name="obj">Object.</param>
		public object GetValue(object obj)
		{
			if (this._prop == null) {
				return this._field.GetValue(obj);
			}
			// Goes through the public getter, so a property without one fails here.
			return this._prop.GetGetMethod().Invoke(obj, (object[])null);
		}

		/// <summary>
		/// Gets the custom attributes.
		/// </summary>
		/// <returns>The custom attributes.</returns>
		/// <param name="attrType">Attribute Type.</param>
		/// <param name="inherit">If true executed, specifies whether to search this Field or Property.</param>
		public object[] GetCustomAttributes(System.Type attrType, bool inherit)
		{
			return this.AsMemberInfo().GetCustomAttributes(attrType, inherit);
		}

		/// <summary>
		/// Converts to member information.
		/// </summary>
		/// <returns>The member information.</returns>
		public MemberInfo AsMemberInfo()
		{
			// Prefers the property; falls back to the field when built from a FieldInfo.
			MemberInfo memberInfo = this._prop;
			if (memberInfo == null) {
				memberInfo = this._field;
			}
			return memberInfo;
		}
	}
}
