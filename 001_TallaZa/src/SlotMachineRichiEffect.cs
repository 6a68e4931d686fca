/*
 * Maps one row of slot_machine_richi_effects to an entity with an id, a name and a required asset
 * bundle id, and loads or unloads that bundle's animation. As with the omen effect, the nested
 * accessor provider gives the data layer per-field delegates. Every bundle-related member goes
 * through AssetBundleData, which needs Context attached first. Unlike the omen effect, the bundle
 * id is a plain int, so every instance holds some bundle id and the setter refuses null.
 */
using System;
using System.Collections.Generic;

    // _id
    // _name
    // _assetBundleId
    [TallaZa.Data.TableAttribute("slot_machine_richi_effects", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType=typeof(SlotMachineRichiEffect.MappedFieldAccessorProvider))]
    public class SlotMachineRichiEffect : TallaZa.Data.IEntity, TallaZa.Data.IIdAssignableEntity, TallaZa.Data.IHasContext<TallaZa.Data.GameContext>
    {

        [TallaZa.Data.ColumnAttribute("id")]
        [TallaZa.Data.SQLite.PrimaryKeyAttribute]
        protected Nullable<int> _id;

        [TallaZa.Data.ColumnAttribute("name")]
        protected string _name;

        /// <summary>
        /// Non-nullable: a freshly constructed instance holds 0 until it is set, and
        /// AssetBundleData always performs a lookup with this value.
        /// </summary>
        [TallaZa.Data.ColumnAttribute("asset_bundle_id")]
        protected int _assetBundleId;

        public SlotMachineRichiEffect()
        {
        }

        public TallaZa.Data.GameContext Context { get; set; }
        public virtual int Id {
            get {
                if (!this._id.HasValue) {
                    throw new System.InvalidOperationException("Id not yet assigned.");
                }
                return this._id.Value;
            }
            set {
                this._id = new System.Nullable<int>(value);
            }
        }

        public bool IdAssigned {
            get {
                return this._id.HasValue;
            }
        }

        public string Name {
            get { return this._name; }
            set { this._name = value; }
        }

        public int AssetBundleId {
            get { return this._assetBundleId; }
            set { this._assetBundleId = value; }
        }

        /// <summary>
        /// Without Context this throws. With Context, the id is always passed to
        /// Context.AssetBundleData.Get, so whether null can come back depends on that lookup.
        /// Setting null throws ArgumentNullException because the int field cannot represent "no
        /// bundle".
        /// </summary>
        public AssetBundleData AssetBundleData {
            get {
                if (Context == null) {
                    throw new System.InvalidOperationException("Context not yet attached.");
                }
                return Context.AssetBundleData.Get(AssetBundleId);
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                AssetBundleId = value.Id;
            }
        }

    
        /// <summary>
        /// Compares id, name and bundle id only. The exact type check excludes derived classes, and
        /// Context plays no part.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }
            if (object.ReferenceEquals(this, obj)) {
                return true;
            }
            if (obj.GetType() != typeof(SlotMachineRichiEffect)) {
                return false;
            }
            SlotMachineRichiEffect t = (SlotMachineRichiEffect)obj;
            return (this._id == t._id) && (this._name == t._name) && (this._assetBundleId == t._assetBundleId);
        }

        /// <summary>
        /// XOR of the same three fields that Equals compares, with a null name counted as 0.
        /// </summary>
        public override int GetHashCode() {
            return (this._id.GetHashCode()
                        ^ (this._name == null? 0 : this._name.GetHashCode()
                           )
           ) 
            ^ this._assetBundleId.GetHashCode()
           ;
        }

        public override string ToString() {
            return string.Format("[SlotMachineRichiEffect:  _id={0}, _name={1}, _assetBundleId={2}]", this._id, this._name, this._assetBundleId);
        }

        /// <summary>
        /// The null check covers the lookup returning null; the Context requirement of
        /// AssetBundleData still applies.
        /// </summary>
        public SsAnimation LoadAnimation()
        {
            if (this.AssetBundleData == null) {
                return null;
            }

            return this.AssetBundleData.LoadMainAsset<SsAnimation>(false);
        }

        public void UnloadAnimation()
        {
            if (this.AssetBundleData == null) {
                return;
            }

            SE9AssetBundleManager.Unload(this.AssetBundleData.Name, false);
        }

        /// <summary>
        /// Iterator that yields the bundle only when the lookup finds one; the Context check runs
        /// at enumeration time.
        /// </summary>
        public IEnumerable<AssetBundleData> GetRequiredAssetBundles() {
            if (AssetBundleData != null) {
                yield return AssetBundleData;
            }
        }

        private class MappedFieldAccessorProvider : TallaZa.Data.SQLite.IMappedFieldAccessorProvider
        {
            public MappedFieldAccessorProvider()
            {
            }
            
            public Func<object, object> GetGetFunc(TallaZa.Data.PropertyOrFieldInfo propOrFieldInfo)
            {
                switch (propOrFieldInfo.Name) {
                    case "_id":
                        return obj => ((SlotMachineRichiEffect)obj)._id;
                    case "_name":
                        return obj => ((SlotMachineRichiEffect)obj)._name;
                    case "_assetBundleId":
                        return obj => ((SlotMachineRichiEffect)obj)._assetBundleId;
                }
                
                throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
            
            /// <summary>
            /// _assetBundleId is unboxed as int here, so the value passed in must be a boxed int.
            /// </summary>
            public Action<object, object> GetSetFunc(TallaZa.Data.PropertyOrFieldInfo propOrFieldInfo)
            {
                switch (propOrFieldInfo.Name) {
                    case "_id":
                        return (obj, val) => ((SlotMachineRichiEffect)obj)._id = (int)val;
                    case "_name":
                        return (obj, val) => ((SlotMachineRichiEffect)obj)._name = (string)val;
                    case "_assetBundleId":
                        return (obj, val) => ((SlotMachineRichiEffect)obj)._assetBundleId = (int)val;
                }
                
                throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }
    }
