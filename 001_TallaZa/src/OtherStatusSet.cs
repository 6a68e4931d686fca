/*
 * Holds the game's other status records, which the constructors make sure are never left empty.
 * After the generated setup, Initialize adds one default OtherStatus if no record was loaded, so
 * SingleOrDefault normally finds exactly one.
 */
using System.Collections;
using System.Collections.Generic;

using TallaZa.Data.SQLite;
using TallaZa.Data;

/// <summary>
/// Game保持情報
/// </summary>
public class OtherStatusSet : ChangeableEntitySetBase<StreetContext,OtherStatus>
{
    #region Initialize
    
    public OtherStatusSet(StreetContext context, SQLiteConnection dbConnection) : base(context, dbConnection) {
        Initialize_Generated();
		Initialize();
    }
    
    public OtherStatusSet(StreetContext context, IEnumerable<OtherStatus> entities) : base(context, entities) {
        
        Initialize_Generated();
		Initialize();
    }
    
    public OtherStatusSet(StreetContext context) : base(context) {
        
        Initialize_Generated();
		Initialize();
    }
    
    
    void Initialize_Generated()
    {
    }

    
    #endregion // Initialize

	//おそらく要素が1つしかないので。
	public OtherStatus SingleOrDefault()
	{
		// Returns null unless there is exactly one record, so two records also give null.
		if (this.Entities.Count == 1)
		{
			return this.Entities[0];
		}
		return null;
	}

	//要素が0ならば初期化してAddInternal()
	private void Initialize()
	{
		// Runs after Initialize_Generated in every constructor; a set that already has data is
		// left unchanged.
		if (this.Count == 0)
		{
			//初期化
			this.AddInternal(new OtherStatus());
		}
	}
}
