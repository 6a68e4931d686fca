namespace TallaZa.Data {
    using System;
    using System.Collections.Specialized;

    public abstract partial class ChangeableEntitySetBase<TContext,TEntity> {

        /// <summary>
        /// Adds a new entity: an entity without an id gets the next one, the set's context is attached, and it is
        /// tracked as Added so the next SaveChanges writes it. Lookups hear of it through CollectionChanged.
        /// </summary>
        protected void AddInternal(TEntity entity) {
            if (entity == null) throw new ArgumentNullException("entity");

            if (!entity.IdAssigned) {
                entity.Id = GetNextId();
            } else if (entity.Id >= nextId) {
                nextId = entity.Id + 1;
            }
            if (idToEntity.ContainsKey(entity.Id)) {
                throw new ArgumentException("an entity with id " + entity.Id + " already exists", "entity");
            }

            entity.Context = Context;
            idToEntity[entity.Id] = entity;
            sortedEntities[entity.Id] = entity;

            changeTracker.MarkAsAdded(entity);
            entity.PropertyChanged += Entity_PropertyChanged;

            OnNewEntity(entity);
            if (CollectionChanged != null) {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, entity));
            }
        }

        /// <summary>
        /// Removes the entity held under its id and tracks it as Deleted, so the next SaveChanges deletes its row.
        /// False when the set does not hold it.
        /// </summary>
        protected virtual bool RemoveInternal(TEntity entity) {
            if (entity == null) throw new ArgumentNullException("entity");

            TEntity held;
            if (!idToEntity.TryGetValue(entity.Id, out held) || !ReferenceEquals(held, entity)) {
                return false;
            }
            idToEntity.Remove(entity.Id);
            sortedEntities.Remove(entity.Id);

            entity.PropertyChanged -= Entity_PropertyChanged;
            changeTracker.MarkAsDeleted(entity);

            OnRemovedEntry(entity);
            if (CollectionChanged != null) {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, entity));
            }
            return true;
        }
    }
}
