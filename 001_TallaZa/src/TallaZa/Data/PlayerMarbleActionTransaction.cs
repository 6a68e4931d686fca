/*
 * Stores a marble action as one row of player_marble_action_transactions: an optional id plus the
 * action as serialized text. The live LSMarbleAction either comes from the constructor or is
 * rebuilt from the text the first time it is read. Completing or cancelling hands the row to the
 * PlayerMarbleActionTransactions set of the GameContext. Context must therefore be attached before
 * those calls, and before a read that has to deserialize. The nested accessor provider named in
 * the Table attribute reads and writes the column fields.
 */
using System;
using System.ComponentModel;
using TallaZa;
using TallaZa.Data;
using TallaZa.Data.SQLite;

namespace TallaZa.Data
{
	[Table("player_marble_action_transactions", OptIn=true, CheckCollationAttribute=false, CheckPrimaryKeyAttribute=true, CheckAutoIncrementAttribute=false, CheckIndexedAttribute=false, CheckNotNullAttribute=false, CheckMaxStringLengthAttribute=false, MappedFieldAccessorProviderType=typeof(PlayerMarbleActionTransaction.MappedFieldAccessorProvider))]
	public class PlayerMarbleActionTransaction : INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<GameContext>
	{
		/// <summary>
		/// Holds either the action given to the constructor or the one deserialized on first read.
		/// It is not a mapped column, so rows loaded from the table start with it null.
		/// </summary>
		LSMarbleAction cachedMarbleAction;
		
		[Column("id"), PrimaryKey]
		protected int? _id;
		
		[Column("serialized_marble_action")]
		protected string _serializedMarbleAction;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		public PlayerMarbleActionTransaction () {}
		
		/// <summary>
		/// Keeping the passed action as the cache means MarbleAction can return it without touching
		/// Context; its serialized form fills the column.
		/// </summary>
		public PlayerMarbleActionTransaction(LSMarbleAction marbleAction) {
			this.cachedMarbleAction = marbleAction;
			this.SerializedMarbleAction = marbleAction.Serialize();
		}
		
		public LSMarbleAction MarbleAction
		{
			get
			{
				// Once filled, the cache is returned as is, so assigning SerializedMarbleAction
				// later does not change what this getter returns.
				if (cachedMarbleAction == null)
				{
					cachedMarbleAction = LSMarbleAction.Deserialize(this.Context, this.SerializedMarbleAction);
				}
				return cachedMarbleAction;
			}
		}
		
		public void Complete()
		{
			Context.PlayerMarbleActionTransactions.Complete( this );
		}
		
		public void Cancel()
		{
			Context.PlayerMarbleActionTransactions.Cancel( this );
		}
	    
	    public GameContext Context
	    {
	        get; set;
	    }
		
		public virtual int Id
		{
			get
			{
				// A null _id means no id has been assigned yet; callers can test IdAssigned
				// instead of catching this exception.
				if (!_id.HasValue)
					throw new InvalidOperationException("Id not yet assigned.");
				return _id.Value;
			}
			set { _id = value; }
		}
	
		public bool IdAssigned
		{
			get { return _id.HasValue; }
		}
			
		public string SerializedMarbleAction {
			get {
				return _serializedMarbleAction;
			}
			set {
				// Strings compare by value here, so assigning equal text raises no
				// PropertyChanged.
				if( value != _serializedMarbleAction)
				{
					_serializedMarbleAction = value;
					OnPropertyChanged("SerializedMarbleAction");
				}
			}
		}		

		protected void OnPropertyChanged(string propName) {
			// Copying the delegate first means a subscriber removed between the null check and the
			// call cannot cause a null invocation.
			var handler = PropertyChanged;
			if (handler != null)
				handler( this, new PropertyChangedEventArgs(propName) );
		}

		public override bool Equals (object obj)
		{
			if(obj == null) return false;
			if(object.ReferenceEquals(this, obj)) return true;
			// The exact type must match, so an instance of a derived class is never equal to this
			// one.
			if(obj.GetType() != typeof(PlayerMarbleActionTransaction)) return false;
			
			var other = (PlayerMarbleActionTransaction)obj;
			// Two rows with no id yet compare equal when their serialized text matches, because
			// null == null holds for int?.
			return
				_id == other._id &&
				_serializedMarbleAction == other._serializedMarbleAction;
		}

		public override int GetHashCode ()
		{
			// A null _id hashes to 0, and only the two fields used by Equals take part, so equal
			// objects hash alike.
			return
				_id.GetHashCode() ^
				(_serializedMarbleAction != null ? _serializedMarbleAction.GetHashCode() : 0);
		}
		
		public override string ToString ()
		{
			return string.Format ("[PlayerMarbleActionTransaction:  _id={0}, _serializedMarbleAction={1}]", _id, _serializedMarbleAction);
		}

		class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
		{
			public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
			{
				switch (propOrFieldInfo.Name)
				{
					// Returns the raw int? field, so a missing id reaches the mapper as null
					// instead of going through the throwing Id getter.
					case "_id": return (obj) => ((PlayerMarbleActionTransaction)obj)._id;
					case "_serializedMarbleAction": return (obj) => ((PlayerMarbleActionTransaction)obj)._serializedMarbleAction;
					default: throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
				}
			}

			public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
			{
				switch (propOrFieldInfo.Name)
				{
					// Writes the field directly and raises no PropertyChanged. val must be a boxed
					// int, so this setter cannot clear the id back to null.
					case "_id": return (obj, val) => ((PlayerMarbleActionTransaction)obj)._id = (int)val;
					case "_serializedMarbleAction": return (obj, val) => ((PlayerMarbleActionTransaction)obj)._serializedMarbleAction = (string)val;
					default: throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
				}
			}
		}
	}
}
