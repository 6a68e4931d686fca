/*
 * Typed set of LuckyFriendReward rows over the game context, with no lookups or queries beyond its
 * base. It is built from a SQLite connection, from given entities, or from the context alone.
 */
using UniLinq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
public class LuckyFriendRewardSet : DbEntitySet<GameContext, LuckyFriendReward>
{

    public LuckyFriendRewardSet(GameContext context, SQLiteConnection dbConnection)
        : base(context, dbConnection)
    {
        Initialize_Generated();
    }

    public LuckyFriendRewardSet(GameContext context, System.Collections.Generic.IEnumerable<LuckyFriendReward> entities)
        : base (context, entities)
    {
        Initialize_Generated();
    }

    public LuckyFriendRewardSet(GameContext context)
        : base (context)
    {
        Initialize_Generated();
    }
    
    void Initialize_Generated()
    {
    }
}
