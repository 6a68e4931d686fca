/*
 * Tracks the player's item stock as rows per ItemId. A row may be in GeneratingItem status, which
 * means it is still being produced; most queries skip such rows. IncrementItem and DecrementItem
 * change quantities, log activities, and update the had-item history, except for items owned by a
 * friend street. Both raise OnItemChanged with a signed delta. AddGeneratingItem adds a one-unit
 * producing row and raises OnItemGenerationStarted. CanGenerateItem checks a recipe's materials
 * against current stock.
 */
using UnityEngine;
using System.Linq;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public partial class PlayerItemSet : ChangeableEntitySetBase<StreetContext, PlayerItem>
{
    /// <summary>
    /// Maps an ItemId to all of its rows, which may include generating rows.
    /// </summary>
    private IEntityLookup<int, PlayerItem> lookupByItemId;
    
    public PlayerItemSet(StreetContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
    {
        Initialize_Generated();
        // Initialize builds the ItemId lookup here, while Initialize_Generated is empty.
        Initialize();
    }

    public PlayerItemSet(StreetContext context, IEnumerable<PlayerItem> entities) : base(context, entities)
    {
        Initialize_Generated();
        Initialize();
    }

    public PlayerItemSet(StreetContext context) : base(context)
    {
        Initialize_Generated();
        Initialize();
    }

    /// <summary>アイテムの生成が始まったときのイベント</summary>
    public event Action<PlayerItem> OnItemGenerationStarted;

    /// <summary>アイテムの個数が変わったときに呼ばれる</summary>
    public event Action<int, int> OnItemChanged;

    private void Initialize_Generated()
    {
        
    }

    private void Initialize()
    {
        lookupByItemId = MakeLookup("ItemId", x => x.ItemId);
    }

    /// <summary>指定されたItemIdの持っている一つのPlayerItemを取得する。持っていないか、条件を満たすものがなかった場合、nullを返す</summary>
    /// <param name="key">ItemId</param>
    /// <param name="ignoreGeneratingItem">falseの場合、GeneratingItemが先頭にあるとnullが返る</param>    
    public PlayerItem FindByItemId(int key, bool ignoreGeneratingItem)
    {
        // With ignoreGeneratingItem true, returns the first non-generating row: for rows
        // [generating, stocked] it returns the stocked one. With false it returns the first row of
        // any status, which may be a generating one.
        var entities = FindAllByItemId(key);
        
        if (ignoreGeneratingItem)
        {
            for (int i = 0; i < entities.Count; i++)
            {
                var playerItem = entities[i];
                if (playerItem.Status != player_items_status.GeneratingItem)
                {
                    return playerItem;    
                }
            }

            return null;
        }
        else
        {
            return entities.FirstOrDefault();
        }
    }

    public EntityLookupResult<PlayerItem> FindAllByItemId(int key)
    {
        return lookupByItemId[key];
    }
    
    private void ItemChangedEvent(int itemId, int quantity)
    {
        // The null check skips the call when there are no subscribers.
        if (OnItemChanged != null)
        {
            OnItemChanged(itemId, quantity);
        }
    }

    public void IncrementItem(items_id itemId, int quantity = 1)
    {
        IncrementItem((int) itemId, quantity);
    }

    public void IncrementItem(Item item, int quantity = 1)
    {
        IncrementItem(item.Id, quantity);
    }

    public void IncrementItem(int itemId, int quantity = 1)
    {
        // Only a non-generating row counts as stock, so an item that exists only as a generating
        // row gets a new stock row here.
        PlayerItem item = FindByItemId(itemId, true);
        
        if (item == null)
        {
            var player = Context.Player;

            item = new PlayerItem { PlayerId = player.Id, ItemId = itemId, Created=LSDateTime.JapanNow };
            AddInternal(item);                   
        }

        item.Quantity += quantity;
        // Logs one activity per unit. For example, a quantity of 3 makes three GetItem(itemId, 1)
        // calls, while zero or a negative quantity logs nothing.
        for (int i = 0; i < quantity; i++) Context.PlayerActivities.GetItem(itemId, 1);
        // History covers only items not owned by a friend street. A first gain creates a record
        // with NumberOfGet equal to quantity and first possession 0, and that Create saves at
        // once. Later gains add to NumberOfGet.
        if (!item.IsOwnedByFriendStreet())
        {
            var hadItems = Context.PlayerHadItems;
            var hadItem = hadItems.FindByItemId(itemId);

            if (hadItem == null)
            {
                hadItems.Create(itemId, quantity, 0);
            }
            else
            {
                hadItem.AddNumberOfGet(quantity);
            }
        }
        ItemChangedEvent(itemId, quantity);
    }

    /// <summary>呼び出し元で在庫を確認すること</summary>    
    public bool DecrementItem(Item item, int quantity, PlayerHadItemUsedType hadItemUsedType = PlayerHadItemUsedType.Other)
    {
        // A null item returns false without logging a warning.
        return item != null && DecrementItem(item.Id, quantity, hadItemUsedType);
    }

    public bool DecrementItem(int item_id, int quantity, PlayerHadItemUsedType hadItemUsedType = PlayerHadItemUsedType.Other)
    {
        // Finds the row by a linear scan that skips generating rows, rather than through the
        // ItemId lookup.
        PlayerItem playerItem = GetItem(item_id, true);
        if (playerItem != null)
        {
            // Any exception from the subtraction or the bucket revival is logged, and execution
            // continues with the removal check and the event.
            try
            {
                playerItem.Quantity -= quantity;

                // For NutsBucket, the same quantity is added back before the removal check. With 2
                // buckets, decrementing 1 gives 1 and then 2 again, so the row stays. Meanwhile
                // OnItemChanged fires +1 from inside and then -1 below, and the get is recorded in
                // the history.
                ReviveBucket(item_id, quantity);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            
            // The row is removed at zero or below. After that FindByItemId returns null, and the
            // next IncrementItem creates a fresh row.
            if (playerItem.Quantity <= 0)
            {
                RemoveInternal(playerItem);
            }
                        
            ItemChangedEvent(item_id, quantity * -1);
         
            // The removed row object is still held here, so the friend-street check works after
            // removal.
            if (!playerItem.IsOwnedByFriendStreet())
            {
                var hadItems = Context.PlayerHadItems;
                var hadItem = hadItems.FindByItemId(item_id);
                
                if (hadItem != null)
                {
                    // Each usage type feeds its own history counter. When no history record
                    // exists, the usage is not recorded at all.
                    switch (hadItemUsedType)
                    {
                        case PlayerHadItemUsedType.Mission:
                            hadItem.AddNumberOfUsedMission(quantity);
                            break;
                        case PlayerHadItemUsedType.Building:
                            hadItem.AddNumberOfUsedConstructionBuilding(quantity);
                            break;
                        case PlayerHadItemUsedType.Sale:
                            hadItem.AddNumberOfSales(quantity);
                            break;
                        case PlayerHadItemUsedType.Other:
                            hadItem.AddNumberOfUsedOther(quantity);
                            break;
                    }
                }
            }
            
            return true;
        }
        else
        {
            // When no non-generating row is found, nothing changes: only a warning is logged and
            // false is returned.
            SE9Logger.LogWarning(string.Format("DecrementItem not found. item_id = {0}", item_id));
            return false;
        }
    }

    /// <summary>
    /// Per-material result filled by CanGenerateItem, one element for each required material in
    /// recipe order.
    /// </summary>
    public struct ItemMaterialStatus
    {
        public int RequiredQuantity { get; set; }
        public int CurrentQuantity { get; set; }
        public bool HasEnoughQuantity { get; set; }
    }

    private void ReviveBucket(int itemId, int quantity)
    {
        // Only NutsBucket is revived; every other item is consumed normally.
        if (itemId == (Int32) items_id.NutsBucket)
        {
            IncrementItem(items_id.NutsBucket, quantity);
        }
    }

    public void ZeroItem(int item_id)
    {
        PlayerItem playerItem = GetItem(item_id, true);
        // Unlike DecrementItem, the row stays in the set with Quantity 0 and the history is
        // untouched. The event reports the negative of the old count, so 5 becomes -5.
        var oldQuantity = playerItem.Quantity;
        playerItem.Quantity = 0;
        ItemChangedEvent(item_id, oldQuantity * -1);
    }

    /// <summary>アイテムを取得する</summary>
    /// <param name="item_id">アイテムID</param>
    /// <param name="ignoreGeneratingItem">falseの場合、GeneratingItemが先頭にあるとnullが返る</param>        
    public PlayerItem GetItem(int item_id, bool ignoreGeneratingItem = true)
    {
        // Scans the whole set in enumeration order and returns the first row matching the rules;
        // the ItemId lookup is not used.
        foreach (var item in this)
        {
            if (item.ItemId == item_id)
            {
                if (!ignoreGeneratingItem || item.Status != player_items_status.GeneratingItem)
                {
                    return item;    
                }
            }
        }
        
        return default(PlayerItem);
    }

    /// <summary>指定したアイテムの所持数を返す。</summary>
    public int GetQuantityOfPlayerItems(Item item)
    {
        if (item == null)
        {
            return 0;
        }
        
        return GetQuantityOfPlayerItems(item.Id);
    }

    /// <summary>
    /// Gives the same result as GetQuantityOfPlayerItems(Item): 0 for null, otherwise the stock
    /// count.
    /// </summary>
    public int GetQuantityOf(Item item)
    {
        if (item == null)
        {
            return 0;
        }

        return GetQuantityOfPlayerItems(item.Id);
    }

    /// <summary>指定したアイテムの所持数を返す。</summary>
    public int GetQuantityOfPlayerItems(int itemId)
    {
        // Only the first non-generating row is counted; generating rows never add to the stock
        // quantity.
        PlayerItem item = FindByItemId(itemId, true);
        if (item == null) 
        {   
            return 0;
        }
        
        return item.Quantity;
    }

    public PlayerItem AddGeneratingItem(ItemMaterial material, int waitTime, DateTime? startDateTime = null)
    {
        var player = Context.Player;

        PlayerItem item = new PlayerItem();
        // The row gets its Id from GetNextId and is stamped before being added.
        int id = GetNextId();
        item.Id = id;
        item.PlayerId = player.Id;
        item.OnGenerationStarted(material, waitTime, startDateTime);
        item.Created = LSDateTime.JapanNow;
        item.Modified = LSDateTime.JapanNow;

        AddInternal(item);
        // The quantity is raised after AddInternal, so the generating row is already in the set
        // when it holds its one unit.
        item.Quantity += 1;

        if (OnItemGenerationStarted != null)
        {
            OnItemGenerationStarted(item);
        }

        return item;
    }

    public System.Collections.Generic.IEnumerable<PlayerItem> GetGeneratingItem(Item item)
    {
        if (item == null)
        {
            return Enumerable.Empty<PlayerItem>();
        }
        
        // The Item id is cast to items_id so the enum overload can do the filtering.
        return GetGeneratingItem((items_id)item.Id);
    }

    /// <summary>生成中のアイテムを取得</summary>
    public System.Collections.Generic.IEnumerable<PlayerItem> GetGeneratingItem(items_id itemId)
    {
        // Where is lazy, so the result reflects the set at the moment it is enumerated, not when
        // this method was called.
        return this.Where(i => i.ItemId == (int) itemId && i.Status == player_items_status.GeneratingItem);
    }

    /// <summary>player_itemテーブルから生成中のアイテムを削除する</summary>
    public void RemoveGeneratingItem(int player_item_id)
    {
        var item = GetItemWithPlayerItemId(player_item_id);
        RemoveInternal(item);
    }

    /// <summary>player_itemテーブルから指定のIDのアイテムを取得する</summary>
    public PlayerItem GetItemWithPlayerItemId(int player_item_id)
    {
        // Linear search by the row's own Id, not by ItemId; returns null when there is no match.
        foreach (var item in this)
        {
            if (item.Id == player_item_id)
            {
                return item;    
            }
        }
        
        return default(PlayerItem);
    }

    public IEnumerable<PlayerItem> GetAllItems(bool containsGeneratingItem, bool containsZeroItem, bool containsInvalidItem)
    {
        // A lazy filter with three independent exclusions: rows with no MasterItem, generating
        // rows, and rows at zero or below. A flag set to true keeps the matching rows.
        return this.Where(item =>
        {
            if (!containsInvalidItem && item.MasterItem == null)
            {
                return false;
            }
            
            if (!containsGeneratingItem && item.Status == player_items_status.GeneratingItem)
            {
                return false;
            }

            if (!containsZeroItem && item.Quantity <= 0)
            {
                return false;
            }

            return true;
        });
    }

    public int CountAllItems(bool containsGeneratingItem, bool containsInvalidItem)
    {
        // Zero and negative rows are always left out, then the quantities are summed; rows holding
        // 3 and 2 give 5.
        return GetAllItems(containsGeneratingItem, false, containsInvalidItem).Select(i => i.Quantity).Sum();
    }

    public bool HasItem(int itemId)
    {
        return GetQuantityOfPlayerItems(itemId) > 0;
    }

    /// <summary>アイテムを何か一つでも持っているか?</summary>
    public bool HasAnyItems()
    {
        // Counts a row only when it is stocked and not generating; the MasterItem check is not
        // applied here.
        foreach (var item in this)
        {
            if (item.Quantity > 0 && item.Status != player_items_status.GeneratingItem)
            {
                return true;
            }
        }
        
        return false;
    }

    /// <summary>指定されたマテリアルを持っているか</summary> 
    /// <param name="material">マテリアル</param>
    public bool CanGenerateItem(ItemMaterial material, out bool canBuyMaterialsByMarble, out int numMarblesToBuyMaterials, out ItemMaterialStatus[] eachMaterialStatus)
    {
        // Every required material is checked, none is skipped, so eachMaterialStatus is filled
        // completely. With no materials the result is true, canBuyMaterialsByMarble is true, and
        // the marble cost is 0.
        var requiredMaterials = material.GetMaterials().ToArray();
        bool resultHasEnough = true;
        
        canBuyMaterialsByMarble = true;
        numMarblesToBuyMaterials = 0;

        eachMaterialStatus = new ItemMaterialStatus[requiredMaterials.Length];

        for (int mi = 0; mi < requiredMaterials.Length; mi++)
        {
            var materialItem = requiredMaterials[mi].Key;
            var materialItemNum = requiredMaterials[mi].Value;
            var playerItemNum = GetQuantityOf(materialItem);

            bool isEnough;
            
            if (playerItemNum < materialItemNum)
            {
                if (materialItem.CanExchangeWithMarble)
                {
                    // Only the shortfall is priced. For example, needing 5 and owning 2 adds the
                    // marble cost of 3 units.
                    numMarblesToBuyMaterials += materialItem.GetNumMarblesToPurchase(materialItemNum - playerItemNum);
                }
                else
                {
                    // A single shortfall that cannot be bought with marbles clears the flag for
                    // the whole recipe, while the costs of the other buyable shortfalls still
                    // accumulate.
                    canBuyMaterialsByMarble = false;
                }

                resultHasEnough = false;
                isEnough = false;
            }
            else
            {
                isEnough = true;
            }

            eachMaterialStatus[mi] = new ItemMaterialStatus()
            {
                RequiredQuantity = materialItemNum,
                CurrentQuantity = playerItemNum,
                HasEnoughQuantity = isEnough
            };
        }

        return resultHasEnough;
    }
}
