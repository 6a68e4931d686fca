/*
 * Read-only set of entities keyed by Id and stored twice: a Dictionary serves Get and ContainsId,
 * and a SortedList gives Entities in ascending Id order. Plain enumeration walks the dictionary
 * through a struct enumerator, so foreach does not allocate on the heap. Subclasses such as
 * ChangeableEntitySetBase override MakeLookup.
 */
namespace TallaZa.Data {
    using System.Linq;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// エンティティの集合です。
    /// 通常、エンティティセットは変更ができるようなシーケンスなどではなく、実行中は変化しないため、EntitySetは変更することはできません。
    ///
    /// 要素が10個以上くらいになったら、Linqの結果をToListしたものでも、
    /// idToEntity/sortedEntities等を用意して、直接Dicionary.operator[]を使うのが圧倒的に速いです。
    /// </summary>
    public class EntitySet<TContext,TEntity> : IEntitySet<TEntity>
        where TContext : Context
        where TEntity : class, IEntity, IHasContext<TContext> {

        /// <summary>
        /// Both maps hold the same entities, so anything that changes one must change the other.
        /// </summary>
        protected Dictionary<int, TEntity> idToEntity;
        protected SortedList<int, TEntity> sortedEntities;
        
        public EntitySet(TContext context, IEnumerable<TEntity> entities) {
            Initialize(context, entities);
        }

        public EntitySet(TContext context) {
            Initialize(context, Enumerable.Empty<TEntity>());
        }
        /// <summary>
        /// Leaves both maps null, so a subclass using this constructor must fill them itself, as
        /// DbEntitySet does.
        /// </summary>
        protected EntitySet() {
        }

        public TContext Context { get; protected set; }

        public IEnumerable<int> Ids { get { return idToEntity.Keys; } }

        IEnumerator<TEntity> IEnumerable<TEntity>.GetEnumerator() {
            return GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
        IEnumerator<IEntity> IEntitySet.GetEnumerator() {
            foreach (var entity in this) yield return entity;
        }

        IList<TEntity> _entitiesList;

        /// <summary>
        /// Returns the SortedList's live Values view, cached after the first call, so it is ordered
        /// by Id and reflects later adds and removes.
        /// </summary>
        public IList<TEntity> Entities {
            get {
                if (_entitiesList == null) {
                    _entitiesList = sortedEntities.Values; /* result: NOT copied. */
                }
                return _entitiesList;
            }
        }

        private void Initialize(TContext context, IEnumerable<TEntity> entities) {
            if (context == null) throw new ArgumentNullException("context");
            if (entities == null) throw new ArgumentNullException("entities");

            this.Context = context;

            idToEntity = new Dictionary<int, TEntity>();
            sortedEntities = new SortedList<int, TEntity>();

            foreach (var x in entities) {
                // For a duplicate Id, the entity read last replaces the earlier one in both maps,
                // so Count counts distinct ids.
                idToEntity[x.Id] = x;
                sortedEntities[x.Id] = x;
            }

            foreach (var x in idToEntity.Values) {
                x.Context = context;
            }
        }

        public Type GetEntityType() {
            return typeof(TEntity);
        }
        /// <summary>
        /// An unknown id gives null.
        /// </summary>
        public TEntity Get(int id) {
            TEntity value;
            idToEntity.TryGetValue(id, out value);
            return value;
        }
        /// <summary>
        /// keyPropName is not used here; it matters to overrides that react to key-property
        /// changes.
        /// </summary>
        public virtual IEntityLookup<TKey,TEntity> MakeLookup<TKey>( string keyPropName, Func<TEntity,TKey> propSelector, IEqualityComparer<TKey> equalityComparer = null ) {
            return EntityLookup.Create( this, propSelector, equalityComparer );
        }
        public virtual IEntityLookup<TKey,TEntity> MakeLookupIgnoringNull<TKey>( string propName, Func<TEntity,TKey?> propSelector, IEqualityComparer<TKey> equalityComparer = null ) where TKey:struct {
            return EntityLookup.CreateIgnoringNull( this, propSelector, equalityComparer );
        }

        public int Count { get { return idToEntity.Count; } }
        public bool ContainsId(int id) {
            return idToEntity.ContainsKey(id);
        }
        /// <summary>
        /// Order follows the dictionary, not Id; use Entities for Id order.
        /// </summary>
        public Enumerator GetEnumerator() {
            return new Enumerator(idToEntity);
        }

        /// <summary>
        /// Matches by Id only, so a different object with the same Id counts as contained.
        /// </summary>
        public bool Contains( TEntity item ) {
            if( item == null ) throw new ArgumentNullException( "item" );
            return idToEntity.ContainsKey( item.Id );
        }



        /* メモ:
         * Dictionary<int, TEntity>.GetEnumerator()の戻り値、Dictionary<int, TEntity>.Enumeratorはstructで、ヒープ確保しない。
         * foreachを考えて、インターフェースは返さない。
         * */
        public struct Enumerator:IEnumerator<TEntity> {
            private Dictionary<int, TEntity>.Enumerator dicEnumerator;

            internal Enumerator(Dictionary<int, TEntity> dictionary) {
                dicEnumerator = dictionary.GetEnumerator();
            }

            void IEnumerator.Reset() {
                ((IEnumerator)dicEnumerator).Reset();
            }
            object IEnumerator.Current { get { return Current; } }
            public void Dispose() {
                dicEnumerator.Dispose();
            }
            public bool MoveNext() {
                return dicEnumerator.MoveNext();
            }
            public TEntity Current {
                get { return dicEnumerator.Current.Value; }
            }
        }
    }
}
