/*
 * Runs item auto-collection for collector buildings. Start allows one collection per building.
 * OnReceived and OnBeforeCollectorRemove tear collections down, and OnReceived also flushes their
 * entries through the entry set. After all sets have loaded, any collection whose building is
 * missing, or is not an ItemAutoCollector, is removed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TallaZa.Data;

public partial class PlayerItemAutoCollectionSet
{
    private void Initialize()
    {
        Context.AllEntitySetLoaded += _ =>
        {
            FixIntegrities();
        };
    }

    private void FixIntegrities()
    {
        List <int>removings = null;
        
        foreach (var nut in this)
        {
            // A collection is kept only when its building still exists and is an
            // ItemAutoCollector; for example, a building that now has another type gets its
            // collection dropped.
            if (nut.PlayerBuilding == null || nut.PlayerBuilding.BuildingType != buildings_building_type.ItemAutoCollector)
            {
                removings = removings ?? new List<int>();
                removings.Add(nut.Id);
            }
        }

        if (removings != null)
        {
            foreach (var removing in removings)
            {
                RemoveInternal(removing);
            }
        }
    }

    public PlayerItemAutoCollection Start(PlayerItemAutoCollectorBuilding byPlayerBuilding)
    {
        // Each building may hold one collection, so a second Start for the same building throws
        // instead of adding a duplicate.
        if (FindByPlayerBuilding(byPlayerBuilding) != null)
        {
            throw new InvalidOperationException("Already collecting by " + byPlayerBuilding.Id);
        }
        
        var entity = new PlayerItemAutoCollection(byPlayerBuilding);
        // The entity is in the set before Start runs and before the start is logged as an
        // activity.
        AddInternal(entity);
        entity.Start();
        Context.PlayerActivities.ItemAutoCollectionStart(entity);
        return entity;
    }

    public PlayerItemAutoCollection FindByPlayerBuilding(PlayerItemAutoCollectorBuilding playerBuilding)
    {
        return FindByPlayerBuildingId(playerBuilding.Id);
    }

    internal void OnReceived(PlayerItemAutoCollection entity)
    {
        // The activity is logged first, while the entity is still in the set. Its entries are
        // flushed only after the parent itself has been removed.
        Context.PlayerActivities.ItemAutoCollectionReceived(entity);
        
        RemoveInternal(entity);
        
        Context.PlayerItemAutoCollectionEntries.OnCollectionReceived(entity);
    }

    internal void OnBeforeCollectorRemove(PlayerItemAutoCollectorBuilding collector)
    {
        var collectorItemSets = FindAllByPlayerBuildingId(collector.Id);

        foreach (var itemSet in collectorItemSets)
        {
            // Each collection is told it was cancelled before it leaves the set. ToList then
            // snapshots the lookup result for removal.
            itemSet.OnCancelled();

        }

        RemoveInternal(collectorItemSets.ToList());
    }

    public bool IsBlockingItemSpawnAt(scenes_id sceneID, int section)
    {
        // Linear scan that returns true on the first collection that blocks the section; an empty
        // set gives false.
        for (int i = 0; i < Entities.Count; i++)
        {
            var c = Entities[i];
            if (c.IsBlockingItemSpawnAt(sceneID, section))
            {
                return true;
            }
        }

        return false;
    }
}
