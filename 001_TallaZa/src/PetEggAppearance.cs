/*
 * Holds one row of the pet_egg_appearances table: a pet id paired with a pet event id and an
 * integer appearance weight, plus optional created and modified times. The Table attribute names
 * the nested MappedFieldAccessorProvider, whose getter and setter delegates let the persistence
 * layer read and write the protected column fields by field name. Public properties wrap those
 * fields, and Equals, GetHashCode and ToString compare, hash and print every column field.
 */
using System;


using TallaZa.Data;
using TallaZa.CodeGenerator;

[Table("pet_egg_appearances", OptIn=true, CheckCollationAttribute=false, CheckPrimaryKeyAttribute=true, CheckAutoIncrementAttribute=false, CheckIndexedAttribute=false, CheckNotNullAttribute=false, CheckMaxStringLengthAttribute=false, MappedFieldAccessorProviderType=typeof(PetEggAppearance.MappedFieldAccessorProvider))]
	public class PetEggAppearance : IEntity, IIdAssignableEntity, IHasContext<GameContext>
	{
		public PetEggAppearance ()
		{
		}
		
		/// <summary>
		/// Stays null until the persistence layer or the Id setter assigns it; IdAssigned reports
		/// which of the two states the row is in.
		/// </summary>
		[Column("id")]
		[TallaZa.Data.SQLite.PrimaryKey]
		protected Nullable<int> _id;
		
		[Column("pet_event_id")]
		protected int _petEventId;
	
		[Column("pet_id")]
		protected int _petId;
	
		[Column("appearance_weight")]
		protected int _appearanceWeight;
	
		[Column("created")]
		protected Nullable<DateTime> _created;
	
		[Column("modified")]
		protected Nullable<DateTime> _modified;
		
		
		public GameContext Context { get; set; }
		

	/// <summary>
	/// Reading before assignment throws InvalidOperationException, so check IdAssigned first when
	/// the row may not have been stored yet.
	/// </summary>
	public virtual int Id {
		get {
			if (!_id.HasValue)
				throw new InvalidOperationException ("Id not yet assigned.");
			return _id.Value;
		}
		set {
			_id = value;
		}
	}
	
	public bool IdAssigned {
		get { return _id.HasValue; }
	}
	

	
				public int PetEventId {
								get {	return _petEventId; }
								set { _petEventId = value; }
							}
		
					public int PetId {
								get {	return _petId; }
								set { _petId = value; }
							}
		
					public int AppearanceWeight {
								get {	return _appearanceWeight; }
								set { _appearanceWeight = value; }
							}
		
					public Nullable<DateTime> Created {
								get {	return _created; }
								set { _created = value; }
							}
		
					public Nullable<DateTime> Modified {
								get {	return _modified; }
								set { _modified = value; }
							}
		
			
		
		
		#region Object overrids
		
			/// <summary>
			/// Two instances are equal only when the other object's exact runtime type is
			/// PetEggAppearance, so subclasses never match, and every column field agrees; two null
			/// ids or two null timestamps compare equal under lifted nullable equality. Context
			/// takes no part in the comparison.
			/// </summary>
			public override bool Equals (object obj)
			{
				if (obj == null)
					return false;
				if (object.ReferenceEquals (this, obj))
					return true;
				if (obj.GetType () != typeof(PetEggAppearance))
					return false;
	
				PetEggAppearance rhs = (PetEggAppearance)obj;
				return 
									_id 					== rhs._id &&
									_petEventId 					== rhs._petEventId &&
									_petId 					== rhs._petId &&
									_appearanceWeight 					== rhs._appearanceWeight &&
									_created 					== rhs._created &&
									_modified 					== rhs._modified &&
									true;
					
			}
			
			/// <summary>
			/// Combines, with XOR, the same fields that Equals compares, so equal objects get equal
			/// hashes; a null nullable field contributes 0.
			/// </summary>
			public override int GetHashCode ()
			{
				return
												_id.GetHashCode() ^
												_petEventId.GetHashCode() ^
												_petId.GetHashCode() ^
												_appearanceWeight.GetHashCode() ^
												_created.GetHashCode() ^
												_modified.GetHashCode() ^
													0;
			}
				
			public override string ToString()
			{
				return string.Format("[PetEggAppearance:  _id={0}, _petEventId={1}, _petId={2}, _appearanceWeight={3}, _created={4}, _modified={5}]", 
									_id, _petEventId, _petId, _appearanceWeight, _created, _modified);
			}
		#endregion

		#region IMappedFieldAccessorProvider
		// This nested class provides access to protected class members for the persistence code.
		class MappedFieldAccessorProvider : global::TallaZa.Data.SQLite.IMappedFieldAccessorProvider
		{
			/// <summary>
			/// Maps a field name from the table mapping to a getter delegate, and any name other
			/// than the six column fields throws NotSupportedException here. The delegate uses an
			/// as-cast, so calling it on an object of another type fails with
			/// NullReferenceException.
			/// </summary>
			public Func<object, object> GetGetFunc (PropertyOrFieldInfo propOrFieldInfo)
			{
				switch (propOrFieldInfo.Name) {
				case "_id": return (obj) => (obj as PetEggAppearance)._id;
				case "_petEventId": return (obj) => (obj as PetEggAppearance)._petEventId;
				case "_petId": return (obj) => (obj as PetEggAppearance)._petId;
				case "_appearanceWeight": return (obj) => (obj as PetEggAppearance)._appearanceWeight;
				case "_created": return (obj) => (obj as PetEggAppearance)._created;
				case "_modified": return (obj) => (obj as PetEggAppearance)._modified;
				default: throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
				}
			}

			/// <summary>
			/// Setter delegates unbox val to the field's type, so val must be a boxed int for the
			/// integer columns; a null val for _id throws on unboxing instead of clearing the id,
			/// while the two timestamp setters accept null.
			/// </summary>
			public Action<object, object> GetSetFunc (PropertyOrFieldInfo propOrFieldInfo)
			{
				switch (propOrFieldInfo.Name) {
				case "_id": return (obj, val) => (obj as PetEggAppearance)._id = ((int)val);
				case "_petEventId": return (obj, val) => (obj as PetEggAppearance)._petEventId = ((int)val);
				case "_petId": return (obj, val) => (obj as PetEggAppearance)._petId = ((int)val);
				case "_appearanceWeight": return (obj, val) => (obj as PetEggAppearance)._appearanceWeight = ((int)val);
				case "_created": return (obj, val) => (obj as PetEggAppearance)._created = ((Nullable<DateTime>)val);
				case "_modified": return (obj, val) => (obj as PetEggAppearance)._modified = ((Nullable<DateTime>)val);
				default: throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
				}
			}
		}
		
		#endregion
	}
