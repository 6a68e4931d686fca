/*
 * An entity row for the "player_purchased_real_money_items" table, with an id and a real money
 * item id. The Table attribute is opt-in and names the nested MappedFieldAccessorProvider, which
 * gives the data layer delegates that read and write the two protected column fields by name. The
 * RealMoneyItemId setter raises PropertyChanged only on a real change. Equality and hashing use
 * both fields.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Xml.Schema;

using TallaZa.Data;
using TallaZa.Data.SQLite;


[Serializable]
[Table("player_purchased_real_money_items", OptIn=true, CheckCollationAttribute=false, CheckPrimaryKeyAttribute=true, CheckAutoIncrementAttribute=false, CheckIndexedAttribute=false, CheckNotNullAttribute=false, CheckMaxStringLengthAttribute=false, MappedFieldAccessorProviderType=typeof(MappedFieldAccessorProvider))]
public class PlayerPurchasedRealMoneyItem : INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<StreetContext> {//PO:データ 購入したリアルマネーアイテム
    public PlayerPurchasedRealMoneyItem() {
    }

    public event PropertyChangedEventHandler	PropertyChanged;

    /// <summary>
    /// Nullable so that an unsaved row can be told apart from one with an id; it stays null until
    /// the mapper or the Id setter assigns it.
    /// </summary>
    [ColumnAttribute("id"), PrimaryKeyAttribute()]
    protected int?		_id;
    [ColumnAttribute("real_money_item_id")]
    protected int		_realMoneyItemId;

    public StreetContext Context { get; set; }

    /// <summary>
    /// リアルマネーアイテムテーブルの主キー
    /// </summary>
    public virtual int Id {
    // Reading Id before assignment throws, so callers that may hold an unsaved row should check
    // IdAssigned first.
    get { if (!_id.HasValue) { throw new InvalidOperationException("Id not yet assigned."); } return _id.Value; }
    set { _id = value; }
    }

    public bool IdAssigned {
    get { return _id.HasValue; }
    }

/// <summary>
/// リアルマネーアイテムに依存するID
/// </summary>
public int RealMoneyItemId {
    get { return _realMoneyItemId; }
    // Setting the value it already holds is a no-op and raises no event.
    set { if (value != _realMoneyItemId) { _realMoneyItemId = value; OnPropertyChanged("RealMoneyItemId"); } }
}

	//=========================================================

	protected void OnPropertyChanged(string propName)
	{
		if (PropertyChanged != null)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(propName));
		}
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return false;
		}

		if (object.ReferenceEquals(this, obj))
		{
			return true;
		}

		// This is an exact type check, so a subclass instance is never equal to this one, even
		// with the same field values.
		if (obj.GetType() != typeof(PlayerPurchasedRealMoneyItem))
		{
			return false;
		}

		PlayerPurchasedRealMoneyItem other = (PlayerPurchasedRealMoneyItem)obj;

		// Two unsaved rows (both ids null) with the same RealMoneyItemId compare equal. An unsaved
		// row and a saved row never do.
		return _id == other._id && _id.HasValue == other._id.HasValue && _realMoneyItemId == other._realMoneyItemId;
	}

	public override int GetHashCode()
	{
		// A null _id hashes to 0, so an unsaved row hashes to its RealMoneyItemId hash, which
		// agrees with Equals.
		return 	_id.GetHashCode() ^ _realMoneyItemId.GetHashCode();
	}

	public override string ToString() {
		return string.Format("[PlayerPurchasedRealMoneyItem:  _id={0}, _realMoneyItemId={1}]", _id, _realMoneyItemId);
	}

	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider {
		public MappedFieldAccessorProvider() {
		}

		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
			case "_id":
				return obj => ((PlayerPurchasedRealMoneyItem)obj)._id;
			case "_realMoneyItemId":
				return obj => ((PlayerPurchasedRealMoneyItem)obj)._realMoneyItemId;
			}
			// Only the two mapped column fields are supported, and any other name throws.
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
			case "_id":
				// The mapper must pass a boxed int here. Unboxing any other numeric type, such as
				// a boxed long, throws InvalidCastException.
				return (obj, val) => ((PlayerPurchasedRealMoneyItem)obj)._id = (int)val;
			case "_realMoneyItemId":
				return (obj, val) => ((PlayerPurchasedRealMoneyItem)obj)._realMoneyItemId = (int)val;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}
}
