/*
 * Holds the pet settings table, which is read as one row.
 */
using System.Collections.Generic;

using TallaZa.Data.SQLite;
using TallaZa.Data;

public class PetSettingsSet : DbEntitySet<GameContext, PetSettings> {
    #region Initialize
    
    public PetSettingsSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection) {
        Initialize_Generated();
    }
    
    public PetSettingsSet(GameContext context, IEnumerable<PetSettings> entities) : base(context, entities) {
        
        Initialize_Generated();
    }
    
    public PetSettingsSet(GameContext context) : base(context) {
        
        Initialize_Generated();
    }
    
    
    void Initialize_Generated()
    {
        
    }

    
    #endregion // Initialize

	/// <summary>
	/// テーブルデータが存在しないことを想定しています。
	/// 考えられる状況としてはInitializeServiceにてファイルに残したデータの読み込みが失敗した場合等になります。
	/// </summary>
	public PetSettings SingleOrDefault()
	{
		// Unlike the other status set, nothing adds a default row here, so an empty table gives
		// null. More than one row also gives null, and callers must handle that.
		if (this.Entities.Count == 1)
		{
			return this.Entities[0];
		}
		return null;
	}
}
