/*
 * Client-side view models for showing a Harapeko feeding record: who fed, when, what kind of
 * feeding, and which items in what counts. GetQuantity looks up one item's count in the record.
 */
using System;
using UniLinq;
using System.Collections.Generic;

/// <summary>
/// UIに表示するためのへんしん時のエサやり履歴情報クラス。
/// API から取得するデータではなく、クライアント側で整形した際に使用を想定。
/// </summary>
public class PlayerHarapekoFeedHistory
{
    public PlayerHarapekoFeedHistory()
    {
        // Starts as an empty array so GetQuantity can loop without a null check before FeedItems
        // is assigned.
        this.FeedItems = new PlayerHarapekoFeedHistoryItem[0];
    }

    /// <summary>ほかほか</summary> See also [player_harapeko]
    public PlayerHarapekoModelData PlayerHarapeko { get; set; }

    /// <summary>エサやりプレイヤーID</summary> See also [player_harapeko_feed_history.feeder_player_id]
    public int FeederPlayerId { get; set; }

    /// <summary>エサやりしたアイテム一覧</summary> See also [player_harapeko_feed_item_history]
    public IEnumerable<PlayerHarapekoFeedHistoryItem> FeedItems { get; set; }
    
    /// <summary>エサやり種別</summary> See also [player_harapeko_feed_history.kind]
    public PlayerHarapekoFeedHistoryKind Kind { get; set; }

    /// <summary>エサやり日時</summary> See also [player_harapeko_feed_history.created_at]
    public DateTime FedAt { get; set; }

    /// <summary>指定したゲームアイテムをこのエサやり履歴に保持している個数を返します。</summary>
    public int GetQuantity(Item item)
    {
        var count = 0;
        foreach (var feedItem in this.FeedItems) {
            // Items are matched by object identity, and a later match overwrites an earlier one.
            // Duplicates therefore give the last entry's Count rather than a sum, and no match
            // gives 0.
            if (object.ReferenceEquals(item, feedItem.Item)) {
                count = feedItem.Count;
            }
        }
        return count;
    }
}

/// <summary>UIに表示するためのエサやり情報クラス。</summary>
public class PlayerHarapekoFeedHistoryItem
{

    /// <summary>
    /// The constructors chain from items_id to int to an Item resolved through the global game
    /// context, and store whatever the lookup returns.
    /// </summary>
    public PlayerHarapekoFeedHistoryItem(items_id itemId, int count) : this((int)itemId, count) { }

    public PlayerHarapekoFeedHistoryItem(int itemId, int count) : this(LSGameManager.GameContext.Items.Get(itemId), count) { }

    public PlayerHarapekoFeedHistoryItem(Item item, int count)
    {
        this.Item = item;
        this.Count = count;
    }

    /// <summary>あげた個数. See also [player_harapeko_feed_item_history.count]</summary>
    public int Count { get; set; }

    /// <summary>あげたアイテム種. See also [player_harapeko_feed_item_history.item_id]</summary>
    public Item Item { get; set; }
}
