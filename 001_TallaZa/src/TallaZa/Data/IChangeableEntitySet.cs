/*
 * Entity sets whose changes can be saved, optionally in a transaction. The generic form adds
 * collection-change and per-entity property-change notifications, and an enum names the tracking
 * states.
 */
using System;

namespace TallaZa.Data
{
    public interface IChangeableEntitySet<TEntity> : IChangeableEntitySet, System.Collections.Specialized.INotifyCollectionChanged, IEntitySet<TEntity> where TEntity:IEntity
    {
        /// <summary>
        /// Carries the sender, the changed entity and the standard property-change arguments.
        /// </summary>
        event Action<object, TEntity, System.ComponentModel.PropertyChangedEventArgs> EntityPropertyChanged;
    }

    public interface IChangeableEntitySet : IEntitySet
    {
        void SaveChanges(bool runInTransaction);
    }

    public enum ChangeTrackingEntityState
    {
        Unchanged,
        Added,
        Deleted,
        Modified
    }
}
