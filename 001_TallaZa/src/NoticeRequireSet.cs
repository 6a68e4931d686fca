using UniLinq;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
/// <summary>
/// Holds NoticeRequire rows and files them in a lookup keyed on NoticeId, so the requirements of
/// one notice can be read directly.
/// </summary>
public class NoticeRequireSet : DbEntitySet<GameContext, NoticeRequire>
{
    private IEntityLookup<int, NoticeRequire> lookupByNoticeId;

    public NoticeRequireSet(GameContext context, SQLiteConnection dbConnection)
        : base(context, dbConnection)
    {
        Initialize_Generated();
    }

    public NoticeRequireSet(GameContext context, System.Collections.Generic.IEnumerable<NoticeRequire> entities)
        : base (context, entities)
    {
        Initialize_Generated();
    }

    public NoticeRequireSet(GameContext context)
        : base (context)
    {
        Initialize_Generated();
    }
    
    void Initialize_Generated()
    {
        // Every constructor builds this after its base constructor; the lambda supplies each row's
        // notice id as the key.
        lookupByNoticeId = MakeLookup("NoticeId", x => x.NoticeId);
    }
    
    public NoticeRequire FindByNoticeId(int key)
    {
            // When a notice has several requirements only the first the lookup yields comes back;
            // none gives the default.
            return lookupByNoticeId[key].FirstOrDefault();
    }
    
    public EntityLookupResult<NoticeRequire> FindAllByNoticeId(int key)
    {
        return lookupByNoticeId[key];
    }
    
}
