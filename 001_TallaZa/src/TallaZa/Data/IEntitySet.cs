using System;
using System.Collections.Generic;
using System.Collections;

namespace TallaZa.Data
{
    /// <summary>
    /// All entity sets implement this interface, making it unaffected by template types
    /// </summary>
    public interface IEntitySet
    {
        /// <summary>
        /// The non-generic enumerator lets callers walk any set without knowing its entity type.
        /// </summary>
        IEnumerator<IEntity> GetEnumerator();
        Type GetEntityType();
    }

    public interface IEntitySet<T> : IEnumerable, IEntitySet, IEnumerable<T> where T : IEntity
    {
        /// <summary>
        /// Looks an entity up by its Id.
        /// </summary>
        T Get(int id);
    }
}
