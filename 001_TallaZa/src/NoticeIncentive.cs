/*
 * Holds one row of the notice_incentives table. It ties a notice id to an incentive type, a
 * quantity and three button strings, and grants the incentive to a player through GiveTo. GiveTo
 * converts the type to int, calls the matching Player method with the quantity, and returns
 * whether anything was granted. The seven Column-marked fields are the stored state that the
 * properties, Equals, GetHashCode, ToString and the nested accessor provider all read and write.
 * The id stays null until assigned, and Id throws until then.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// インセンティブ設定
/// </summary>
[Table("notice_incentives", 
       OptIn = true, 
       MappedFieldAccessorProviderType = typeof(MappedFieldAccessorProvider), 
       CheckCollationAttribute = false, 
       CheckPrimaryKeyAttribute = true, 
       CheckAutoIncrementAttribute = false, 
       CheckIndexedAttribute = false, 
       CheckNotNullAttribute = false, 
       CheckMaxStringLengthAttribute = false)]
public class NoticeIncentive : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
    #region 属性

    /// <summary>
    /// Null until an id is assigned; Id and IdAssigned both read it.
    /// </summary>
    [Column("id"), PrimaryKey]
    protected int? _id;

    /// <summary>
    /// お知らせID
    /// </summary>
    [Column("notice_id")]
    protected int _noticeId;

    /// <summary>
    /// インセンティブ種別
    /// </summary>
    [Column("incentive_type")]
    protected ProtectedInteger _incentiveType;

    /// <summary>
    /// インセンティブ付与数量
    /// </summary>
    [Column("incentive_quantity")]
    protected ProtectedInteger _incentiveQuantity;

    /// <summary>
    /// 受取前インセンティブボタン用画像URL
    /// </summary>
    [Column("incentive_button_initial_image_url")]
    protected string _incentiveButtonInitialImageUrl;

    /// <summary>
    /// 受取後インセンティブボタン用画像URL
    /// </summary>
    [Column("incentive_button_received_image_url")]
    protected string _incentiveButtonReceivedImageUrl;
    
    /// <summary>
    /// インセンティブボタン押し時遷移URL
    /// </summary>
    [Column("incentive_button_url")]
    protected string _incentiveButtonUrl;
     
    #endregion

    #region コンストラクタ

    /// <summary>
    /// Leaves every string field null and _noticeId at 0 until the fields are set.
    /// </summary>
    public NoticeIncentive()
    {
    }

    /// <summary>
    /// このお知らせインセンティブの、プレイヤーへの付与を行います。
    /// 
    /// インセンティブの種別がボタンである場合は付与を行いません。
    /// </summary>
    /// <returns>処理結果</returns>
    public bool GiveTo(Player player)
    {
        // Stays false unless a granting case runs. Case 2, and any type value not listed,
        // therefore return false without touching the player.
        bool result = false;
        // IncentiveType is converted to int to pick the case. The granting cases each call a
        // method on player, so player must not be null when the type is 1, 3 or 4.
        switch ((int)IncentiveType)
        {
            case 1:
                // Passes IncentiveQuantity as it stands together with the
                // PaymentPlaceCode.NOTICE_INCENTIVE code. For example, type 1 with quantity 50
                // hands that quantity to AddMarble and returns true.
                player.AddMarble(IncentiveQuantity, PaymentPlaceCode.NOTICE_INCENTIVE);
                result = true;
                break;
            // Grants nothing and leaves the result false.
            case 2:
                break;
            case 3:
                // Passes only the quantity, with no place code, unlike cases 1 and 4.
                player.AddHeart(IncentiveQuantity);
                result = true;
                break;
            case 4:
                // Passes the quantity with the string "NOTICE_INCENTIVE" rather than the
                // PaymentPlaceCode value used in case 1.
                player.AddCoin(IncentiveQuantity, "NOTICE_INCENTIVE");
                result = true;
                break;
        }
        // True only after case 1, 3 or 4 has called the player. Any exception from those calls
        // leaves the method before this line.
        return result;
    }
    
    #endregion

    #region IEntity の実装

    public GameContext Context
    {
        get;
        set;
    }

    /// <summary>
    /// Throws InvalidOperationException while _id is null; the setter cannot clear an assigned id.
    /// </summary>
    public virtual int Id
    {
        get { if (!_id.HasValue) { throw new InvalidOperationException("Id not yet assigned."); } return _id.Value; } 
        set { _id = value; }
    }

    /// <summary>
    /// Lets callers check for an id before reading Id, which avoids its exception.
    /// </summary>
    public bool IdAssigned
    {
        get { return _id.HasValue; }
    }

    /// <summary> お知らせID</summary>
    public int NoticeId
    {
        get { return _noticeId; }
        set { _noticeId = value; }
    }

    /// <summary> インセンティブ種別</summary>
    public ProtectedInteger IncentiveType
    {
        get { return _incentiveType; }
        set { _incentiveType = value; }
    }

    /// <summary> インセンティブ付与数量</summary>
    public ProtectedInteger IncentiveQuantity
    {
        get { return _incentiveQuantity; }
        set { _incentiveQuantity = value; }
    }

    /// <summary> 受取前インセンティブボタン用画像URL</summary>
    public string IncentiveButtonInitialImageUrl
    {
        get { return _incentiveButtonInitialImageUrl; }
        set { _incentiveButtonInitialImageUrl = value; }
    }

    /// <summary> 受取後インセンティブボタン用画像URL</summary>
    public string IncentiveButtonReceivedImageUrl
    {
        get { return _incentiveButtonReceivedImageUrl; }
        set { _incentiveButtonReceivedImageUrl = value; }
    }

    /// <summary> インセンティブボタン押し時遷移URL</summary>
    public string IncentiveButtonUrl
    {
        get { return _incentiveButtonUrl; }
        set { _incentiveButtonUrl = value; }
    }
    #endregion

    #region equals、hashCode、toString の実装

    /// <summary>
    /// Requires the exact NoticeIncentive type and compares all seven fields, id included, so
    /// unsaved instances with equal values match.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null) { return false; }
        if (object.ReferenceEquals(this, obj)) { return true; }
        if (obj.GetType() != typeof(NoticeIncentive)) { return false; }
        NoticeIncentive target = (NoticeIncentive)obj;
        return (_id == target._id) &&
                (_noticeId == target._noticeId) &&
                (_incentiveType == target._incentiveType) &&
                (_incentiveQuantity == target._incentiveQuantity) &&
                (_incentiveButtonInitialImageUrl == target._incentiveButtonInitialImageUrl) &&
                (_incentiveButtonReceivedImageUrl == target._incentiveButtonReceivedImageUrl) &&
                (_incentiveButtonUrl == target._incentiveButtonUrl);
    }

    public override int GetHashCode()
    {
        // XOR of the fields Equals compares; a null _id or a null string adds 0.
        return _id.GetHashCode() ^
                _noticeId.GetHashCode() ^
                _incentiveType.GetHashCode() ^
                _incentiveQuantity.GetHashCode() ^
                ((_incentiveButtonInitialImageUrl != null)?_incentiveButtonInitialImageUrl.GetHashCode():0) ^
                ((_incentiveButtonReceivedImageUrl != null)?_incentiveButtonReceivedImageUrl.GetHashCode():0) ^
                ((_incentiveButtonUrl != null)?_incentiveButtonUrl.GetHashCode():0);
    }

    public override string ToString()
    {
        // Null strings and an unassigned id print as empty text after their labels.
        return "[NoticeIncentive: " +
            " _id=" + _id +
            ", _noticeId=" + _noticeId +
            ", _incentiveType=" + _incentiveType +
            ", _incentiveQuantity=" + _incentiveQuantity +
            ", _incentiveButtonInitialImageUrl=" + _incentiveButtonInitialImageUrl +
            ", _incentiveButtonReceivedImageUrl=" + _incentiveButtonReceivedImageUrl +
            ", _incentiveButtonUrl=" + _incentiveButtonUrl +
            "]";
    }

    #endregion

    #region MappedFieldAccessorProvider

    /// <summary>
    /// フィールドの Getter/Setter を返すクラス
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            // Returns a delegate that reads the named field from an object cast to
            // NoticeIncentive.
            switch (propOrFieldInfo.Name)
            {
                case "_id": return (obj) => ((NoticeIncentive)obj)._id;
                case "_noticeId": return (obj) => ((NoticeIncentive)obj)._noticeId;
                case "_incentiveType": return (obj) => ((NoticeIncentive)obj)._incentiveType;
                case "_incentiveQuantity": return (obj) => ((NoticeIncentive)obj)._incentiveQuantity;
                case "_incentiveButtonInitialImageUrl": return (obj) => ((NoticeIncentive)obj)._incentiveButtonInitialImageUrl;
                case "_incentiveButtonReceivedImageUrl": return (obj) => ((NoticeIncentive)obj)._incentiveButtonReceivedImageUrl;
                case "_incentiveButtonUrl": return (obj) => ((NoticeIncentive)obj)._incentiveButtonUrl;
            }
            // Any name other than the seven mapped fields throws here.
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }

        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            // Setters cast the incoming value to the field's type. _id and _noticeId must arrive
            // as boxed ints, the two incentive fields as ProtectedInteger values, and the three
            // URLs as strings, where null is accepted. A null value for either int field throws.
            switch (propOrFieldInfo.Name)
            {
                case "_id": return (obj, val) => ((NoticeIncentive)obj)._id = (int)val;
                case "_noticeId": return (obj, val) => ((NoticeIncentive)obj)._noticeId = (int)val;
                case "_incentiveType": return (obj, val) => ((NoticeIncentive)obj)._incentiveType = (ProtectedInteger)val;
                case "_incentiveQuantity": return (obj, val) => ((NoticeIncentive)obj)._incentiveQuantity = (ProtectedInteger)val;
                case "_incentiveButtonInitialImageUrl": return (obj, val) => ((NoticeIncentive)obj)._incentiveButtonInitialImageUrl = (string)val;
                case "_incentiveButtonReceivedImageUrl": return (obj, val) => ((NoticeIncentive)obj)._incentiveButtonReceivedImageUrl = (string)val;
                case "_incentiveButtonUrl": return (obj, val) => ((NoticeIncentive)obj)._incentiveButtonUrl = (string)val;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }
    #endregion
}
