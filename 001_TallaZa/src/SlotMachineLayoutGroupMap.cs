/*
 * A database row that ties one layout group to up to nine optional per-reel symbol numbers and
 * turns them into a SymbolLayout. Column attributes bind the protected fields to table columns,
 * and the nested provider gives the data layer a typed getter and setter for each field, looked up
 * by the field's name. Id must be assigned before it is read, and Context must be attached before
 * the SlotMachineLayoutGroup navigation property is read. GetFixedSymbolsLayout reads the nine
 * reel values in order and resolves each one against a caller-supplied symbol list.
 */
using System;
using TallaZa.Data;
using TallaZa.SlotMachine;
using System.Collections.Generic;
using System.Linq;
using Data = TallaZa.Data;

/// <summary>
/// The provider type named here matches fields by their exact names as strings, so a renamed or
/// added field needs a matching case in both of its switches.
/// </summary>
[global::TallaZa.Data.TableAttribute("slot_machine_layout_group_maps", OptIn=true, CheckCollationAttribute=false, CheckPrimaryKeyAttribute=true, CheckAutoIncrementAttribute=false, CheckIndexedAttribute=false, CheckNotNullAttribute=false, CheckMaxStringLengthAttribute=false, MappedFieldAccessorProviderType=typeof(SlotMachineLayoutGroupMap.MappedFieldAccessorProvider))]
public class SlotMachineLayoutGroupMap : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
    [Data.Column("id")]
    [TallaZa.Data.SQLite.PrimaryKey]
    protected int? _id;
    [Data.Column("slot_machine_layout_group_id")]
    protected int _slotMachineLayoutGroupId;
    [Data.Column("reel1_symbol")]
    protected int? _reel1Symbol;
    [Data.Column("reel2_symbol")]
    protected int? _reel2Symbol;
    [Data.Column("reel3_symbol")]
    protected int? _reel3Symbol;
    [Data.Column("reel4_symbol")]
    protected int? _reel4Symbol;
    [Data.Column("reel5_symbol")]
    protected int? _reel5Symbol;
    [Data.Column("reel6_symbol")]
    protected int? _reel6Symbol;
    [Data.Column("reel7_symbol")]
    protected int? _reel7Symbol;
    [Data.Column("reel8_symbol")]
    protected int? _reel8Symbol;
    [Data.Column("reel9_symbol")]
    protected int? _reel9Symbol;

	public SlotMachineLayoutGroupMap()
	{
	}

	public GameContext Context { get; set; }

	public virtual int Id
	{
		get
		{
			// Throwing instead of returning a default keeps an unsaved row from being mistaken for
			// a row whose id is 0.
			if (!_id.HasValue) throw new InvalidOperationException("Id not yet assigned.");
			return _id.Value;
		}
		set
		{
			_id = value;
		}
	}
	
	public bool IdAssigned { get { return _id.HasValue; } }
	
	public int SlotMachineLayoutGroupId
	{
		get
		{
			return _slotMachineLayoutGroupId;
		}
		set 
		{
			_slotMachineLayoutGroupId = value;
		}
	}
	
	public int? Reel1Symbol
	{
		get
		{
			return _reel1Symbol;
		}
		set 
		{
			_reel1Symbol = value;
		}
	}
	
	public int? Reel2Symbol
	{
		get
		{
			return _reel2Symbol;
		}
		set 
		{
			_reel2Symbol = value;
		}
	}
	
	public int? Reel3Symbol
	{
		get
		{
			return _reel3Symbol;
		}
		set 
		{
			_reel3Symbol = value;
		}
	}
	
	public int? Reel4Symbol
	{
		get
		{
			return _reel4Symbol;
		}
		set 
		{
			_reel4Symbol = value;
		}
	}
	
	public int? Reel5Symbol
	{
		get
		{
			return _reel5Symbol;
		}
		set 
		{
			_reel5Symbol = value;
		}
	}
	
	public int? Reel6Symbol
	{
		get
		{
			return _reel6Symbol;
		}
		set 
		{
			_reel6Symbol = value;
		}
	}
	
	public int? Reel7Symbol
	{
		get
		{
			return _reel7Symbol;
		}
		set 
		{
			_reel7Symbol = value;
		}
	}
	
	public int? Reel8Symbol
	{
		get
		{
			return _reel8Symbol;
		}
		set 
		{
			_reel8Symbol = value;
		}
	}
	
	public int? Reel9Symbol
	{
		get
		{
			return _reel9Symbol;
		}
		set 
		{
			_reel9Symbol = value;
		}
	}

	public SlotMachineLayoutGroup SlotMachineLayoutGroup {
		get
		{
			if (Context == null) throw new InvalidOperationException("Context not yet attached.");
			// Resolved on every read through the attached context's SlotMachineLayoutGroups by the
			// stored id; no group object is cached on this row.
			return Context.SlotMachineLayoutGroups.Get(SlotMachineLayoutGroupId);
		}
		set
		{
			if (value == null) throw new ArgumentNullException("value");
			// Only the group's id is stored, so the getter later returns whatever the context
			// holds for that id.
			SlotMachineLayoutGroupId = value.Id;
		}
	}
	
	public override bool Equals(object obj)
	{
		if (obj == null) { return false; }
		if (object.ReferenceEquals(this, obj)) { return true; }
		// An exact type check, so an instance of a subclass never equals an instance of this
		// class, even with the same field values.
		if (obj.GetType() != typeof(SlotMachineLayoutGroupMap)) { return false; }
		SlotMachineLayoutGroupMap rhs = (SlotMachineLayoutGroupMap) obj;
		// Nullable comparisons treat two nulls as equal and a null and a value as unequal, so two
		// unsaved rows with identical reels compare equal.
		return (_id == rhs._id && _slotMachineLayoutGroupId == rhs._slotMachineLayoutGroupId && _reel1Symbol == rhs._reel1Symbol && _reel2Symbol == rhs._reel2Symbol && _reel3Symbol == rhs._reel3Symbol && _reel4Symbol == rhs._reel4Symbol && _reel5Symbol == rhs._reel5Symbol && _reel6Symbol == rhs._reel6Symbol && _reel7Symbol == rhs._reel7Symbol && _reel8Symbol == rhs._reel8Symbol && _reel9Symbol == rhs._reel9Symbol);
	}
	
	public override int GetHashCode()
	{
		// XOR of all fields, where a null hashes to 0. Swapped values collide, for example reel1 3
		// and reel2 5 against reel1 5 and reel2 3, but Equals still tells them apart.
		return _id.GetHashCode() ^ _slotMachineLayoutGroupId.GetHashCode() ^ _reel1Symbol.GetHashCode() ^ _reel2Symbol.GetHashCode() ^ _reel3Symbol.GetHashCode() ^ _reel4Symbol.GetHashCode() ^ _reel5Symbol.GetHashCode() ^ _reel6Symbol.GetHashCode() ^ _reel7Symbol.GetHashCode() ^ _reel8Symbol.GetHashCode() ^ _reel9Symbol.GetHashCode();
	}
	
	public override string ToString()
	{
		return string.Format("[SlotMachineLayoutGroupMap:  _id={0}, _slotMachineLayoutGroupId={1}, _reel1Symbol={2}, _reel2Symbol={3}, _reel3Symbol={4}, _reel4Symbol={5}, _reel5Symbol={6}, _reel6Symbol={7}, _reel7Symbol={8}, _reel8Symbol={9}, _reel9Symbol={10}]", _id, _slotMachineLayoutGroupId, _reel1Symbol, _reel2Symbol, _reel3Symbol, _reel4Symbol, _reel5Symbol, _reel6Symbol, _reel7Symbol, _reel8Symbol, _reel9Symbol);
	}
	
	/// <summary>
	/// Lazily yields the nine reel values in reel order through the properties, so each enumeration
	/// reads the current field values.
	/// </summary>
	public IEnumerable<int?> ReelSymbols {
		get
		{
			yield return Reel1Symbol;
			yield return Reel2Symbol;
			yield return Reel3Symbol;
			yield return Reel4Symbol;
			yield return Reel5Symbol;
			yield return Reel6Symbol;
			yield return Reel7Symbol;
			yield return Reel8Symbol;
			yield return Reel9Symbol;
		}
	}

	/// <summary>
	/// Example with symbols [A, B, C] and reels 2, null, 3, followed by nulls: the result is B,
	/// null, C, then nulls. A value outside 1 to the list count is logged and skipped, so later
	/// symbols shift left. With reels 2, 7, 1 the result starts B, A, and the tail of the nine-slot
	/// array stays null.
	/// </summary>
	public SymbolLayout GetFixedSymbolsLayout(IEnumerable<SlotMachineSymbol> symbolsToAssign)
	{
		// Copied to a list so that positions can be indexed, and so the input is enumerated only
		// once.
		var symbolsList = symbolsToAssign.ToList();
		
		// The array always has nine slots, one per reel, even when some values are skipped.
		var symbols = new SlotMachineSymbol[ReelSymbols.Count()];
		int i = 0;
		foreach (var symbolIndex in ReelSymbols) {
			SlotMachineSymbol symbol;
			if (symbolIndex == null) {
				symbol = null;
			} else if (symbolIndex != null && 0 < symbolIndex && symbolIndex <= symbolsList.Count) {
				symbol = symbolsList[symbolIndex.Value - 1];
			} else {
				UnityEngine.Debug.LogWarning("variable symbol out of range: " + symbolIndex);
				// Skipping the increment of i is what shifts the following symbols one slot to the
				// left.
				continue;
			}
			symbols[i] = symbol;
			++i;
		}
		return new SymbolLayout(symbols);
	}

	private class MappedFieldAccessorProvider : TallaZa.Data.SQLite.IMappedFieldAccessorProvider
	{
		public MappedFieldAccessorProvider()
		{
		}

		/// <summary>
		/// Returns a getter that boxes the named field's value for the data layer; any name without
		/// a case falls through to NotSupportedException.
		/// </summary>
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
			case "_id":
				return obj => ((SlotMachineLayoutGroupMap)obj)._id;
			case "_slotMachineLayoutGroupId":
				return obj => ((SlotMachineLayoutGroupMap)obj)._slotMachineLayoutGroupId;
			case "_reel1Symbol":
				return obj => ((SlotMachineLayoutGroupMap)obj)._reel1Symbol;
			case "_reel2Symbol":
				return obj => ((SlotMachineLayoutGroupMap)obj)._reel2Symbol;
			case "_reel3Symbol":
				return obj => ((SlotMachineLayoutGroupMap)obj)._reel3Symbol;
			case "_reel4Symbol":
				return obj => ((SlotMachineLayoutGroupMap)obj)._reel4Symbol;
			case "_reel5Symbol":
				return obj => ((SlotMachineLayoutGroupMap)obj)._reel5Symbol;
			case "_reel6Symbol":
				return obj => ((SlotMachineLayoutGroupMap)obj)._reel6Symbol;
			case "_reel7Symbol":
				return obj => ((SlotMachineLayoutGroupMap)obj)._reel7Symbol;
			case "_reel8Symbol":
				return obj => ((SlotMachineLayoutGroupMap)obj)._reel8Symbol;
			case "_reel9Symbol":
				return obj => ((SlotMachineLayoutGroupMap)obj)._reel9Symbol;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
			case "_id":
				// The value must be a boxed int, because the cast unboxes to int before storing,
				// whereas the reel setters below cast to int? and also accept null.
				return (obj, val) => { ((SlotMachineLayoutGroupMap)obj)._id = (int)val; };
			case "_slotMachineLayoutGroupId":
				return (obj, val) => { ((SlotMachineLayoutGroupMap)obj)._slotMachineLayoutGroupId = (int)val; };
			case "_reel1Symbol":
				return (obj, val) => { ((SlotMachineLayoutGroupMap)obj)._reel1Symbol = (int?)val; };
			case "_reel2Symbol":
				return (obj, val) => { ((SlotMachineLayoutGroupMap)obj)._reel2Symbol = (int?)val; };
			case "_reel3Symbol":
				return (obj, val) => { ((SlotMachineLayoutGroupMap)obj)._reel3Symbol = (int?)val; };
			case "_reel4Symbol":
				return (obj, val) => { ((SlotMachineLayoutGroupMap)obj)._reel4Symbol = (int?)val; };
			case "_reel5Symbol":
				return (obj, val) => { ((SlotMachineLayoutGroupMap)obj)._reel5Symbol = (int?)val; };
			case "_reel6Symbol":
				return (obj, val) => { ((SlotMachineLayoutGroupMap)obj)._reel6Symbol = (int?)val; };
			case "_reel7Symbol":
				return (obj, val) => { ((SlotMachineLayoutGroupMap)obj)._reel7Symbol = (int?)val; };
			case "_reel8Symbol":
				return (obj, val) => { ((SlotMachineLayoutGroupMap)obj)._reel8Symbol = (int?)val; };
			case "_reel9Symbol":
				return (obj, val) => { ((SlotMachineLayoutGroupMap)obj)._reel9Symbol = (int?)val; };
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}
}
