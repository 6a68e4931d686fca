/*
 * Entity set filled from a SQLite table, from a given sequence or left empty. It indexes each
 * entity by Id and assigns it the owning context.
 */
namespace TallaZa.Data {
    using System.Collections.Generic;
    using System;
    using TallaZa.Data.SQLite;
    using System.Linq;
    
    public class DbEntitySet<TContext, TEntity> : EntitySet<TContext,TEntity>
        where TContext : DbContext
        where TEntity : class, IEntity, IHasContext<TContext> {

    	public DbEntitySet(TContext context, SQLiteConnection dbConnection) {
    		// OnLoading runs before the table is read. Because it is called from the constructor,
    		// an override runs before the body of any derived class's constructor.
    		OnLoading(dbConnection);

    		var entities = dbConnection.Table<TEntity>();
    		Initialize(context, entities);
    	}

    	public DbEntitySet(TContext context, IEnumerable<TEntity> entities) {
    		Initialize(context, entities);
    	}

    	public DbEntitySet(TContext context) {
            Initialize(context, Enumerable.Empty<TEntity>());
    	}

    	private void Initialize(TContext context, IEnumerable<TEntity> entities) {
    		if (context == null) throw new ArgumentNullException("context");
    		if (entities == null) throw new ArgumentNullException("entities");

    		this.Context = context;

    		idToEntity = new Dictionary<int, TEntity>();
    		sortedEntities = new SortedList<int, TEntity>();
    		
    		foreach (var x in entities) {
    			// For a duplicate Id, the entity read last is the one kept.
    			idToEntity[x.Id] = x;
    			sortedEntities[x.Id] = x;
    		}

    		foreach (var x in idToEntity.Values) {
    			x.Context = context;
    		}

    	}

		protected virtual void OnLoading(SQLiteConnection dbConnection) {

		}

    }

}
