/*
 * Entity set meant to hold a single row. After the base constructor runs, Initialize seeds a row
 * with Id 1 when the set is empty, and SingleOrDefault hands that row out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public partial class PlayerJheonSet : ChangeableEntitySetBase<StreetContext, PlayerJheon>
{
    public PlayerJheonSet(StreetContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
    {
        Initialize_Generated();
        Initialize();
    }

    public PlayerJheonSet(StreetContext context, IEnumerable<PlayerJheon> entities) : base(context, entities)
    {
        Initialize_Generated();
        Initialize();
    }

    public PlayerJheonSet(StreetContext context) : base(context)
    {
        Initialize_Generated();
        Initialize();
    }

    private void Initialize_Generated()
    {
        
    }    

    public PlayerJheon SingleOrDefault()
    {
        // Returns the row only when exactly one exists; zero rows or several rows give null.
        return Entities.Count == 1 ? Entities[0] : null;
    }

    private void Initialize()
    {
        // Count is checked after the base constructor, so the seed row is added only when the set
        // holds no row at that point.
        if (Count == 0)
        {
            PlayerJheon m = new PlayerJheon { Id = 1 };
            AddInternal(m);
        }
    }
}
