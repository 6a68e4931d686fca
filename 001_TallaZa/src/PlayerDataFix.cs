/*
 * Describes a data fix as a set of filter conditions plus the queries to run. Execute applies it
 * to the given connection, inside a transaction when useTransaction is true. It checks every
 * filter, and it runs the queries in order only when all filters pass. It returns whether they
 * ran. Filters and Queries are lookups by this Id, so Context must be attached first.
 */
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class PlayerDataFix : IEntity, IHasContext<GameContext>
{
    #region fields

    [Column("id")]	public int Id {get; set;}
    [Column("fix_only_once")]	public bool FixOnlyOnce {get; set;}

    #endregion
    public GameContext Context {get; set;}

    #region extensions

    public System.Collections.Generic.IEnumerable<PlayerDataFixFilterQuery> Filters
    {
        get {
            // Lazy LINQ filter over the context's set, re-evaluated on each enumeration.
            return Context.PlayerDataFixFilterQueries.Where(x => x.PlayerDataFixId == Id);
        }
    }

    public System.Collections.Generic.IEnumerable<PlayerDataFixQuery> Queries
    {
        get {
            return Context.PlayerDataFixQueries.Where(x => x.PlayerDataFixId == Id);
        }
    }

    #endregion
    
    public bool Execute(SQLiteConnection dbConnection, bool useTransaction)
    {
        bool rewritten = false;
        
        dbConnection.RunInTransactionIf(useTransaction, () =>
        {
            // All returns true for an empty sequence, so a fix with no filter rows always runs its
            // queries.
            if(Filters.All(x => x.IsConditionSatisfied(dbConnection)))
            {
                // Set inside the lambda so the outer method can report that the queries ran.
                rewritten = true;
                foreach(var query in Queries)
                {
                    query.Execute(dbConnection);
                }
            }
        });

        return rewritten;
    }
}
