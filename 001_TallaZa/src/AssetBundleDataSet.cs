/*
 * Holds AssetBundleData entities, which are loaded from a SQLite table, taken from a given
 * sequence or left empty. It adds queries that filter them by download priority, or that ask
 * PlayerScene which bundles a scene needs on the context's street.
 */
using SQLite4Unity3d;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class AssetBundleDataSet : TallaZa.Data.DbEntitySet<TallaZa.Data.GameContext, AssetBundleData>/*GENERATED*/ {
    public AssetBundleDataSet(TallaZa.Data.GameContext context, TallaZa.Data.SQLite.SQLiteConnection dbConnection)/*GENERATED*/
        : base(context, dbConnection) {
        Initialize_Generated();
    }

    public AssetBundleDataSet(TallaZa.Data.GameContext context, IEnumerable<AssetBundleData> entities)/*GENERATED*/
        : base(context, entities) {
        Initialize_Generated();
    }

    public AssetBundleDataSet(TallaZa.Data.GameContext context)/*GENERATED*/
        : base(context) {
        Initialize_Generated();
    }
	
	public IEnumerable<AssetBundleData> GetAssetBundleDataOfPriority( int priority ) {
		// The filter is lazy, so it runs again against the set's current contents each time the
		// result is enumerated.
		return this.Where( x => x.DownloadPriority == priority );
	}
	
	public IEnumerable<AssetBundleData> GetAssetBundlesToRemove() {
		// A DownloadPriority of -1 is what puts a bundle in this list.
		return GetAssetBundleDataOfPriority( -1 );
	}

	/// <summary>
	/// The bundles the player's street needs to show the scene.
	/// </summary>
	public IEnumerable<AssetBundleData> GetAssetBundleDataForScene( scenes_id scene ) {
		return PlayerScene.GetAssetBundleRequirements( this.Context.Street, scene );
	}

	void Initialize_Generated()/*GENERATED*/
    {
    }
}
