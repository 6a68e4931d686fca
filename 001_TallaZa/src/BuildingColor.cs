/*
 * Maps one row of the building_colors table, which links a building id to a character color id,
 * onto an entity whose three backing fields the data layer reads and writes through the nested
 * MappedFieldAccessorProvider. The Building and CharacterColor properties resolve those ids
 * through the attached GameContext, so Context must be set before reading them, while their
 * setters only copy the target's Id. Id throws until a value is assigned, and IdAssigned lets
 * callers test for that first.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;

using System;


/// <summary>
/// Binds the class to the building_colors table, enables only the primary key check, and names the
/// nested provider as the source of field accessors.
/// </summary>
[Table("building_colors", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(BuildingColor.MappedFieldAccessorProvider))]
public class BuildingColor : IEntity, IIdAssignableEntity, IHasContext<GameContext>
    {
        #region Fields

        /// <summary>
        /// Nullable so that a new row can exist before its key is assigned; Id and IdAssigned both
        /// read this state.
        /// </summary>
        [PrimaryKey, Column("id")]
        protected int? _id;

        [Column("building_id")]
        protected int _buildingId;

        [Column("color_id")]
        protected int _colorId;

        #endregion

        #region Properties

        public GameContext Context
        { get; set; }

        public virtual int Id
        {
            get
            {
                if (!_id.HasValue)
                    throw new InvalidOperationException("Id not yet assigned.");
                return _id.Value;
            }
            set
            {
                _id = value;
            }
        }

        public bool IdAssigned
        {
            get
            {
                return _id.HasValue;
            }
        }

        public int BuildingId
        {
            get
            {
                return _buildingId;
            }
            set
            {
                _buildingId = value;
            }
        }

        public int ColorId
        {
            get
            {
                return _colorId;
            }
            set
            {
                _colorId = value;
            }
        }

        /// <summary>
        /// Reading requires Context and returns whatever Context.Buildings.Get gives for
        /// BuildingId; writing needs no Context and stores only value.Id, so the Building object
        /// itself is not kept.
        /// </summary>
        public Building Building
        {
            get
            {
                if (Context == null)
                    throw new InvalidOperationException("Context not yet attached.");
                return Context.Buildings.Get(BuildingId);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                BuildingId = value.Id;
            }
        }

        public CharacterColor CharacterColor
        {
            get
            {
                if (Context == null)
                    throw new InvalidOperationException("Context not yet attached.");
                return Context.CharacterColors.Get(ColorId);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                ColorId = value.Id;
            }
        }

        #endregion

        #region Methods

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (object.ReferenceEquals(this, obj))
                return true;
            // Compares exact types, so an instance of a derived type never equals a BuildingColor,
            // even when all three fields match.
            if (obj.GetType() != typeof(BuildingColor))
                return false;

            BuildingColor other = (BuildingColor)obj;
            return  _id == other._id &&
                    _buildingId == other._buildingId &&
                    _colorId == other._colorId;
        }

        public override int GetHashCode()
        {
            // XOR of the three hashes, where an unassigned _id contributes 0. For example, id 1,
            // building 2 and color 3 hash to 1^2^3 = 0.
            return _id.GetHashCode() ^
                    _buildingId.GetHashCode() ^
                    _colorId.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("[BuildingColor:  _id={0}, _buildingId={1}, _colorId={2}]",
                _id, _buildingId, _colorId);
        }

        #endregion

        #region MappedFieldAccessorProvider class

        /// <summary>
        /// Selects a delegate by the backing field's name, so renaming a field means updating these
        /// case labels; any other name throws NotSupportedException.
        /// </summary>
        private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
        {
            #region Methods

            public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
            {
                switch (propOrFieldInfo.Name)
                {
                    case "_id":
                        return obj => ((BuildingColor)obj)._id;
                    case "_buildingId":
                        return obj => ((BuildingColor)obj)._buildingId;
                    case "_colorId":
                        return obj => ((BuildingColor)obj)._colorId;
                }
                throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }

            public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
            {
                switch (propOrFieldInfo.Name)
                {
                    case "_id":
                        // val must be a boxed int, because the cast unboxes it and throws for any
                        // other runtime type.
                        return (obj, val) => ((BuildingColor)obj)._id = (int)val;
                    case "_buildingId":
                        return (obj, val) => ((BuildingColor)obj)._buildingId = (int)val;
                    case "_colorId":
                        return (obj, val) => ((BuildingColor)obj)._colorId = (int)val;
                }
                throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }

            #endregion
        }

        #endregion
    }
