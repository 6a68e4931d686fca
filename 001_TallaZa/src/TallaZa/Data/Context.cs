/*
 * Base for data contexts whose entity sets are public properties marked with
 * EntitySetPropertyAttribute. The constructor finds those properties by reflection on the runtime
 * type and caches the constructors each set type must provide. CreateFromDictionaries and
 * CreateSet later invoke the cached (context, IEnumerable<entity>) constructor to build a set and
 * store it back into its property. Subclasses query the discovered properties and their attributes
 * through the protected helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using System.Linq;
using TallaZa.Data.Dictionary;
using TallaZa.Support.Reflection;

namespace TallaZa.Data
{
    public abstract class Context
    {
        #region Fields

        /// <summary>
        /// Filled by the base constructor before any derived constructor body runs, so subclasses
        /// can iterate it in their own constructors.
        /// </summary>
        protected List<EntitySetProperty> entitySetProperties = new List<EntitySetProperty>();

        /// <summary>
        /// Keyed by entity set type. Each value is a constructor taking only the context.
        /// </summary>
        protected Dictionary<Type, ConstructorInfo> constructors_Context
            = new Dictionary<Type, ConstructorInfo>();

        protected Dictionary<Type, ConstructorInfo> constructors_Context_IEnumerable
            = new Dictionary<Type, ConstructorInfo>();

        #endregion

        #region Constructors

        /// <summary>
        /// GetType returns the concrete context, so the derived type's properties are scanned. A
        /// marked property whose set type lacks either required constructor makes construction
        /// throw InvalidOperationException.
        /// </summary>
        protected Context()
        {
            var contextType = this.GetType();

            foreach (var property in contextType.GetProperties())
            {
                var entitySetPropAttr = property.GetCustomAttribute<EntitySetPropertyAttribute>(true);
                if (entitySetPropAttr == null)
                {
                    continue;
                }

                var entitySetType = property.PropertyType;

                var entitySetProp = new EntitySetProperty(contextType, entitySetType, property);
                entitySetProperties.Add(entitySetProp);

                // The parameter type is the concrete context type, so a set declared on context X
                // must accept an X.
                var constructorInfo = entitySetType.GetConstructor(new[] { contextType });
                if (constructorInfo == null)
                {
                    throw new InvalidOperationException(string.Format("Entity Set {0} must have a constructor {0}({1})", entitySetType.Name, contextType));
                }
                constructors_Context[entitySetType] = constructorInfo;

                var entityType = entitySetProp.EntityType;
                // Builds the closed IEnumerable parameter type at runtime. For entity type E, the
                // set needs a (context, IEnumerable<E>) constructor.
                var constructorInfo2 = entitySetType.GetConstructor(new[] { contextType, typeof(IEnumerable<>).MakeGenericType(entityType) });
                if (constructorInfo2 == null)
                {
                    throw new InvalidOperationException(string.Format("Entity Set {0} must have a constructor {0}({1}, IEnumerable<{2}>)", entitySetType.Name, contextType, entityType));
                }
                constructors_Context_IEnumerable[entitySetType] = constructorInfo2;
            }
        }
        #endregion

        #region Operations

        /// <summary>
        /// Builds a context of type T from rows grouped by table name. Each marked set looks up its
        /// table name, and absent tables are skipped, leaving that property as the context
        /// initialised it. Example: two row dictionaries under a set's table yield that set
        /// constructed over two converted entities.
        /// </summary>
        public static T CreateFromDictionaries<T>(IDictionary<string, IEnumerable<IDictionary<string, object>>> data)
            where T : Context, new()
        {
            var context = new T();
            var dicConverter = new DictionaryConverter();

            foreach (var entitySetProp in context.entitySetProperties)
            {
                var entitySetType = entitySetProp.EntitySetType;
                var tableName = EntityUtils.GetTableNameFromEntitySetType(entitySetType);

                IEnumerable<IDictionary<string, object>> dicList;
                if (!data.TryGetValue(tableName, out dicList)) continue;

                var entityType = entitySetProp.EntityType;
                // Deferred: rows are converted only when the constructed set enumerates the
                // sequence.
                var entities = dicList.Select(x => dicConverter.CreateEntityFromDictionary(entityType, x));

                var constructorInfo = context.constructors_Context_IEnumerable[entitySetType];
                // CastEnumerable turns the sequence of objects into IEnumerable<E>, so it matches
                // the constructor's parameter type for Invoke.
                var entitySet = (IEntitySet)constructorInfo.Invoke(new object[] { context, CastEnumerable(entities, entityType) });
                entitySetProp.SetEntitySet(context, entitySet);
            }

            return context;
        }

        public IEntitySet<TEntity> CreateSet<TEntity>(params TEntity[] entities)
            where TEntity : IEntity
        {
            return CreateSet((IEnumerable<TEntity>)entities);
        }

        public IEntitySet<TEntity> CreateSet<TEntity>(IEnumerable<TEntity> entities)
            where TEntity : IEntity
        {
            return (IEntitySet<TEntity>)CreateSet(typeof(TEntity), entities);
        }

        /// <summary>
        /// Picks the first property whose entity type equals entityType exactly. It refuses to
        /// replace a set that is already non-null, so each set can be created only once this way.
        /// </summary>
        public IEntitySet CreateSet(Type entityType, IEnumerable entities)
        {
            var entitySetProp = entitySetProperties.FirstOrDefault(x => x.EntityType == entityType);
            if (entitySetProp == null)
            {
                throw new ArgumentException("This context has no entity set properties of " + entityType, "entityType");
            }

            var entitySet = entitySetProp.GetEntitySet(this);
            if (entitySet != null)
            {
                throw new InvalidOperationException("EntitySet of " + entityType + " already created.");
            }

            var constructorInfo = constructors_Context_IEnumerable[entitySetProp.EntitySetType];
            entitySet = (IEntitySet)constructorInfo.Invoke(new object[] { this, CastEnumerable(entities, entityType) });
            entitySetProp.SetEntitySet(this, entitySet);
            return entitySet;
        }

        private static IEnumerable CastEnumerable(IEnumerable enumerable, Type elementType)
        {
            // Closes Enumerable.Cast over the runtime element type. The cast is lazy, so an
            // element of the wrong type throws only when the set enumerates it.
            return (IEnumerable)typeof(System.Linq.Enumerable).GetMethod("Cast").MakeGenericMethod(elementType)
                                                          .Invoke(null, new object[] { enumerable });
        }

        protected IEnumerable<IEntitySet> GetEntitySets()
        {
            return entitySetProperties.Select(x => x.GetEntitySet(this))
                .Compact();
        }

        protected IEnumerable<Type> GetEntitySetTypes()
        {
            return entitySetProperties.Select(x => x.EntitySetType);
        }

        protected IEnumerable<EntitySetProperty> GetEntitySetPropertiesWithAttribute<TAttribute>()
            where TAttribute : Attribute
        {
            return entitySetProperties.Where(x => x.HasPropertyAttribute<TAttribute>());
        }

        /// <summary>
        /// With ignoreNull true, sets whose property is still null are left out. Passing false
        /// keeps a null for each unset property.
        /// </summary>
        protected IEnumerable<IEntitySet> GetEntitySetsWithAttribute<TAttribute>(bool ignoreNull = true)
            where TAttribute : Attribute
        {
            var sets = GetEntitySetPropertiesWithAttribute<TAttribute>()
                .Select(x => x.GetEntitySet(this));

            if (ignoreNull)
            {
                sets = sets.Where(x => x != null);
            }

            return sets;
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Pairs a reflected entity set property with its set type and the entity type that
        /// EntityUtils derives from it.
        /// </summary>
        protected class EntitySetProperty
        {
            public EntitySetProperty(Type contextType, Type entitySetType, PropertyInfo propertyInfo)
            {
                EntitySetType = entitySetType;
                PropertyInfo = propertyInfo;
                EntityType = EntityUtils.GetEntityTypeFromEntitySetType(entitySetType);
            }

            public Type EntitySetType { get; private set; }
            public Type EntityType { get; private set; }
            public PropertyInfo PropertyInfo { get; private set; }

            public IEntitySet GetEntitySet(Context context)
            {
                // Reads the set through the property's public getter.
                return (IEntitySet)PropertyInfo.GetGetMethod().Invoke(context, null);
            }

            public void SetEntitySet(Context context, IEntitySet entitySet)
            {
                PropertyInfo.SetValue(context, entitySet, null);
            }

            public TAttribute GetPropertyAttribute<TAttribute>()
                where TAttribute : Attribute
            {
                // Looks attributes up with inherit set to true, the same way the Context
                // constructor found EntitySetPropertyAttribute.
                return (TAttribute)Attribute.GetCustomAttribute(PropertyInfo, typeof(TAttribute), true);
            }

            public bool HasPropertyAttribute<TAttribute>()
                where TAttribute : Attribute
            {
                return PropertyInfo.HasAttribute<TAttribute>();
            }

            public bool HasPropertyAttribute<TAttribute>(Func<TAttribute, bool> predicate)
                where TAttribute : Attribute
            {
                return PropertyInfo.HasAttribute(predicate);
            }
        }

        #endregion
    }
}
