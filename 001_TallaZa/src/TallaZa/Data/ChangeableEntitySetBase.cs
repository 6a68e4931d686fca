/*
 * Base for entity sets that can change at run time and be written back to SQLite. It assigns ids
 * by counting up from the largest loaded id and records entity states in a ChangeTracker. It
 * forwards each entity's PropertyChanged through EntityPropertyChanged and raises
 * CollectionChanged, so the observing lookups from MakeLookup can follow it. SaveChanges deletes
 * the entities marked Deleted, writes the Added and Modified ones with INSERT OR REPLACE, then
 * clears the tracked states.
 */
namespace TallaZa.Data {
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// 値の変更ができる IEntitySet<Entity>。
    /// このクラスのオブジェクト(この具象クラスも含む)は、objectロックで、スレッドセーフにできます。
    ///
    /// 1. objectロックで、操作制限をしているのは、
    /// - データベースを元に、データソースを生成する際に、複数のスレッドで生成すると、データソースにエンティティが重複して含まれる可能性さえあるためです。
    /// - GetNextId()と、MakeLookup()等が競合すると、lookupの内容に不整合が出てしまうためです。
    /// </summary>
    public abstract partial class ChangeableEntitySetBase<TContext,TEntity> : DbEntitySet<TContext, TEntity>, IChangeableEntitySet<TEntity>
        where TContext : DbContext
        where TEntity : class, IIdAssignableEntity, IHasContext<TContext>, INotifyPropertyChanged {

        /// <summary>
        /// Set only by the connection constructor. It stays null for sets built from a sequence or
        /// left empty, and SaveChanges then throws.
        /// </summary>
        protected TallaZa.Data.SQLite.SQLiteConnection dbConnection;
        /// <summary>
        /// Always above every id present when the set was built.
        /// </summary>
        protected int nextId;

        /// <summary>Changeを個別に記録する。Track用の機能と言っても、良いかも知れない。</summary>
        protected ChangeTracker changeTracker;


        public ChangeableEntitySetBase(TContext context, TallaZa.Data.SQLite.SQLiteConnection dbConnection) : base(context, dbConnection) {
            this.dbConnection = dbConnection;
            Initialize();
        }

	    public ChangeableEntitySetBase(TContext context, IEnumerable<TEntity> entities) : base(context, entities) {
					Initialize();
			}

        public ChangeableEntitySetBase(TContext context) : base(context) {
					Initialize();
			}

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event Action<object, TEntity, PropertyChangedEventArgs> EntityPropertyChanged;

        /// <summary>
        /// Example: loaded ids 3 and 7 make nextId 8, and an empty set starts at 1. Loaded entities
        /// are tracked as Unchanged, so SaveChanges, which reads only Deleted, Added and Modified,
        /// leaves them alone until their state changes.
        /// </summary>
        private void Initialize() {
            if (idToEntity.Count > 0) {
                nextId = idToEntity.Keys.Max() + 1;
            }
            else {
                nextId = 1;
            }

            changeTracker = new ChangeTracker();
            foreach (var x in idToEntity.Values) {
                changeTracker.Track(x, ChangeTrackingEntityState.Unchanged);
                x.PropertyChanged += Entity_PropertyChanged;
            }

        }
        /// <summary>
        /// Passes this set and keyPropName to the ObservingEntityLookup factory, so the lookup can
        /// follow this set's change events.
        /// </summary>
        public override IEntityLookup<TKey, TEntity> MakeLookup<TKey>(string keyPropName, Func<TEntity, TKey> keyPropSelector, IEqualityComparer<TKey> equalityComparer = null) {
            return ObservingEntityLookup.Create(this, keyPropName, keyPropSelector, equalityComparer);
        }
        public override IEntityLookup<TKey, TEntity> MakeLookupIgnoringNull<TKey>(string keyPropName, Func<TEntity, TKey?> keyPropSelector, IEqualityComparer<TKey> equalityComparer = null) {
            return ObservingEntityLookup.CreateIgnoringNull(this, keyPropName, keyPropSelector, equalityComparer);
        }

        /// <summary>
        /// Returns the current value, then advances it, so consecutive calls give 8, 9, 10 and so
        /// on. It takes no lock itself.
        /// </summary>
        public int GetNextId() {
            var ret = nextId;
            ++nextId;
            return ret;
        }

        /// <summary>
        /// OnClearing runs first so overrides still see the entities. Handlers are detached before
        /// the maps are cleared, because Entities is a live view of sortedEntities and is empty
        /// afterwards. The Reset notification makes observing lookups rebuild, and everything is
        /// then marked Deleted so the next SaveChanges can delete the rows.
        /// </summary>
        protected void ClearInternal() {
            OnClearing(Entities);

            for (int i = 0; i < Entities.Count; ++i) {
                var x = Entities[i];
                x.PropertyChanged -= Entity_PropertyChanged;
            }
            idToEntity.Clear();
            sortedEntities.Clear();
            
            if (CollectionChanged != null) {
                var ea = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
                CollectionChanged(this, ea);
            }
            changeTracker.MarkAllAsDeleted();
        }

        /// <summary>
        /// An unknown id returns false and changes nothing.
        /// </summary>
        protected virtual bool RemoveInternal(int id) {
            var entity = Get(id);
            if (entity == null) return false;
            return RemoveInternal(entity);
        }

        /// <summary>
        /// A null sequence throws before any removal; otherwise each item goes through the
        /// single-entity overload.
        /// </summary>
        protected virtual void RemoveInternal(IEnumerable<TEntity> items) {
            if (items == null) throw new ArgumentNullException("items");

            foreach (var x in items) RemoveInternal(x);
        }


        /// <summary>
        /// データベースに変更を反映します。<br/>
        /// runInTransaction が false なら、すでにトランザクション中でも、例外は発生しなくなります。
        /// </summary>
        public virtual void SaveChanges(bool runInTransaction) {
            if (dbConnection == null) throw new InvalidOperationException("has no db connections.");

            // トランザクション中であることを確かめ、もしまだトランザクション中でないならば、トランザクションを開始してから、処理を続けましょう。
            dbConnection.RunInTransactionIf(runInTransaction, () => {
                // このset中での削除したもの。
                var toRemove = changeTracker.GetTargetsWith(ChangeTrackingEntityState.Deleted);
                // Deletes run first, so if an id shows up both as deleted and as added, the later
                // upsert leaves its row in place.
                foreach (var x in toRemove) {
                    dbConnection.Delete(x);
                }

                // DBに変更が反映されるようにする。
                var toAddOrModify = changeTracker.GetTargetsWith(ChangeTrackingEntityState.Added)
                    .Concat(changeTracker.GetTargetsWith(ChangeTrackingEntityState.Modified)).Cast<TEntity>()
                    .Where(x => ShouldSave(x));
                // INSERT OR REPLACE overwrites any row with the same primary key, so new and
                // modified entities share one write. ShouldSave lets a subclass leave some out.
                dbConnection.InsertAll(toAddOrModify, "OR REPLACE", false);


                // Reached only if every write succeeded; if a write throws, the tracked states
                // remain.
                changeTracker.ClearState( true );
            } );
        }


        // ================


        protected virtual void Entity_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Re-raises with this set as sender and the original sender cast to TEntity.
            if (EntityPropertyChanged != null) {
                EntityPropertyChanged(this, (TEntity)sender, e);
            }
        }

        protected virtual bool ShouldSave(TEntity entity) {
            return true;
        }

        /// <summary>
        /// Empty hooks for subclasses to override.
        /// </summary>
        protected virtual void OnNewEntity(TEntity entity) { }
        protected virtual void OnRemovedEntry(TEntity entity) { }

        protected virtual void OnClearing(IList<TEntity> entities) { }
    }
}
