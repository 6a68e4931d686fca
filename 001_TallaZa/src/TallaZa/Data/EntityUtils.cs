/*
 * Reflection helpers that resolve table names through TableAttribute, plus small identity and
 * context checks. A set type is mapped to its entity type by the first IEntitySet<> interface
 * found, walking up base classes if needed. The table name then comes from that entity type's
 * attribute, searched with inheritance.
 */
using System;
using System.Linq;
using TallaZa.Support.Reflection;

namespace TallaZa.Data
{
	public static class EntityUtils
	{
		public static bool IsOwnedByFriendStreet( this IHasContext<StreetContext> entity)
		{
			var context = entity.Context;
			if( context==null )
			{
				// It throws instead of returning false when the context has not been assigned yet.
				throw new InvalidOperationException( "Context is not yet set." );
			}
			return context.IsFriendStreet;
		}
		
		public static Type GetEntityTypeFromEntitySetType( Type entitySetType )
		{
			// When several IEntitySet<> interfaces are implemented, the first in GetInterfaces
			// order decides the entity type.
			var interfaceType = entitySetType.GetInterfaces().FirstOrDefault( x => x.IsGenericType && x.GetGenericTypeDefinition()==typeof(IEntitySet<>) );
			if( interfaceType!=null )
			{
				return interfaceType.GetGenericArguments()[ 0 ];
			}
			
			var baseType = entitySetType.BaseType;
			if( baseType==null )
			{
				return null;
			}
			return GetEntityTypeFromEntitySetType( baseType );
		}
		
		public static Type GetBaseEntityTypeQualifiedAsTable( Type entityType )
		{
			// Inheritance is off here, so base classes are walked by hand to return the nearest
			// type that itself declares TableAttribute, or null if none does.
			var attr = ReflectionUtils.GetCustomAttribute<TableAttribute>( entityType, false );
			if( attr==null )
			{
				var baseType = entityType.BaseType;
				if( baseType==null )
				{
					return null;
				}
				return GetBaseEntityTypeQualifiedAsTable( baseType );
			}else
			{
				return entityType;
			}
		}
		
		public static string GetTableName( this IEntity entity )
		{
			return GetTableNameFromEntityType( entity.GetType() );
		}
		
		public static string GetTableName( this IEntitySet entitySet )
		{
			return GetTableNameFromEntitySetType( entitySet.GetType() );
		}
		
		public static string GetTableNameFromEntityType( Type entityType )
		{
			// Inheritance is on, so an attribute on a base class also names the table for derived
			// entity types.
			var attr = ReflectionUtils.GetCustomAttribute<TableAttribute>( entityType, true );
			if( attr==null )
			{
				return null;
			}else
			{
				return attr.Name;
			}
		}

		public static string GetTableNameFromEntitySetType( Type entitySetType )
		{
			var entityType = GetEntityTypeFromEntitySetType( entitySetType );
			if( entityType==null )
			{
				return null;
			}else
			{
				return GetTableNameFromEntityType( entityType );
			}
		}
		
		public static bool EqualsId(IIdAssignableEntity a , IIdAssignableEntity b)
		{
			if(a == null)
			{
				// Two nulls count as equal, and null against non-null counts as unequal.
				return (b == null);
			}
			else
			{
				return b != null && a.Id == b.Id;
			}
		}
	}
}
