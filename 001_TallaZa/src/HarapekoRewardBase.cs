/*
 * Defines the shared shape of a Harapeko reward (its type, quantity and owning HarapekoData) and
 * the factories that build the matching subclass from explicit values or from an API-style
 * dictionary. Each subclass applies the reward to the player in GetReceived.
 */
using System.Collections.Generic;

/// <summary>ほかほか報酬のスーパークラス</summary>
public abstract class HarapekoRewardBase
{
    /// <summary>報酬の種類</summary>
    public abstract HarapekoRewardType Type { get; }

    /// <summary>報酬の獲得</summary>
    public abstract void GetReceived();

    /// <summary>対象のHarapeko</summary>
    public HarapekoData Harapeko { get; set; }

    /// <summary>報酬数</summary>
    public ProtectedInteger Quantity { get; set; }

    /// <summary>報酬のインスタンスを作成する</summary>
    /// <param name="harapeko">対象のHarapeko</param>
    /// <param name="type">報酬の種類</param>
    /// <param name="quantity">報酬数</param>
    /// <param name="item">報酬にアイテムが含まれる場合はそのアイテム</param>
    /// <returns>報酬のインスタンス</returns>
    public static HarapekoRewardBase Create(HarapekoData harapeko, HarapekoRewardType type, int quantity, Item item = null)
    {
        HarapekoRewardBase reward = null;

        // Only Item, Marble, Heart and Coin are handled; any other type leaves reward null and
        // Create returns null. The item argument is used only by the Item case.
        switch (type) {
            case HarapekoRewardType.Item:
                reward = new HarapekoRewardItem {
                    Item = item,
                    Quantity = quantity,
                };
                break;
            case HarapekoRewardType.Marble:
                reward = new HarapekoRewardMarble {
                    Quantity = quantity,
                };
                break;
            case HarapekoRewardType.Heart:
                reward = new HarapekoRewardHeart {
                    Quantity = quantity,
                };
                break;
            case HarapekoRewardType.Coin:
                reward = new HarapekoRewardCoin {
                    Quantity = quantity,
                };
                break;
        }

        if (reward != null) {
            // Harapeko is assigned after construction, and only when a reward was built.
            reward.Harapeko = harapeko;
        }

        return reward;
    }

    /// <summary>報酬のインスタンスを辞書から作成する</summary>
    /// <param name="harapeko">対象のHarapeko</param>
    /// <param name="dic">報酬が格納されている辞書</param>
    /// <returns>報酬のインスタンス</returns>
    public static HarapekoRewardBase CreateFromDictionary(HarapekoData harapeko, Dictionary<string, object> dic)
    {
        // The numeric "kind" node is cast straight to HarapekoRewardType, so a value outside the
        // four handled cases ends in the null path of Create.
        HarapekoRewardType type = (HarapekoRewardType)APIUtil.FindNodeAndConvert<int>(dic, new[] { "kind" });
        int itemId = APIUtil.FindNodeAndConvert<int>(dic, new[] { "item_id" });
        int quantity = APIUtil.FindNodeAndConvert<int>(dic, new[] { "quantity" });
        // The item is looked up by item_id for every kind, though only Item rewards keep it.
        return HarapekoRewardBase.Create(harapeko, type, quantity, LSGameManager.GameContext.Items.Get(itemId));
    }
}
