/*
 * Extends Context with a SQLite connection. Entity set properties also marked
 * DbEntitySetPropertyAttribute are built through their (context, SQLiteConnection) constructor.
 * LoadAll is a coroutine that loads every such set while spreading the work across frames.
 * Load<TEntity> loads one set, and SaveChanges writes back sets whose attribute passes the
 * SaveToDb check. Each public operation throws when no connection is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using TallaZa.Data.SQLite;
using UnityEngine;
using TallaZa.Support.Reflection;

namespace TallaZa.Data
{
    public abstract class DbContext : Context
    {
        #region Fields

        protected SQLiteConnection dbConnection;
        /// <summary>
        /// Filled in the constructor for database-backed sets only. Load relies on an entry
        /// existing for each property carrying the attribute.
        /// </summary>
        protected Dictionary<Type, ConstructorInfo> constructors_Context_SQLiteConnection
            = new Dictionary<Type, ConstructorInfo>();

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dbConnection">Database connection.</param>
        protected DbContext(SQLiteConnection dbConnection)
            : this()
        {
            // Chaining to the parameterless constructor first means the base scan and the SQLite
            // constructor check both finish before the connection is stored.
            this.dbConnection = dbConnection;
        }

        /// <summary>
        /// The base constructor has already filled entitySetProperties, which is why this loop can
        /// filter it. A context built only through this constructor has no connection, and the
        /// operations below throw until one is set.
        /// </summary>
        protected DbContext()
        {
            var contextType = this.GetType();

            foreach (var entitySetProp in entitySetProperties.Where(x => x.HasPropertyAttribute<DbEntitySetPropertyAttribute>()))
            {
                var entitySetType = entitySetProp.EntitySetType;
                var constructorInfo = entitySetType.GetConstructor(new[] { contextType, typeof(SQLiteConnection) });

                if (constructorInfo == null)
                {
                    throw new InvalidOperationException(string.Format("Entity Set {0} must have a constructor {0}({1}, {2})", entitySetType.Name, contextType, typeof(SQLiteConnection)));
                }

                constructors_Context_SQLiteConnection[entitySetType] = constructorInfo;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised each time Load builds a new set, with this context as sender.
        /// </summary>
        public event Action<object, ContextEntitySetLoadedEventArgs> EntitySetLoaded;
        /// <summary>
        /// Raised once at the end of LoadAll, after the loop over database sets.
        /// </summary>
        public event Action<object> AllEntitySetLoaded;

        #endregion

        #region Operations
        /// <summary>
        /// Yields once before loading, then yields again whenever elapsed time passes 95% of the
        /// target frame time. Example: targetFrameRate 60 gives 16.7 ms, so it yields after a load
        /// that pushes the stopwatch past about 15.8 ms. A value of -1 makes the threshold
        /// negative, so it yields after every set. A value of 0 makes the threshold infinite, so no
        /// further yields happen.
        /// </summary>
        public virtual IEnumerator LoadAll(bool forceRefresh = false)
        {
            if (dbConnection == null)
            {
                throw new InvalidOperationException("This context has no DB Connections.");
            }

            var targetFrameTime = 1.0f / Application.targetFrameRate;
            var frameStopWatch = new System.Diagnostics.Stopwatch();
            frameStopWatch.Start();
            yield return null;

            foreach (var entitySetProp in entitySetProperties)
            {
                if (!entitySetProp.HasPropertyAttribute<DbEntitySetPropertyAttribute>())
                {
                    continue;
                }

                // Sets already loaded are kept unless forceRefresh is true.
                Load(entitySetProp, forceRefresh);

                if (frameStopWatch.ElapsedMilliseconds > targetFrameTime*1000 * 0.95f)
                {
                    frameStopWatch.Reset();
                    frameStopWatch.Start();
                    yield return null;
                }
            }

            if (AllEntitySetLoaded != null)
            {
                AllEntitySetLoaded(this);
            }
        }

        public virtual void Load<TEntity>(bool forceRefresh = false)
            where TEntity : IEntity
        {
            if (dbConnection == null)
            {
                throw new InvalidOperationException("This context has no DB Connections.");
            }

            // Matches on entity type only. A property of that type without
            // DbEntitySetPropertyAttribute makes the inner Load throw ArgumentException.
            var entitySetProp = entitySetProperties.FirstOrDefault(x => x.EntityType == typeof(TEntity));
            if (entitySetProp == null)
            {
                throw new ArgumentException("This context has no entity set properties of " + typeof(TEntity), "TEntity");
            }

            Load(entitySetProp, forceRefresh);
        }

        protected virtual void Load(EntitySetProperty entitySetProp, bool forceRefresh)
        {
            if (dbConnection == null)
            {
                throw new InvalidOperationException("dbConnection not attached");
            }

            if (!entitySetProp.HasPropertyAttribute<DbEntitySetPropertyAttribute>())
            {
                throw new ArgumentException(entitySetProp.PropertyInfo.Name + " Property must be marked with DbEntitySetProperty");
            }

            var existing = entitySetProp.GetEntitySet(this);

            // A refresh replaces the property with a new set, and the old instance is not saved
            // here.
            if (existing == null || forceRefresh)
            {
                var constructorInfo = constructors_Context_SQLiteConnection[entitySetProp.EntitySetType];
                var entitySet = (IEntitySet)constructorInfo.Invoke(new object[] { this, dbConnection });
                entitySetProp.SetEntitySet(this, entitySet);

                OnEntitySetLoaded(entitySet);
            }
        }

        public virtual void SaveChanges(bool runInTransaction = true)
        {
            if (dbConnection == null)
            {
                throw new InvalidOperationException("This context has no DB Connection.");
            }

            // Only sets whose DbEntitySetPropertyAttribute passes the SaveToDb check are selected.
            var entitySets = entitySetProperties.Where(x => x.HasPropertyAttribute<DbEntitySetPropertyAttribute>(attr => attr.SaveToDb))
                .Select(x => x.GetEntitySet(this))
                .Compact();

            dbConnection.RunInTransactionIf(runInTransaction, () =>
            {
                // The foreach casts each set to IChangeableEntitySet, so a selected set that does
                // not implement it throws InvalidCastException. Each set receives false, and the
                // transaction choice is made once here around all of them.
                foreach (IChangeableEntitySet entitySet in entitySets)
                {
                    entitySet.SaveChanges(false);
                }
            });
        }



        private void OnEntitySetLoaded(IEntitySet entitySet)
        {
            if (EntitySetLoaded != null)
            {
                var args = new ContextEntitySetLoadedEventArgs
                {
                    EntitySet = entitySet
                };

                EntitySetLoaded(this, args);
            }
        }

        #endregion
    }
}


namespace TallaZa.Data
{
    /// <summary>
    /// Carries the set just built by Load to EntitySetLoaded handlers.
    /// </summary>
    public class ContextEntitySetLoadedEventArgs : EventArgs
    {
        #region Properties

        public IEntitySet EntitySet { get; set; }

        #endregion
    }
}
