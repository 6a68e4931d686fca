/*
 * Entity row for the slot_machine_lots table. It holds a required layout group id, three optional
 * symbol ids, a weight and an optional effect id. The navigation properties resolve those ids
 * through the attached GameContext, so Context must be set before any of them is read.
 * GetSymbolLayout and GetRequiredAssetBundles build on those lookups, and the nested provider
 * gives the mapper per-field getters and setters keyed by field name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using TallaZa.SlotMachine;

/// <summary>
/// The attribute names the nested MappedFieldAccessorProvider, so the mapper reads and writes the
/// Column fields through its switches and not through the public properties.
/// </summary>
[Table("slot_machine_lots", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(SlotMachineLot.MappedFieldAccessorProvider))]
public class SlotMachineLot : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
    /// <summary>
    /// Stays null until assigned; the Id getter throws while it is null, and IdAssigned reports
    /// whether it has been set.
    /// </summary>
    [PrimaryKey][Column("id")] protected int? _id = null;
    /// <summary>
    /// Non-nullable, unlike the symbol and effect ids, which is why the LayoutGroup setter rejects
    /// null.
    /// </summary>
    [Column("slot_machine_layout_group_id")] protected int _slotMachineLayoutGroupId;
    /// <summary>
    /// A null slot makes SlotMachineSymbol1 return null and appears as a null entry in Symbols.
    /// </summary>
    [Column("slot_machine_symbol_id1")] protected int? _slotMachineSymbolId1;
    [Column("slot_machine_symbol_id2")] protected int? _slotMachineSymbolId2;
    [Column("slot_machine_symbol_id3")] protected int? _slotMachineSymbolId3;
    [Column("weight")] protected float _weight;
    [Column("slot_machine_richi_effect_id")] protected int? _slotMachineRichiEffectId;

    /// <summary>
    /// Must be attached before reading LayoutGroup, any SlotMachineSymbolN or RichiEffect; each of
    /// their getters throws InvalidOperationException while it is null.
    /// </summary>
    public GameContext Context { get; set; }

    /// <summary>
    /// Throws instead of returning a default, so an unassigned id can never be read as 0.
    /// </summary>
    public virtual int Id
    {
        get
        {
            if (!_id.HasValue)
                throw new InvalidOperationException("Id not yet assigned.");
            return _id.Value;
        }
        set { _id = value; }
    }
    public bool IdAssigned { get { return _id.HasValue; } }

    public int SlotMachineLayoutGroupId
    {
        get { return _slotMachineLayoutGroupId; }
        set { _slotMachineLayoutGroupId = value; }
    }
    
    public int? SlotMachineSymbolId1
    {
        get { return _slotMachineSymbolId1; }
        set { _slotMachineSymbolId1 = value; }
    }
    
    public int? SlotMachineSymbolId2
    {
        get { return _slotMachineSymbolId2; }
        set { _slotMachineSymbolId2 = value; }
    }
    
    public int? SlotMachineSymbolId3
    {
        get { return _slotMachineSymbolId3; }
        set { _slotMachineSymbolId3 = value; }
    }
    
    public float Weight
    {
        get { return _weight; }
        set { _weight = value; }
    }
    
    public int? SlotMachineRichiEffectId
    {
        get { return _slotMachineRichiEffectId; }
        set { _slotMachineRichiEffectId = value; }
    }

    /// <summary>
    /// The setter stores only value.Id and needs no Context; only the getter depends on Context.
    /// </summary>
    public SlotMachineLayoutGroup LayoutGroup
    {
        get
        {
            if (Context == null)
                throw new InvalidOperationException("Context not yet attached.");
            return Context.SlotMachineLayoutGroups.Get(SlotMachineLayoutGroupId);
        }
        set
        {
            if (value == null)
                throw new ArgumentNullException("value");
            SlotMachineLayoutGroupId = value.Id;
        }
    }
    
    /// <summary>
    /// Assigning null clears the id. When the id is null the getter returns null without a lookup,
    /// but it still throws first if Context is missing.
    /// </summary>
    public SlotMachineSymbol SlotMachineSymbol1
    {
        get
        {
            if (Context == null)
                throw new InvalidOperationException("Context not yet attached.");
            return SlotMachineSymbolId1.HasValue ? Context.SlotMachineSymbols.Get(SlotMachineSymbolId1.Value) : null;
        }
        set
        {
            if (value == null)
                SlotMachineSymbolId1 = null;
            else
                SlotMachineSymbolId1 = value.Id;
        }
    }
    
    public SlotMachineSymbol SlotMachineSymbol2
    {
        get
        {
            if (Context == null)
                throw new InvalidOperationException("Context not yet attached.");
            return SlotMachineSymbolId2.HasValue ? Context.SlotMachineSymbols.Get(SlotMachineSymbolId2.Value) : null;
        }
        set
        {
            if (value == null)
                SlotMachineSymbolId2 = null;
            else
                SlotMachineSymbolId2 = value.Id;
        }
    }
    
    public SlotMachineSymbol SlotMachineSymbol3
    {
        get
        {
            if (Context == null)
                throw new InvalidOperationException("Context not yet attached.");
            return SlotMachineSymbolId3.HasValue ? Context.SlotMachineSymbols.Get(SlotMachineSymbolId3.Value) : null;
        }
        set
        {
            if (value == null)
                SlotMachineSymbolId3 = null;
            else
                SlotMachineSymbolId3 = value.Id;
        }
    }
    
    /// <summary>
    /// Same pattern as the symbol slots. GetRequiredAssetBundles reads this getter, so it also
    /// needs Context.
    /// </summary>
    public SlotMachineRichiEffect RichiEffect
    {
        get
        {
            if (Context == null)
                throw new InvalidOperationException("Context not yet attached.");
            return SlotMachineRichiEffectId.HasValue ? Context.SlotMachineRichiEffects.Get(SlotMachineRichiEffectId.Value) : null;
        }
        set
        {
            if (value == null)
                SlotMachineRichiEffectId = null;
            else
                SlotMachineRichiEffectId = value.Id;
        }
    }

    /// <summary>
    /// The exact type check means an instance of a subclass never equals a SlotMachineLot. Context
    /// is not compared, and two lots with unassigned ids but identical other fields count as equal.
    /// </summary>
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
        if (obj.GetType() != typeof(SlotMachineLot))
        {
            return false;
        }
        SlotMachineLot other = (SlotMachineLot)obj;
        return _id == other._id 
            && _slotMachineLayoutGroupId == other._slotMachineLayoutGroupId 
            && _slotMachineSymbolId1 == other._slotMachineSymbolId1 
            && _slotMachineSymbolId2 == other._slotMachineSymbolId2 
            && _slotMachineSymbolId3 == other._slotMachineSymbolId3 
            && _weight == other._weight 
            && _slotMachineRichiEffectId == other._slotMachineRichiEffectId;
    }

    /// <summary>
    /// XORs exactly the fields Equals compares, so equal objects always get equal hashes; Context
    /// is left out for the same reason.
    /// </summary>
    public override int GetHashCode()
    {
        return _id.GetHashCode() ^
            _slotMachineLayoutGroupId.GetHashCode() ^
            _slotMachineSymbolId1.GetHashCode() ^
            _slotMachineSymbolId2.GetHashCode() ^
            _slotMachineSymbolId3.GetHashCode() ^
            _weight.GetHashCode() ^
            _slotMachineRichiEffectId.GetHashCode();
    }

    public override string ToString()
    {
        return string.Format("[SlotMachineLot: " +
            " _id={0}, _slotMachineLayoutGroupId={1}, _slotMachineSymbolId1={2}, _slotMachineSymbolId2={3}, _slotMachineSymbolId3={4}, _weight={5}, _slotMachineRichiEffectId={6}]",
            _id,
            _slotMachineLayoutGroupId,
            _slotMachineSymbolId1,
            _slotMachineSymbolId2,
            _slotMachineSymbolId3,
            _weight,
            _slotMachineRichiEffectId);
    }
    
    /// <summary>
    /// Always yields three items in slot order 1, 2, 3, with null for empty slots. It is lazy, so
    /// each enumeration resolves the symbols again through Context.
    /// </summary>
    public IEnumerable<SlotMachineSymbol> Symbols
    {
        get
        {
            yield return SlotMachineSymbol1;
            yield return SlotMachineSymbol2;
            yield return SlotMachineSymbol3;
        }
    }

    /// <summary>
    /// Passes Symbols with any null entries unfiltered to the map's GetFixedSymbolsLayout. Both the
    /// LayoutGroup lookup and the symbol lookups need Context.
    /// </summary>
    public SymbolLayout GetSymbolLayout()
    {
        var map = LayoutGroup.PickMapRandomly();
        return map.GetFixedSymbolsLayout(Symbols);
    }

    public IEnumerable<AssetBundleData> GetRequiredAssetBundles()
    {
        // Nulls are dropped here before SelectMany, because calling GetRequiredAssetBundles on an
        // empty slot would throw. The symbol part stays deferred until the caller enumerates the
        // result.
        var enm = Symbols.Where(x => x != null).SelectMany(x => x.GetRequiredAssetBundles());
        // RichiEffect is resolved now, and once more on the next line, while the symbols are
        // resolved only when the result is enumerated.
        if (RichiEffect != null)
        {
            enm = enm.Concat(RichiEffect.GetRequiredAssetBundles());
        }
        return enm;
    }

    /// <summary>
    /// Binds each Column field by its exact field name to a lambda. Renaming a field means updating
    /// both switches, or the mapper gets NotSupportedException for that column.
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        public MappedFieldAccessorProvider()
        {
        }

        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                // Each getter boxes the field value. For the nullable ids, a null field comes out
                // as a null object.
                case "_id": return obj => ((SlotMachineLot)obj)._id;
                case "_slotMachineLayoutGroupId": return obj => ((SlotMachineLot)obj)._slotMachineLayoutGroupId;
                case "_slotMachineSymbolId1": return obj => ((SlotMachineLot)obj)._slotMachineSymbolId1;
                case "_slotMachineSymbolId2": return obj => ((SlotMachineLot)obj)._slotMachineSymbolId2;
                case "_slotMachineSymbolId3": return obj => ((SlotMachineLot)obj)._slotMachineSymbolId3;
                case "_weight": return obj => ((SlotMachineLot)obj)._weight;
                case "_slotMachineRichiEffectId": return obj => ((SlotMachineLot)obj)._slotMachineRichiEffectId;
                default: break;
            }
            // Reached for any name not listed above.
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }

        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                // The value is cast from object to the field's exact type and then widened to
                // int?. A boxed long would throw InvalidCastException, and a null would throw
                // NullReferenceException.
                case "_id": return (obj, val) => ((SlotMachineLot)obj)._id = (int)val;
                case "_slotMachineLayoutGroupId": return (obj, val) => ((SlotMachineLot)obj)._slotMachineLayoutGroupId = (int)val;
                case "_slotMachineSymbolId1": return (obj, val) => ((SlotMachineLot)obj)._slotMachineSymbolId1 = (int?)val;
                case "_slotMachineSymbolId2": return (obj, val) => ((SlotMachineLot)obj)._slotMachineSymbolId2 = (int?)val;
                case "_slotMachineSymbolId3": return (obj, val) => ((SlotMachineLot)obj)._slotMachineSymbolId3 = (int?)val;
                // Unboxing needs an exact match. A boxed float 2.5f works, but a boxed double 2.5
                // throws InvalidCastException, so the mapper must supply a float here.
                case "_weight": return (obj, val) => ((SlotMachineLot)obj)._weight = (float)val;
                case "_slotMachineRichiEffectId": return (obj, val) => ((SlotMachineLot)obj)._slotMachineRichiEffectId = (int?)val;
                default: break;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }
}
