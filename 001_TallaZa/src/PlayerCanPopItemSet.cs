/*
 * Holds the player's CanPopItem records, indexed by section number, and creates new ones from
 * master Item data. Every constructor builds the SectionNum lookup first and then runs
 * FixIntegrityIfNeed on each loaded record, so the lookup exists before any repair work runs. The
 * scene-based queries scan the whole set rather than using the lookup.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using EVVEVEX;

public class PlayerCanPopItemSet
        : ChangeableEntitySetBase<StreetContext, PlayerCanPopItem>
{
    /// <summary>
    /// Keyed only by SectionNum, so records with the same section number in different scenes share
    /// one key, and FindBySectionNum returns whichever of them comes first.
    /// </summary>
    private IEntityLookup<int, PlayerCanPopItem> lookupBySectionNum;

    public PlayerCanPopItemSet(StreetContext context, SQLiteConnection dbConnection)
        : base(context, dbConnection)
    {
        Initialize_Generated();
        Initialize();
    }

    public PlayerCanPopItemSet(StreetContext context, IEnumerable<PlayerCanPopItem> entities)
        : base(context, entities)
    {
        Initialize_Generated();
        Initialize();
    }

    public PlayerCanPopItemSet(StreetContext context)
        : base(context)
    {
        Initialize_Generated();
        Initialize();
    }

    private void Initialize_Generated()
    {
        lookupBySectionNum = this.MakeLookup<int>("SectionNum", x => x.SectionNum);
    }

    public PlayerCanPopItem FindBySectionNum(int key)
    {
        return lookupBySectionNum[key].FirstOrDefault();
    }

    public EntityLookupResult<PlayerCanPopItem> FindAllBySectionNum(int key)
    {
        return lookupBySectionNum[key];
    }

    private void Initialize()
    {
        for (int i = 0; i < Entities.Count; i++)
        {
            // Repairs only the records present at construction; records added later through
            // AddItem do not pass through this step.
            Entities[i].FixIntegrityIfNeed();
        }
    }

    public PlayerCanPopItem AddItem(Item masterItem, int sectionNum, scenes_id sceneId)
    {
        var newItem = new PlayerCanPopItem(masterItem, sectionNum, sceneId);
        // A new item starts with the master item's full tap allowance; for example,
        // CanPopItemMaxTapNum 3 gives CanTapNum 3.
        newItem.CanTapNum = masterItem.CanPopItemMaxTapNum;
        AddInternal(newItem);
        return newItem;
    }

    public PlayerCanPopItem GetItem(int sectionNum, scenes_id sceneId)
    {
        // Matches both section and scene, unlike FindBySectionNum, and returns null when no record
        // has that pair.
        return this.FirstOrDefault(x => x.SectionNum == sectionNum && x.SceneId == sceneId);
    }

    public IEnumerable<PlayerCanPopItem> GetAllIn(scenes_id scene)
    {
        return this.Where(x => x.SceneId == scene);
    }

    public IEnumerable<PlayerCanPopItem> GetAllIn(scenes_id[] scenes)
    {
        // Filtering is deferred until the result is enumerated, and an empty scenes array yields
        // no items.
        return this.Where(x =>
        {
            for (int i = 0; i < scenes.Length; i++)
            {
                if (scenes[i] == x.SceneId)
                {
                    return true;
                }
            }
            return false;
        });
    }

    public int Count(scenes_id sceneId)
    {
        return this.Count(x => x.SceneId == sceneId);
    }
}
