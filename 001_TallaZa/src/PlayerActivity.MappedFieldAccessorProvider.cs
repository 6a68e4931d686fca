public partial class PlayerActivity
{
    /// <summary>
    /// The TableAttribute on PlayerActivity names this nested class as its
    /// MappedFieldAccessorProviderType. Being nested, it can read and write the protected fields
    /// directly, so the mapping layer gets per-field delegates. It is selected by the C# member
    /// name such as "_playerId", not by the column name such as "player_id".
    /// </summary>
    private class MappedFieldAccessorProvider : TallaZa.Data.SQLite.IMappedFieldAccessorProvider
    {
        
        /// <summary>
        /// The name is matched once, and the returned delegate does only a cast and a field read on
        /// each call. If obj is not a PlayerActivity, the cast in the delegate throws
        /// InvalidCastException.
        /// </summary>
        public System.Func<object, object> GetGetFunc(TallaZa.Data.PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                // Nullable fields are returned boxed: an empty _primaryId comes back as null, and
                // a value of 7 comes back as a boxed int 7.
                case "_primaryId":
                    {
                        return ((object obj) => 
                        {
                            return ((PlayerActivity)(obj))._primaryId;
                        });
                    }
                case "_id":
                    {
                        return ((object obj) => 
                        {
                            return ((PlayerActivity)(obj))._id;
                        });
                    }
                // The non-nullable fields _playerId and _activityId never yield null. A freshly
                // constructed instance returns a boxed 0.
                case "_playerId":
                    {
                        return ((object obj) => 
                        {
                            return ((PlayerActivity)(obj))._playerId;
                        });
                    }
                case "_activityId":
                    {
                        return ((object obj) => 
                        {
                            return ((PlayerActivity)(obj))._activityId;
                        });
                    }
                case "_targetPlayerId":
                    {
                        return ((object obj) => 
                        {
                            return ((PlayerActivity)(obj))._targetPlayerId;
                        });
                    }
                case "_buildingId":
                    {
                        return ((object obj) => 
                        {
                            return ((PlayerActivity)(obj))._buildingId;
                        });
                    }
                case "_characterId":
                    {
                        return ((object obj) => 
                        {
                            return ((PlayerActivity)(obj))._characterId;
                        });
                    }
                case "_sceneId":
                    {
                        return ((object obj) => 
                        {
                            return ((PlayerActivity)(obj))._sceneId;
                        });
                    }
                case "_itemId":
                    {
                        return ((object obj) => 
                        {
                            return ((PlayerActivity)(obj))._itemId;
                        });
                    }
                case "_comboId":
                    {
                        return ((object obj) => 
                        {
                            return ((PlayerActivity)(obj))._comboId;
                        });
                    }
                case "_count":
                    {
                        return ((object obj) => 
                        {
                            return ((PlayerActivity)(obj))._count;
                        });
                    }
                case "_created":
                    {
                        return ((object obj) => 
                        {
                            // _created is returned as a boxed DateTime. Before it is set, the
                            // value is DateTime.MinValue.
                            return ((PlayerActivity)(obj))._created;
                        });
                    }
                case "_playerMissionId":
                    {
                        return ((object obj) => 
                        {
                            return ((PlayerActivity)(obj))._playerMissionId;
                        });
                    }
                // An unknown name throws instead of returning null. Any field that gains a
                // ColumnAttribute needs a case here and in GetSetFunc, or mapping fails with
                // NotSupportedException.
                default:
                    {
                        throw new System.NotSupportedException(("not supported field: " + propOrFieldInfo.Name));
                    }
            }
        }
        
        /// <summary>
        /// Each setter unboxes val into the field's type. For nullable fields, a null val stores an
        /// empty value and a boxed int is unboxed into Nullable&lt;int&gt;. A boxed value of
        /// another type, such as a long, throws InvalidCastException.
        /// </summary>
        public System.Action<object, object> GetSetFunc(TallaZa.Data.PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_primaryId":
                    {
                        return ((object obj, object val) => 
                        {
                            ((PlayerActivity)(obj))._primaryId = ((System.Nullable<int>)(val));
                        });
                    }
                // Unlike the other nullable fields, _id unboxes val as a plain int and then wraps
                // it. A null val therefore throws NullReferenceException instead of clearing the
                // id, and on success IdAssigned becomes true.
                case "_id":
                    {
                        return ((object obj, object val) => 
                        {
                            ((PlayerActivity)(obj))._id = new System.Nullable<int>(((int)(val)));
                        });
                    }
                // _playerId and _activityId take a plain int, so a null val throws
                // NullReferenceException and a boxed long throws InvalidCastException.
                case "_playerId":
                    {
                        return ((object obj, object val) => 
                        {
                            ((PlayerActivity)(obj))._playerId = ((int)(val));
                        });
                    }
                case "_activityId":
                    {
                        return ((object obj, object val) => 
                        {
                            ((PlayerActivity)(obj))._activityId = ((int)(val));
                        });
                    }
                case "_targetPlayerId":
                    {
                        return ((object obj, object val) => 
                        {
                            ((PlayerActivity)(obj))._targetPlayerId = ((System.Nullable<int>)(val));
                        });
                    }
                case "_buildingId":
                    {
                        return ((object obj, object val) => 
                        {
                            ((PlayerActivity)(obj))._buildingId = ((System.Nullable<int>)(val));
                        });
                    }
                case "_characterId":
                    {
                        return ((object obj, object val) => 
                        {
                            ((PlayerActivity)(obj))._characterId = ((System.Nullable<int>)(val));
                        });
                    }
                case "_sceneId":
                    {
                        return ((object obj, object val) => 
                        {
                            ((PlayerActivity)(obj))._sceneId = ((System.Nullable<int>)(val));
                        });
                    }
                case "_itemId":
                    {
                        return ((object obj, object val) => 
                        {
                            ((PlayerActivity)(obj))._itemId = ((System.Nullable<int>)(val));
                        });
                    }
                case "_comboId":
                    {
                        return ((object obj, object val) => 
                        {
                            ((PlayerActivity)(obj))._comboId = ((System.Nullable<int>)(val));
                        });
                    }
                case "_count":
                    {
                        return ((object obj, object val) => 
                        {
                            ((PlayerActivity)(obj))._count = ((System.Nullable<int>)(val));
                        });
                    }
                // Requires a boxed DateTime, so a null or a string value throws.
                case "_created":
                    {
                        return ((object obj, object val) => 
                        {
                            ((PlayerActivity)(obj))._created = ((System.DateTime)(val));
                        });
                    }
                case "_playerMissionId":
                    {
                        return ((object obj, object val) => 
                        {
                            ((PlayerActivity)(obj))._playerMissionId = ((System.Nullable<int>)(val));
                        });
                    }
                // Mirrors the getter's default so that an unmapped name fails in both directions
                // in the same way.
                default:
                    {
                        throw new System.NotSupportedException(("not supported field: " + propOrFieldInfo.Name));
                    }
            }
        }
    }
}
