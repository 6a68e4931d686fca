/*
 * Keeps a key-to-entities index over a changeable entity set and updates it as the set changes.
 * The base class subscribes to the set's CollectionChanged and EntityPropertyChanged events. It
 * turns adds, removes, replaces, resets and key edits into calls to abstract hooks, which the two
 * subclasses implement with a key selector and the protected Add and Remove helpers. Entities with
 * a null key go to a separate list instead of the dictionary. Refresh and the mutation helpers
 * increment Version. ObservingEntityLookupIgnoringNull takes a nullable-struct key and leaves out
 * entities whose key is null.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using TallaZa.Data;
using UnityEngine;


/// <summary>
/// 「キー値」から「エンティティ(リスト)の変化を追跡し、常に出力も更新され続ける lookup」を作ります。
/// </summary>
/// <remarks>
/// nod3fsvalh>
/// ・migrationなどを書く際に、lookupだけが更新されておらず、データ不整合が起こって時間を溶かしてしまうのを防ぎます。
///
/// howtouse>
/// ・ITはDbEntitySetプロパティのはず。
/// See EntitySet.MakeLookup();
/// See ChangeableEntitySetBase.MakeLookup();
///
/// ・EntityLookupと違い、lookup自体は更新されるので、取得ごとにToList()等でムダな列挙する必要はなし。
///   List<> List = lookup[key].value;
///   とか、
///   lookup[key].values.Foreach(..);
///   とか書ける。
/// </remarks>

public abstract class ObservingEntityLookupBase<TKey,TValue> : IEntityLookup<TKey,TValue> where TValue:TallaZa.Data.IEntity
{
    // Keyが変わったら、テーブル内容が再構成される。

    public ObservingEntityLookupBase( IChangeableEntitySet<TValue> entitySet, string keyPropName, IEqualityComparer<TKey> equalityComparer = null )
    {
        this.entitySet = entitySet;
        this.keyPropName = keyPropName;

        // A null comparer makes Dictionary use the key type's default equality.
        dictionary = new Dictionary<TKey,List<TValue>>( equalityComparer );
        valuesOfNullKey = new List<TValue>();
        
        // From here on, adds, removes and key-property edits in the set are mirrored into the
        // index. The subclass constructor still has to call Refresh to load the entities already
        // present.
        entitySet.CollectionChanged += EntitySet_CollectionChanged;
        entitySet.EntityPropertyChanged += EntitySet_EntityPropertyChanged;
        
        Version = 0;
    }

    /// <summary>
    /// Rebuilds the whole index from the set. It is called on a Reset notification and by the
    /// subclass constructors.
    /// </summary>
    public abstract void Refresh();
    
    protected readonly IChangeableEntitySet<TValue> entitySet;
	protected readonly string keyPropName;

    protected readonly Dictionary<TKey,List<TValue>> dictionary;
    protected readonly List<TValue> valuesOfNullKey;   // keyがnullなら、このListにaddする。

    
    /// <summary>
    /// This list is shared by every lookup of the same closed generic type and is returned for any
    /// missing key, so a result for an absent key must not be written to.
    /// </summary>
    protected static readonly List<TValue> emptyValueList = new List<TValue>();

    
    /// <summary>
    /// A caller can compare this with a saved value to tell whether the index was touched since
    /// then.
    /// </summary>
    public ulong Version { get; protected set; }
    
    /// <summary>
    /// The result wraps the list held for the key itself, not a copy. A null key gives the null-key
    /// list, and an unknown key gives the shared empty list.
    /// </summary>
    public EntityLookupResult<TValue> this[TKey key]
    {
        get
        {
            if( key == null )
            {
                return new EntityLookupResult<TValue>( this, valuesOfNullKey );
            }
            else
            {
            List<TValue> values;
            if( dictionary.TryGetValue( key, out values ) ) return new EntityLookupResult<TValue>( this, values );
            else                                            return new EntityLookupResult<TValue>( this, emptyValueList );
            }
        }
    }

    /// <summary>
    /// Add and Remove call Entity_Added or Entity_Removed for each item. Replace removes every old
    /// item before adding every new one. Reset rebuilds from scratch. Move is ignored because
    /// moving an item doesn't change which key it belongs to.
    /// </summary>
    private void EntitySet_CollectionChanged( object sender, NotifyCollectionChangedEventArgs ea )
    {
        switch( ea.Action )
        {
        case NotifyCollectionChangedAction.Add:
            foreach( var addedItem in ea.NewItems )
            {
                Entity_Added( (TValue) addedItem );
            }
            break;

        case NotifyCollectionChangedAction.Remove:
            foreach( var removedItem in ea.OldItems )
            {
                Entity_Removed( (TValue) removedItem );
            }
            break;

        case NotifyCollectionChangedAction.Replace:
            foreach( var removedItem in ea.OldItems )
            {
                Entity_Removed( (TValue) removedItem );
            }
            foreach( var addedItem in ea.NewItems )
            {
                Entity_Added( (TValue) addedItem );
            }
            break;

        case NotifyCollectionChangedAction.Reset:
            Refresh();
            break;

        case NotifyCollectionChangedAction.Move:
            // Do nothing.
            break;

        default:
            break;
        }
    }

    private void EntitySet_EntityPropertyChanged( object sender, TValue entity, PropertyChangedEventArgs ea )
    {
        // Only edits to the key property matter; a change to any other property leaves the entity
        // under the same key.
        if( ea.PropertyName == keyPropName )
        {
            Entity_KeyPropertyChanged( entity );
        }
    }


    protected abstract void Entity_Added( TValue entity );
    protected abstract void Entity_Removed( TValue entity );
    protected abstract void Entity_KeyPropertyChanged( TValue entity );


    /// <summary>
    /// Appends to the key's list and creates the list on first use. Example: Add(3, a) then Add(3,
    /// b) leaves key 3 mapped to [a, b].
    /// </summary>
    protected void Add( TKey key, TValue value )
    {
        if( key == null )
        {
            valuesOfNullKey.Add( value );
        }
        else
        if( dictionary.ContainsKey( key ) )
        {
            dictionary[key].Add( value );
        }
        else
        {
            dictionary.Add( key, new List<TValue> { value } );
        }
        ++Version;
    }

    /// <summary>
    /// Works like Add for a batch. A new key gets a fresh list copied from values, and Version goes
    /// up once for the whole batch.
    /// </summary>
    protected void AddRange( TKey key, IEnumerable<TValue> values )
    {
        if( key == null )
        {
            valuesOfNullKey.AddRange( values );
        }
        else
        if( dictionary.ContainsKey( key ) )
        {
            dictionary[key].AddRange( values );
        }
        else
        {
            dictionary.Add( key, new List<TValue>(values) );
        }
        ++Version;
    }


    /// <summary>
    /// Drops every entity under the key at once. For a null key the list is emptied but kept,
    /// because valuesOfNullKey is a readonly field that Refresh reuses.
    /// </summary>
    protected void RemoveKey( TKey key )
    {
        if( key == null )
        {
            valuesOfNullKey.Clear();
        }
        else
        {
            dictionary.Remove( key );
        }
        ++Version;
    }

    protected void RemoveValue( TKey key, TValue value )
    {
        // In the null-key path, Version goes up whether or not the value was found.
        if( key == null )
        {
            RemoveFirstByReference( valuesOfNullKey, value );
            ++Version;
            return;
        }

        // いくつかのkeyについて、指定した値が入っているリストを更新する。
        if( !dictionary.ContainsKey( key ) ) return;

        var values = dictionary[key];
        // Version changes only if the value was actually present. An emptied list takes its key
        // out with it, so Contains and Count stop reporting that key.
        if( RemoveFirstByReference( values, value ) )
        {
            // keyに紐付いた値がゼロならば、keyも消しておく。
            if( !values.Any() ) dictionary.Remove( key );

            ++Version;
        }
    }
    
    /// <summary>
    /// Used when the entity's old key is unknown: by the time the key property changes, the
    /// selector already yields the new value. So this scans every key and the null-key list.
    /// </summary>
    protected void RemoveValue( TValue value )
    {
        // いくつかのkeyについて、指定した値が入っているリストを更新する。

        var removeKeys = new List<TKey>();

        var dicItems = dictionary.ToArray();    // 列挙中に要素を破壊できないので、コピーした上で行う。
	for( int i=0; i < dicItems.Length; ++i )
	{
	    var item = dicItems[i];
	    
	    var key = item.Key;
	    
	    var values = item.Value;
	    // Each list loses at most one reference to the entity, so an entity listed under several
	    // keys is taken out of all of them.
	    if( RemoveFirstByReference( values, value ) ) ++Version;
	    
	    if( values.Count == 0 )
	    {
		removeKeys.Add( key );
	    }
	}

	// Empty keys are removed only after the scan over the copy has finished.
	for( int i=0; i < removeKeys.Count; ++i )
	{
	    var key = removeKeys[i];
	    dictionary.Remove( key );
	}

        if( RemoveFirstByReference( valuesOfNullKey, value ) )
        {
            ++Version;
        }
    }

    /// <summary>
    /// Removes every entity matching predicate from one key's list, and an unknown key is a no-op.
    /// An emptied non-null key is dropped, while the null-key list stays even when empty.
    /// </summary>
    protected void RemoveWhere( TKey key, Func<TValue,bool> predicate )
    {
        List<TValue> values = null;

        if( key == null )
        {
            values = valuesOfNullKey;
        }
        else
        {
            if( !dictionary.TryGetValue( key, out values ) ) return;
        }

        if( values.RemoveAll( new Predicate<TValue>( predicate ) ) > 0 ) ++Version;
        if( key != null )
        {
            if( !values.Any() ) dictionary.Remove( key );
        }
    }


    /// <summary>
    /// Compares by reference, not Equals, so a different object with equal data is never removed in
    /// place of the indexed one. Only the first match is removed, and the return value tells
    /// whether anything was.
    /// </summary>
    static bool RemoveFirstByReference<T>( List<T> list, T item )
    {
        int index = -1;
        for( int i=0; i < list.Count; ++i )
        {
            if( object.ReferenceEquals( list[i], item ) )
            {
                index = i;
                break;
            }
        }

        if( index >= 0 )
        {
            list.RemoveAt( index );
            return true;
        }
        return false;
    }


    public bool Contains( TKey key )
    {
        // A null key counts as present only while at least one entity has a null key.
        if( key == null ) return valuesOfNullKey.Count > 0;
        return dictionary.ContainsKey( key );
    }

    /// <summary>
    /// Counts distinct keys, with null counted as one more key when it has entities. Example: key 1
    /// with two entities, key 2 with one and one null-key entity give Count 3.
    /// </summary>
    public int Count { get { return dictionary.Count + ((valuesOfNullKey.Count)>0?(1):(0)); } }
}



// ===============================================================
// ===============================================================


/// <summary>
///  Lookup built that tracks change of BaseEntitySet<,> with NotifyCollectionChanged
/// </summary>
public class ObservingEntityLookup<TKey,TValue> : ObservingEntityLookupBase<TKey,TValue> where TValue:TallaZa.Data.IEntity
{
    public ObservingEntityLookup( IChangeableEntitySet<TValue> entitySet, string keyPropName, Func<TValue,TKey> keyPropSelector, IEqualityComparer<TKey> equalityComparer = null )
        : base( entitySet, keyPropName, equalityComparer )
    {
        this.keyPropSelector = keyPropSelector;

        // The selector must be assigned before this call, because Refresh calls it for every
        // entity.
        Refresh();
    }

    /// <summary>
    /// Clears both stores and regroups every entity by its current key. Version goes up once for
    /// the whole rebuild.
    /// </summary>
    public override void Refresh()
    {
        dictionary.Clear();
        valuesOfNullKey.Clear();
        
        foreach( var entity in entitySet )
        {
            var key = keyPropSelector( entity );
            if( key == null )
            {
                valuesOfNullKey.Add( entity );
            }
            else
            {
            List<TValue> values;
            if( !dictionary.TryGetValue( key, out values ) ) dictionary[key] = values = new List<TValue>();

            values.Add( entity );
            }
        }

        ++Version;
    }

    protected override void Entity_Added( TValue entity )
    {
        var key = keyPropSelector( entity );
        Add( key, entity );
    }

    protected override void Entity_Removed( TValue entity )
    {
        var key = keyPropSelector( entity );
        // Looks the entity up under its current key. That matches its stored key as long as every
        // key change arrived through EntityPropertyChanged.
        RemoveValue( key, entity );
    }

    protected override void Entity_KeyPropertyChanged( TValue entity )
    {
        // The entity is removed from wherever it sits before being re-added, because its old key
        // can no longer be computed.
        RemoveValue( entity );
        var key = keyPropSelector( entity );
        Add( key, entity );
    }


    private readonly Func<TValue,TKey> keyPropSelector;
}


// ===============================================================
// ===============================================================


/// <summary>
///  Lookup built that tracks change of BaseEntitySet<,> with NotifyCollectionChanged
/// </summary>
public class ObservingEntityLookupIgnoringNull<TKey,TValue> : ObservingEntityLookupBase<TKey,TValue> where TKey:struct where TValue:TallaZa.Data.IEntity
{
    /// <summary>
    /// Works like ObservingEntityLookup, except the selector returns a nullable struct and entities
    /// with a null key are never stored, so the null-key list stays empty.
    /// </summary>
    public ObservingEntityLookupIgnoringNull( IChangeableEntitySet<TValue> entitySet, string keyPropName, Func<TValue,TKey?> keyPropSelector, IEqualityComparer<TKey> equalityComparer = null )
        : base( entitySet, keyPropName, equalityComparer )
    {
        this.keyPropSelector = keyPropSelector;

        Refresh();
    }

    public override void Refresh()
    {
        dictionary.Clear();
        valuesOfNullKey.Clear();
        
        foreach( var entity in entitySet )
        {
            var key = keyPropSelector( entity );
            // Entities skipped here are stored nowhere, so no lookup returns them.
            if( key == null ) continue;
            
            List<TValue> values;
            if( !dictionary.TryGetValue( key.Value, out values ) ) dictionary[key.Value] = values = new List<TValue>();

            values.Add( entity );
        }

        ++Version;
    }

    protected override void Entity_Added( TValue entity )
    {
        var key = keyPropSelector( entity );
        if( key != null ) Add( key.Value, entity );
    }

    protected override void Entity_Removed( TValue entity )
    {
        var key = keyPropSelector( entity );
        if( key != null ) RemoveValue( key.Value, entity );
    }

    protected override void Entity_KeyPropertyChanged( TValue entity )
    {
        // A key changed to null removes the entity and adds nothing back. A key changed from null
        // to a value adds the entity.
        RemoveValue( entity );
        var key = keyPropSelector( entity );
        if( key != null ) Add( key.Value, entity );
    }


    private readonly Func<TValue,TKey?> keyPropSelector;
}
