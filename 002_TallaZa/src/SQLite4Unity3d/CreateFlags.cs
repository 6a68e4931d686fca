namespace SQLite4Unity3d
{
    using System;

    [Flags]
    public enum CreateFlags
    {
        None = 0,
        ImplicitPK = 1, // create a primary key for field called 'Id' (Orm.ImplicitPkName)
        ImplicitIndex = 1 << 1, // create an index for fields ending in 'Id' (Orm.ImplicitIndexSuffix)
        /// <summary>
        /// Equals ImplicitPK | ImplicitIndex (1 | 2 = 3); update it if either value changes.
        /// </summary>
        AllImplicit = 3, // do both above

        AutoIncPK = 1 << 2 // force PK field to be auto inc
    }
}
