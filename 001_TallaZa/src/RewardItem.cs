/*
 * Maps one row of the reward_items master table: an item and a quantity attached to a reward.
 * Unlike the player tables, it raises no change events, and its properties are plain wrappers
 * around the fields. The nested provider gives the mapping layer get and set delegates by field
 * name, including the created and modified times that no property exposes.
 */
using System;

using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// 報酬（rewards）に付くアイテムとその個数。一つの報酬に何行でも付く。
/// </summary>
[Table("reward_items", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(RewardItem.MappedFieldAccessorProvider))]
public class RewardItem : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
    /// <summary>
    /// Named as the table's MappedFieldAccessorProviderType; names that are not in the switch throw
    /// NotSupportedException.
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    return obj => ((RewardItem)obj)._id;
                case "_itemId":
                    return obj => ((RewardItem)obj)._itemId;
                case "_rewardId":
                    return obj => ((RewardItem)obj)._rewardId;
                case "_quantity":
                    return obj => ((RewardItem)obj)._quantity;
                case "_created":
                    return obj => ((RewardItem)obj)._created;
                case "_modified":
                    return obj => ((RewardItem)obj)._modified;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }

        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    // The nullable id is still set from a boxed int here.
                    return (obj, val) => ((RewardItem)obj)._id = (int)val;
                case "_itemId":
                    return (obj, val) => ((RewardItem)obj)._itemId = (int)val;
                case "_rewardId":
                    return (obj, val) => ((RewardItem)obj)._rewardId = (int)val;
                case "_quantity":
                    return (obj, val) => ((RewardItem)obj)._quantity = (int)val;
                case "_created":
                    // Both time fields unbox straight to DateTime.
                    return (obj, val) => ((RewardItem)obj)._created = (DateTime)val;
                case "_modified":
                    return (obj, val) => ((RewardItem)obj)._modified = (DateTime)val;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }

    public RewardItem() { }

    /// <summary>
    /// Null until an id is assigned; Id throws InvalidOperationException before that.
    /// </summary>
    [ColumnAttribute("id"), PrimaryKey]
    protected int? _id;
    [ColumnAttribute("item_id")]
    protected int _itemId;
    [ColumnAttribute("reward_id")]
    protected int _rewardId;
    [ColumnAttribute("quantity")]
    protected int _quantity;
    [ColumnAttribute("created")]
    protected DateTime _created;
    [ColumnAttribute("modified")]
    protected DateTime _modified;

    //	item_id
    public Item Item
    {
        // Looks the item up through Context on each read, so Context must be set first or this
        // throws NullReferenceException.
        get { return Context.Items.Get(ItemId); }
    }

    public GameContext Context { get; set; }

    public virtual int Id
    {
        get
        {
            if (_id == null)
                throw new InvalidOperationException("Id not yet assigned.");
            return _id.Value;
        }
        set { _id = value; }
    }

    public bool IdAssigned { get { return _id != null; } }

    /// <summary>
    /// Changing ItemId changes what Item returns, since nothing is cached.
    /// </summary>
    public int ItemId
    {
        get { return _itemId; }
        set { _itemId = value; }
    }

    public int RewardId
    {
        get { return _rewardId; }
        set { _rewardId = value; }
    }

    /// <summary>
    /// The setters write straight to the fields, with no change check and no event.
    /// </summary>
    public int Quantity
    {
        get { return _quantity; }
        set { _quantity = value; }
    }
}
