/*
 * Keeps auto-collection entries in step with their parent collection. Once every entity set has
 * loaded, it drops entries whose parent collection is missing. It also replaces a collection's
 * entries wholesale, and flushes them when the collection is received.
 */
using System.Linq;
using System.Collections.Generic;
using TallaZa.Data;

public partial class PlayerItemAutoCollectionEntrySet
{
    private void Initialize()
    {
        // The repair runs only after all sets have loaded, so the PlayerItemAutoCollection
        // reference can resolve.
        Context.AllEntitySetLoaded += _ =>
        {
            FixIntegrities();
        };
    }

    private void FixIntegrities()
    {
        // The list is created lazily, so nothing is allocated when no entry is broken. Ids are
        // gathered first and removed afterwards, because removing inside the foreach would change
        // the set being enumerated.
        List <int>removings = null;
        
        foreach (var entry in this)
        {
            // 破損データを検出
            if (entry.PlayerItemAutoCollection == null)
            {
                removings = removings ?? new List<int>();
                removings.Add(entry.Id);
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

    internal void OnCollectionEntriesChanged(PlayerItemAutoCollection playerItemAutoCollection, IEnumerable<PlayerItemAutoCollectionEntry> entries)
    {
        // ToList snapshots the lookup result before removal, so the old entries are removed in
        // full before the new ones are added.
        RemoveInternal(FindAllByPlayerItemAutoCollectionId(playerItemAutoCollection.Id).ToList());

        foreach (var e in entries)
        {
            AddInternal(e);
        }
    }

    internal void OnCollectionReceived(PlayerItemAutoCollection playerItemAutoCollection)
    {
        // Receive したのでなくなったレコードをフラッシュ
        RemoveInternal(FindAllByPlayerItemAutoCollectionId(playerItemAutoCollection.Id).ToList());
    }
}
