/*
 * Maps one row of the slot_machine_omen_effects table to an entity that holds a name, an optional
 * asset bundle id, a timing value and six weights, one per rarity rank. The table attribute names
 * the nested accessor provider, which hands the data layer one getter delegate and one setter
 * delegate for each mapped protected field. Members that touch the bundle all go through the
 * AssetBundleData property: LoadAnimation, UnloadAnimation and GetRequiredAssetBundles. That
 * property throws until Context has been attached, so Context must be set before any of them is
 * called. Id likewise throws until it is assigned, and IdAssigned lets callers check first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

    // _id
    // _name
    // _assetBundleId
    // _timing
    // _rarityRank1Weight
    // _rarityRank2Weight
    // _rarityRank3Weight
    // _rarityRank4Weight
    // _rarityRank5Weight
    // _rarityRank6Weight
    [TallaZa.Data.TableAttribute("slot_machine_omen_effects", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType=typeof(SlotMachineOmenEffect.MappedFieldAccessorProvider))]
    public class SlotMachineOmenEffect : TallaZa.Data.IEntity, TallaZa.Data.IIdAssignableEntity, TallaZa.Data.IHasContext<TallaZa.Data.GameContext>
    {

        /// <summary>
        /// Nullable so that an entity that has not been stored or loaded can report that it has no
        /// id. Id throws until this is set, and IdAssigned reports whether it has been.
        /// </summary>
        [TallaZa.Data.ColumnAttribute("id")]
        [TallaZa.Data.SQLite.PrimaryKeyAttribute]
        protected Nullable<int> _id;

        [TallaZa.Data.ColumnAttribute("name")]
        protected string _name;

        /// <summary>
        /// Nullable: null means the effect has no asset bundle. In that case AssetBundleData
        /// returns null without doing a lookup.
        /// </summary>
        [TallaZa.Data.ColumnAttribute("asset_bundle_id")]
        protected Nullable<int> _assetBundleId;

        /// <summary>
        /// Stored and returned unchanged; nothing in this class reads it.
        /// </summary>
        [TallaZa.Data.ColumnAttribute("timing")]
        protected float _timing;

        /// <summary>
        /// First of the six per-rank weights that GetWeightForRarityRank reads; rank n maps to
        /// field n.
        /// </summary>
        [TallaZa.Data.ColumnAttribute("rarity_rank1_weight")]
        protected float _rarityRank1Weight;

        [TallaZa.Data.ColumnAttribute("rarity_rank2_weight")]
        protected float _rarityRank2Weight;

        [TallaZa.Data.ColumnAttribute("rarity_rank3_weight")]
        protected float _rarityRank3Weight;

        [TallaZa.Data.ColumnAttribute("rarity_rank4_weight")]
        protected float _rarityRank4Weight;

        [TallaZa.Data.ColumnAttribute("rarity_rank5_weight")]
        protected float _rarityRank5Weight;

        [TallaZa.Data.ColumnAttribute("rarity_rank6_weight")]
        protected float _rarityRank6Weight;

        public SlotMachineOmenEffect()
        {
        }

        /// <summary>
        /// Set from outside. While it is null, AssetBundleData and every member built on it throw
        /// InvalidOperationException.
        /// </summary>
        public TallaZa.Data.GameContext Context { get; set; }
        /// <summary>
        /// Reading throws until an id is assigned, either through this setter or through the
        /// accessor provider when a row is loaded. The setter always wraps the value, so IdAssigned
        /// becomes true.
        /// </summary>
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

        public Nullable<int> AssetBundleId {
            get { return this._assetBundleId; }
            set { this._assetBundleId = value; }
        }

        public float Timing {
            get { return this._timing; }
            set { this._timing = value; }
        }

        public float RarityRank1Weight {
            get { return this._rarityRank1Weight; }
            set { this._rarityRank1Weight = value; }
        }

        public float RarityRank2Weight {
            get { return this._rarityRank2Weight; }
            set { this._rarityRank2Weight = value; }
        }

        public float RarityRank3Weight {
            get { return this._rarityRank3Weight; }
            set { this._rarityRank3Weight = value; }
        }

        public float RarityRank4Weight {
            get { return this._rarityRank4Weight; }
            set { this._rarityRank4Weight = value; }
        }

        public float RarityRank5Weight {
            get { return this._rarityRank5Weight; }
            set { this._rarityRank5Weight = value; }
        }

        public float RarityRank6Weight {
            get { return this._rarityRank6Weight; }
            set { this._rarityRank6Weight = value; }
        }

        /// <summary>
        /// The getter checks Context before AssetBundleId, so even an effect with no bundle throws
        /// when Context is missing. With Context attached, a null id returns null, and any other id
        /// is looked up in Context.AssetBundleData. Setting null clears the id. Setting a bundle
        /// copies only its Id, so the reference itself is not kept.
        /// </summary>
        public AssetBundleData AssetBundleData {
            get {
                if (Context == null) {
                    throw new System.InvalidOperationException("Context not yet attached.");
                }
                return AssetBundleId == null? null : Context.AssetBundleData.Get(AssetBundleId.Value);
            }
            set {
                if (value == null) {
                    AssetBundleId = null;
                    return;
                }
                AssetBundleId = value.Id;
            }
        }

    
        /// <summary>
        /// The exact type check means an instance of a derived class never equals a
        /// SlotMachineOmenEffect, even when every field matches. Context is left out, so two copies
        /// of the same row attached to different contexts compare equal.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }
            if (object.ReferenceEquals(this, obj)) {
                return true;
            }
            if (obj.GetType() != typeof(SlotMachineOmenEffect)) {
                return false;
            }
            SlotMachineOmenEffect t = (SlotMachineOmenEffect)obj;
            return (this._id == t._id) && (this._name == t._name) && (this._assetBundleId == t._assetBundleId) && (this._timing == t._timing) && (this._rarityRank1Weight == t._rarityRank1Weight) && (this._rarityRank2Weight == t._rarityRank2Weight) && (this._rarityRank3Weight == t._rarityRank3Weight) && (this._rarityRank4Weight == t._rarityRank4Weight) && (this._rarityRank5Weight == t._rarityRank5Weight) && (this._rarityRank6Weight == t._rarityRank6Weight);
        }

        /// <summary>
        /// XORs the hash of every field that Equals compares, so equal objects produce equal
        /// hashes; a null name contributes 0. As in Equals, Context is excluded.
        /// </summary>
        public override int GetHashCode() {
            return ((this._id.GetHashCode()
                        ^ (this._name == null? 0 : this._name.GetHashCode()
                           )
                        ^ this._assetBundleId.GetHashCode()
                       )
                    ^ this._timing.GetHashCode()
                   ) 
            ^ ((this._rarityRank1Weight.GetHashCode()
                        ^ this._rarityRank2Weight.GetHashCode()
                           )
                        ^ (this._rarityRank3Weight.GetHashCode()
                       )
                      ) 
            ^ ((this._rarityRank4Weight.GetHashCode()
                        ^ this._rarityRank5Weight.GetHashCode()
                           )
                        ^ (this._rarityRank6Weight.GetHashCode()
                       )
                      ) 
           ;
        }

        /// <summary>
        /// Format indices 0 to 9 follow the argument order, so adding a field means updating both
        /// the template and the argument list.
        /// </summary>
        public override string ToString() {
            return string.Format("[SlotMachineOmenEffect:  _id={0}, _name={1}, _assetBundleId={2}, _timing={3}, _rarityRank1Weight={4}, _rarityRank2Weight={5}, _rarityRank3Weight={6}, _rarityRank4Weight={7}, _rarityRank5Weight={8}, _rarityRank6Weight={9}]", _id, _name, _assetBundleId, _timing, _rarityRank1Weight, _rarityRank2Weight, _rarityRank3Weight, _rarityRank4Weight, _rarityRank5Weight, _rarityRank6Weight);
        }

        /// <summary>
        /// Returns null when there is no bundle; otherwise it loads the bundle's main asset as an
        /// SsAnimation. Reading AssetBundleData here still requires Context.
        /// </summary>
        public SsAnimation LoadAnimation()
        {
            // The property getter runs here and again on the next line, so the lookup happens
            // twice.
            if (this.AssetBundleData == null) {
                return null;
            }

            return this.AssetBundleData.LoadMainAsset<SsAnimation>(false);
        }

        /// <summary>
        /// Unloads the bundle by its Name through SE9AssetBundleManager; with no bundle this does
        /// nothing.
        /// </summary>
        public void UnloadAnimation()
        {
            if (this.AssetBundleData == null) {
                return;
            }

            SE9AssetBundleManager.Unload(this.AssetBundleData.Name, false);
        }

        /// <summary>
        /// Valid ranks are 1 to 6; for example, rank 4 returns RarityRank4Weight. Out-of-range
        /// ranks such as 0 or 7 log a warning and return 0.0f. A rank whose configured weight is
        /// zero returns the same value, so callers cannot tell the two cases apart from the result.
        /// </summary>
        public float GetWeightForRarityRank(int rarityRank)
        {
            if (rarityRank < 1 || rarityRank > 6) {
                Debug.LogWarning("rarity rank must be between 1 and 6");
                return 0.0f;
            }
            // After the range check every rank from 1 to 6 matches a case, so this initial value
            // is never what a valid rank returns.
            float weight = 0.0f;
            switch (rarityRank) {
                case 1:
                    weight = RarityRank1Weight;
                    break;
                case 2:
                    weight = RarityRank2Weight;
                    break;
                case 3:
                    weight = RarityRank3Weight;
                    break;
                case 4:
                    weight = RarityRank4Weight;
                    break;
                case 5:
                    weight = RarityRank5Weight;
                    break;
                case 6:
                    weight = RarityRank6Weight;
                    break;
            }
            return weight;
        }

        /// <summary>
        /// Lazily yields zero or one bundle. Because this is an iterator, the Context check happens
        /// only when the sequence is enumerated, not when the method is called.
        /// </summary>
        public IEnumerable<AssetBundleData> GetRequiredAssetBundles() {
            if (AssetBundleData != null) {
                yield return AssetBundleData;
            }
        }

        /// <summary>
        /// Named by the TableAttribute on the class. It gives the data layer delegates that read
        /// and write the protected fields directly, keyed by the field identifier rather than by
        /// the column name.
        /// </summary>
        private class MappedFieldAccessorProvider : TallaZa.Data.SQLite.IMappedFieldAccessorProvider
        {
            public MappedFieldAccessorProvider()
            {
            }
            
            /// <summary>
            /// Each returned getter casts its object argument to SlotMachineOmenEffect and boxes
            /// the field. An unknown name throws NotSupportedException when the delegate is
            /// requested, not when it runs.
            /// </summary>
            public Func<object, object> GetGetFunc(TallaZa.Data.PropertyOrFieldInfo propOrFieldInfo)
            {
                switch (propOrFieldInfo.Name) {
                    case "_id":
                        return obj => ((SlotMachineOmenEffect)obj)._id;
                    case "_name":
                        return obj => ((SlotMachineOmenEffect)obj)._name;
                    case "_assetBundleId":
                        return obj => ((SlotMachineOmenEffect)obj)._assetBundleId;
                    case "_timing":
                        return obj => ((SlotMachineOmenEffect)obj)._timing;
                    case "_rarityRank1Weight":
                        return obj => ((SlotMachineOmenEffect)obj)._rarityRank1Weight;
                    case "_rarityRank2Weight":
                        return obj => ((SlotMachineOmenEffect)obj)._rarityRank2Weight;
                    case "_rarityRank3Weight":
                        return obj => ((SlotMachineOmenEffect)obj)._rarityRank3Weight;
                    case "_rarityRank4Weight":
                        return obj => ((SlotMachineOmenEffect)obj)._rarityRank4Weight;
                    case "_rarityRank5Weight":
                        return obj => ((SlotMachineOmenEffect)obj)._rarityRank5Weight;
                    case "_rarityRank6Weight":
                        return obj => ((SlotMachineOmenEffect)obj)._rarityRank6Weight;
                }
                
                throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
            
            /// <summary>
            /// Each setter unboxes to the field's exact type. _id is unboxed as int and then
            /// wrapped in the nullable, while _assetBundleId is unboxed as int?, so a null value
            /// clears it.
            /// </summary>
            public Action<object, object> GetSetFunc(TallaZa.Data.PropertyOrFieldInfo propOrFieldInfo)
            {
                switch (propOrFieldInfo.Name) {
                    case "_id":
                        return (obj, val) => ((SlotMachineOmenEffect)obj)._id = (int)val;
                    case "_name":
                        return (obj, val) => ((SlotMachineOmenEffect)obj)._name = (string)val;
                    case "_assetBundleId":
                        return (obj, val) => ((SlotMachineOmenEffect)obj)._assetBundleId = (int?)val;
                    case "_timing":
                        return (obj, val) => ((SlotMachineOmenEffect)obj)._timing = (float)val;
                    case "_rarityRank1Weight":
                        return (obj, val) => ((SlotMachineOmenEffect)obj)._rarityRank1Weight = (float)val;
                    case "_rarityRank2Weight":
                        return (obj, val) => ((SlotMachineOmenEffect)obj)._rarityRank2Weight = (float)val;
                    case "_rarityRank3Weight":
                        return (obj, val) => ((SlotMachineOmenEffect)obj)._rarityRank3Weight = (float)val;
                    case "_rarityRank4Weight":
                        return (obj, val) => ((SlotMachineOmenEffect)obj)._rarityRank4Weight = (float)val;
                    case "_rarityRank5Weight":
                        return (obj, val) => ((SlotMachineOmenEffect)obj)._rarityRank5Weight = (float)val;
                    case "_rarityRank6Weight":
                        return (obj, val) => ((SlotMachineOmenEffect)obj)._rarityRank6Weight = (float)val;
                }
                
                throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }
    }
