/*
 * Tracks which asset bundle fills each numbered injection slot. A dictionary keyed by slot number
 * mirrors the stored records. It is built once after the base constructor loads them and is then
 * kept in step by OnInject and OnRemove, which change records and the dictionary together. Both
 * methods hand back the bundle that was in the slot through an out parameter, which is null when
 * the slot was empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TallaZa.Data;
using TallaZa.Data.SQLite;

public class PlayerResourceInjectionSlotSet : ChangeableEntitySetBase<StreetContext, PlayerResourceInjectionSlot>
{
	/// <summary>
	/// Maps a slot number to its current record, with at most one record per slot.
	/// </summary>
	private Dictionary<int, PlayerResourceInjectionSlot> slots;

	#region Mandatory
	public PlayerResourceInjectionSlotSet(StreetContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		Initialize_Generated();
		this.Initialize();
	}
	public PlayerResourceInjectionSlotSet(StreetContext context, IEnumerable<PlayerResourceInjectionSlot> entities) : base(context, entities)
	{
		Initialize_Generated();
		this.Initialize();
	}
	public PlayerResourceInjectionSlotSet(StreetContext context) : base(context)
	{
		Initialize_Generated();
		this.Initialize();
	}
	private void Initialize_Generated()
	{
	}
	#endregion

	private void Initialize()
	{
		// ToDictionary throws if two loaded records share a slot number.
		slots = this.Entities.ToDictionary(x => x.Slot, x => x);
	}

	public void OnInject(int slot, AssetBundleData assetBundleData, out AssetBundleData old)
	{
		if (assetBundleData == null) { throw new ArgumentNullException("assetBundleData"); }

		PlayerResourceInjectionSlot currentEntity;
		if (slots.TryGetValue(slot, out currentEntity) && currentEntity != null)
		{
			old = currentEntity.AssetBundleData;
			// Injecting into a filled slot replaces the record instead of editing it: the old
			// record is removed and a new one is added.
			RemoveInternal(currentEntity);
		}
		else
		{
			old = null;
		}

		var newEntity = new PlayerResourceInjectionSlot()
		{
			Slot = slot,
			AssetBundleId = assetBundleData.Id,
		};
		AddInternal(newEntity);
		// The indexer assignment covers both a new slot and a replaced one.
		slots[slot] = newEntity;
	}

	public void OnRemove(int slot, out AssetBundleData removed)
	{
		PlayerResourceInjectionSlot currentEntity;
		if (slots.TryGetValue(slot, out currentEntity) && currentEntity != null)
		{
			removed = currentEntity.AssetBundleData;
			RemoveInternal(currentEntity);
			slots.Remove(slot);
		}
		else
		{
			removed = null;
		}
	}

	public bool IsInjected(int slot, AssetBundleData assetBundleData)
	{
		// The object casts compare references, so any == overload on AssetBundleData is bypassed.
		return this.Entities.Any(x => x.Slot == slot && (object)x.AssetBundleData == (object)assetBundleData);
	}

	public bool IsEmpty(int slot)
	{
		// True when the slot has no record, or only records whose bundle is null.
		return !this.Entities.Any(x => x.Slot == slot && x.AssetBundleData != null);
	}
}
