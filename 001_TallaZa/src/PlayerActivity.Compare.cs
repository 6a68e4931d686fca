public partial class PlayerActivity
{
    /// <summary>
    /// Two instances are equal only when all thirteen mapped fields match, including the key fields
    /// _id and _primaryId. The hash code below is built from the same mutable fields, so an
    /// instance should not be changed while it is a key in a hashed collection.
    /// </summary>
    public override bool Equals(object obj)
    {
        if ((obj == null))
        {
            return false;
        }
        if ((object.ReferenceEquals(this, obj) == true))
        {
            return true;
        }
        // The exact-type test means an instance of a subclass never equals a plain PlayerActivity,
        // even with identical fields. It also keeps the comparison symmetric.
        if ((obj.GetType() != typeof(PlayerActivity)))
        {
            return false;
        }
        PlayerActivity target = ((PlayerActivity)(obj));
        // Each nullable field is checked twice, by GetValueOrDefault and by HasValue, so an empty
        // field and a zero differ. For example, _count null against _count 0 gives 0 == 0 but
        // false == true, so the result is false. _playerId, _activityId and _created are not
        // nullable and are compared directly.
        return ((((((((((((((((((((((((this._primaryId.GetValueOrDefault() == target._primaryId.GetValueOrDefault()) 
                        && (this._primaryId.HasValue == target._primaryId.HasValue)) 
                        && (this._id.GetValueOrDefault() == target._id.GetValueOrDefault())) 
                        && (this._id.HasValue == target._id.HasValue)) 
                        && (this._playerId == target._playerId)) 
                        && (this._activityId == target._activityId)) 
                        && (this._targetPlayerId.GetValueOrDefault() == target._targetPlayerId.GetValueOrDefault())) 
                        && (this._targetPlayerId.HasValue == target._targetPlayerId.HasValue)) 
                        && (this._buildingId.GetValueOrDefault() == target._buildingId.GetValueOrDefault())) 
                        && (this._buildingId.HasValue == target._buildingId.HasValue)) 
                        && (this._characterId.GetValueOrDefault() == target._characterId.GetValueOrDefault())) 
                        && (this._characterId.HasValue == target._characterId.HasValue)) 
                        && (this._sceneId.GetValueOrDefault() == target._sceneId.GetValueOrDefault())) 
                        && (this._sceneId.HasValue == target._sceneId.HasValue)) 
                        && (this._itemId.GetValueOrDefault() == target._itemId.GetValueOrDefault())) 
                        && (this._itemId.HasValue == target._itemId.HasValue)) 
                        && (this._comboId.GetValueOrDefault() == target._comboId.GetValueOrDefault())) 
                        && (this._comboId.HasValue == target._comboId.HasValue)) 
                        && (this._count.GetValueOrDefault() == target._count.GetValueOrDefault())) 
                        && (this._count.HasValue == target._count.HasValue)) 
                        && (this._created == target._created)) 
                        && (this._playerMissionId.GetValueOrDefault() == target._playerMissionId.GetValueOrDefault())) 
                        && (this._playerMissionId.HasValue == target._playerMissionId.HasValue)));
    }
    
    /// <summary>
    /// The result XORs the hash of every field compared in Equals, so equal instances always hash
    /// alike. A Nullable&lt;int&gt; without a value hashes to 0, the same as the value 0. Equal
    /// values in two fields cancel out: _playerId 3 and _activityId 3 together contribute 0.
    /// </summary>
    public override int GetHashCode()
    {
        return ((((((((((((this._primaryId.GetHashCode() 
                            ^ this._id.GetHashCode()) 
                            ^ this._playerId.GetHashCode()) 
                            ^ this._activityId.GetHashCode()) 
                            ^ this._targetPlayerId.GetHashCode()) 
                            ^ this._buildingId.GetHashCode()) 
                            ^ this._characterId.GetHashCode()) 
                            ^ this._sceneId.GetHashCode()) 
                            ^ this._itemId.GetHashCode()) 
                            ^ this._comboId.GetHashCode()) 
                            ^ this._count.GetHashCode()) 
                            ^ this._created.GetHashCode()) 
                            ^ this._playerMissionId.GetHashCode());
    }
    
    /// <summary>
    /// When string.Format is given a nullable field that has no value, it receives null and prints
    /// an empty string, so "_count=" means null rather than zero. _created is printed in the
    /// current culture's default DateTime format.
    /// </summary>
    public override string ToString()
    {
        return string.Format("[PlayerActivity:  _primaryId={0}, _id={1}, _playerId={2}, _activityId={3}, _targetPlayerId={4}" +
                ", _buildingId={5}, _characterId={6}, _sceneId={7}, _itemId={8}, _comboId={9}, _count={10}, _created={11}, _playerMissionId={12}]", this._primaryId, this._id, this._playerId, this._activityId, this._targetPlayerId, this._buildingId, this._characterId, this._sceneId, this._itemId, this._comboId, this._count, this._created, this._playerMissionId);
    }
}

/// <summary>
/// Holds the eight values that PlayerActivity.MatchCondition reads and writes. It leaves out _id,
/// _primaryId, _playerId, _count and _created, so two activities that differ only in those fields
/// yield equal conditions.
/// </summary>
public struct PlayerActivityMatchCondition : System.IEquatable<PlayerActivityMatchCondition>
{
    /// <summary>
    /// This field is not nullable, although PlayerActivity stores the mission id as nullable. The
    /// MatchCondition getter reads PlayerMissionId.Value, so it throws when the activity's mission
    /// id is empty.
    /// </summary>
    public int playerMissionId;
    public int activityId;
    /// <summary>
    /// In this field and the other nullable ones, null is a distinct value: Equals treats a missing
    /// id and an id of 0 as different.
    /// </summary>
    public System.Nullable<int> targetPlayerId;
    public System.Nullable<int> buildingId;
    public System.Nullable<int> characterId;
    public System.Nullable<int> sceneId;
    public System.Nullable<int> itemId;
    public System.Nullable<int> comboId;
    
    /// <summary>
    /// This overload compares the struct directly without boxing and uses the same
    /// value-plus-HasValue scheme as PlayerActivity.Equals.
    /// </summary>
    public bool Equals(PlayerActivityMatchCondition other)
    {
        return (((((((((((((((this.playerMissionId == other.playerMissionId) 
                    && (this.activityId == other.activityId)) 
                    && (this.targetPlayerId.GetValueOrDefault() == other.targetPlayerId.GetValueOrDefault())) 
                    && (this.targetPlayerId.HasValue == other.targetPlayerId.HasValue)) 
                    && (this.buildingId.GetValueOrDefault() == other.buildingId.GetValueOrDefault())) 
                    && (this.buildingId.HasValue == other.buildingId.HasValue)) 
                    && (this.characterId.GetValueOrDefault() == other.characterId.GetValueOrDefault())) 
                    && (this.characterId.HasValue == other.characterId.HasValue)) 
                    && (this.sceneId.GetValueOrDefault() == other.sceneId.GetValueOrDefault())) 
                    && (this.sceneId.HasValue == other.sceneId.HasValue)) 
                    && (this.itemId.GetValueOrDefault() == other.itemId.GetValueOrDefault())) 
                    && (this.itemId.HasValue == other.itemId.HasValue)) 
                    && (this.comboId.GetValueOrDefault() == other.comboId.GetValueOrDefault())) 
                    && (this.comboId.HasValue == other.comboId.HasValue)));
    }
    
    public override bool Equals(object obj)
    {
        if ((obj == null))
        {
            return false;
        }
        // A null or boxed value of any other type returns false. Otherwise the value is unboxed
        // into a copy and passed to the typed overload.
        if ((obj.GetType() != typeof(PlayerActivityMatchCondition)))
        {
            return false;
        }
        PlayerActivityMatchCondition target = ((PlayerActivityMatchCondition)(obj));
        return this.Equals(target);
    }
    
    /// <summary>
    /// XORs exactly the fields that Equals compares, so equal conditions hash alike. A missing
    /// nullable value hashes the same as 0.
    /// </summary>
    public override int GetHashCode()
    {
        return (((((((this.playerMissionId.GetHashCode() 
                    ^ this.activityId.GetHashCode()) 
                    ^ this.targetPlayerId.GetHashCode()) 
                    ^ this.buildingId.GetHashCode()) 
                    ^ this.characterId.GetHashCode()) 
                    ^ this.sceneId.GetHashCode()) 
                    ^ this.itemId.GetHashCode()) 
                    ^ this.comboId.GetHashCode());
    }
    
    /// <summary>
    /// Both operators delegate to the typed Equals, so == on two conditions compares values, not
    /// identity.
    /// </summary>
    public static bool operator ==(PlayerActivityMatchCondition lhs, PlayerActivityMatchCondition rhs)
    {
        return lhs.Equals(rhs);
    }
    
    public static bool operator !=(PlayerActivityMatchCondition lhs, PlayerActivityMatchCondition rhs)
    {
        return (lhs.Equals(rhs) == false);
    }
}
