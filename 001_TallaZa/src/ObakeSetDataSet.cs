/*
 * Holds obake set rows and filters them to the sets active for a scene.
 */
using System.Collections.Generic;
using System.Linq;

using TallaZa.Data.SQLite;
using TallaZa.Data;

public class ObakeSetDataSet : DbEntitySet<GameContext, ObakeSetData> {
    #region Initialize
    
    public ObakeSetDataSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection) {
        Initialize_Generated();
    }
    
    public ObakeSetDataSet(GameContext context, IEnumerable<ObakeSetData> entities) : base(context, entities) {
        
        Initialize_Generated();
    }
    
    public ObakeSetDataSet(GameContext context) : base(context) {
        
        Initialize_Generated();
    }
    
    
    void Initialize_Generated()
    {
        
    }

    
    #endregion // Initialize
    
    public IEnumerable<ObakeSetData> GetActiveObakeSets(scenes_id sceneId)
    {
        // The filters run lazily, so the player's language and each row's valid period are checked
        // when the result is enumerated, not when this method is called. A row must pass all three
        // conditions.
        return this.Where(sets => sets.IsActiveWithLanguage(Context.Player.Language))
                   .Where(sets => sets.WithinValidPeriod)
                   .Where(sets => sets.SceneId == sceneId);
    }

}
