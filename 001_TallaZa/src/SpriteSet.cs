/*
 * Holds Sprite entities indexed by AssetBundleId. Every constructor builds that index, so sprites
 * belonging to one asset bundle can be fetched singly or all together.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Collections.Generic;
using System.Linq;

public class SpriteSet : DbEntitySet<GameContext, Sprite>
{
	private IEntityLookup<int, Sprite> lookupByAssetBundleId;

	public SpriteSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public SpriteSet(GameContext context, IEnumerable<Sprite> entities)
		: base(context, entities)
	{
		Initialize_Generated();
	}

	public SpriteSet(GameContext context)
		: base(context)
	{
		Initialize_Generated();
	}
	
	private void Initialize_Generated()
	{
		// Keyed on AssetBundleId; built in each constructor before any Find call can run.
		lookupByAssetBundleId = MakeLookup("AssetBundleId", x => x.AssetBundleId);
	}

	public Sprite FindByAssetBundleId(int key)
	{
		// Returns the first sprite of the bundle, or null when the bundle has none.
		return lookupByAssetBundleId[key].FirstOrDefault();
	}

	public EntityLookupResult<Sprite> FindAllByAssetBundleId(int key)
	{
		// Returns every sprite sharing that AssetBundleId.
		return lookupByAssetBundleId[key];
	}

}
