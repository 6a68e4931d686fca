/*
 * Holds NoticeIncentive rows and files them in a lookup keyed on NoticeId, so the incentives tied
 * to one notice can be fetched without scanning the set.
 */
using UniLinq;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
public class NoticeIncentiveSet : DbEntitySet<GameContext, NoticeIncentive>
{
    private IEntityLookup<int, NoticeIncentive> lookupByNoticeId;

    public NoticeIncentiveSet(GameContext context, SQLiteConnection dbConnection)
        : base(context, dbConnection)
    {
        Initialize_Generated();
    }

    public NoticeIncentiveSet(GameContext context, System.Collections.Generic.IEnumerable<NoticeIncentive> entities)
        : base (context, entities)
    {
        Initialize_Generated();
    }

    public NoticeIncentiveSet(GameContext context)
        : base (context)
    {
        Initialize_Generated();
    }
    
    void Initialize_Generated()
    {
        // Built after the base constructor in each constructor; the lambda picks each incentive's
        // notice id as its key.
        lookupByNoticeId = MakeLookup("NoticeId", x => x.NoticeId);
    }
    
    public NoticeIncentive FindByNoticeId(int key)
    {
            // Returns the first incentive the lookup yields for the notice, or the default when
            // there is none.
            return lookupByNoticeId[key].FirstOrDefault();
    }
    
    public EntityLookupResult<NoticeIncentive> FindAllByNoticeId(int key)
    {
        return lookupByNoticeId[key];
    }
    
}
