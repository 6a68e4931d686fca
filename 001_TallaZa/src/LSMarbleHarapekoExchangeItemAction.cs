/*
 * Records a marble spend that buys Harapeko exchange items, as an LSMarbleRemoveAction of type
 * ItemExchange. Its four extra values come either from arguments or from a data dictionary, and
 * GetDataDictionary writes them back under the same keys. When executed, it credits the Harapeko's
 * exchange item to the inventory and sends a consumption log. A logging failure is reported but
 * does not undo the credit.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using TallaZa.Data;

/// <summary>ほかほか交換アイテム購入用マーブル使用 Action クラス。</summary>
/// <sa cref="LSFeedHarapekoExchangeAction" />
public class LSMarbleHarapekoExchangeItemAction : LSMarbleRemoveAction
{
    /// <summary>保障に使われるアイテムの dreamgarden_coin_id</summary>
    public const string ITEM_TYPE_CODE = "dreamgarden_coin_009";
    /// <summary>対象ほかほかIDを格納するキー</summary>
    public const string DATA_KEY_HARAPEKO_ID = "harapeko_id";
    /// <summary>交換に必要なアイテムの数を格納するキー</summary>
    public const string DATA_KEY_EXCHANGE_ITEM_QUANTITY = "exchange_item_quantity";
    /// <summary>交換で獲得するアイテムのIDを格納するキー</summary>
    public const string DATA_KEY_TARGET_ITEM_ID = "target_item_id";
    /// <summary>交換で獲得するアイテムの数を格納するキー</summary>
    public const string DATA_KEY_TARGET_ITEM_QUANTITY = "target_item_quantity";

    #region Private Fields
    private int harapekoId;
    private int exchangeItemQuantity;
    private int targetItemId;
    private int targetItemQuantity;
    #endregion

    #region Constructors
    /// <summary>
    /// <para>インスタンスを生成し、引数にしたがって初期化します。</para>
    /// <para>ロギングには対象となるほかほかのアイテムの種類とその個数も必要。</para>
    /// </summary>
    public LSMarbleHarapekoExchangeItemAction(GameContext context, int removedMarbles, HarapekoData harapeko, int exchangeItemQuantity, Item targetItem, int targetItemQuantity)
        : base(context, LSMarbleActionType.ItemExchange, removedMarbles, ITEM_TYPE_CODE)
    {
        // A null Harapeko or target item leaves the stored id at its default of 0.
        if (harapeko != null) {
            this.harapekoId = harapeko.Id;
        }
        this.exchangeItemQuantity = exchangeItemQuantity;
        if (targetItem != null) {
            this.targetItemId = targetItem.Id;
        }
        this.targetItemQuantity = targetItemQuantity;
    }

    /// <summary>
    /// <para>引数にしたがって初期化した、インスタンスを生成します。</para>
    /// <para>必要な情報はすべて辞書に含まれていなければなりません。</para>
    /// </summary>
    public LSMarbleHarapekoExchangeItemAction(GameContext context, Dictionary<string, object> data)
        : base(context, data)
    {
        // Each value is read as long and then cast to int.
        this.harapekoId = (int)GetSafely<long>(data, DATA_KEY_HARAPEKO_ID);
        this.exchangeItemQuantity = (int)GetSafely<long>(data, DATA_KEY_EXCHANGE_ITEM_QUANTITY);
        this.targetItemId = (int)GetSafely<long>(data, DATA_KEY_TARGET_ITEM_ID);
        this.targetItemQuantity = (int)GetSafely<long>(data, DATA_KEY_TARGET_ITEM_QUANTITY);
    }
    #endregion

    #region Protected Methods
    /// <summary>継承クラスで辞書を返すようにする。</summary>
    public override Dictionary<string, object> GetDataDictionary()
    {
        var dic = base.GetDataDictionary();
        // Written under the same DATA_KEY constants that the dictionary constructor reads.
        dic[DATA_KEY_HARAPEKO_ID] = this.harapekoId;
        dic[DATA_KEY_EXCHANGE_ITEM_QUANTITY] = this.exchangeItemQuantity;
        dic[DATA_KEY_TARGET_ITEM_ID] = this.targetItemId;
        dic[DATA_KEY_TARGET_ITEM_QUANTITY] = this.targetItemQuantity;
        return dic;
    }

    /// <summary>継承クラスで辞書を使うようにする。</summary>
    protected override void ExecuteAction()
    {
        // The exchange item comes from the Harapeko's current data, not from a stored item id; if
        // the Harapeko or its exchange item is missing, nothing is credited and nothing is logged.
        var harapeko = this.Context.HarapekoData.Get(this.harapekoId);
        Item exchangeItem = (harapeko == null ? null : harapeko.ExchangeItem);
        if (exchangeItem != null)
        {
            // Credits exchangeItemQuantity of the exchange item; the target item and its quantity
            // are used only in the log below.
            this.Context.Street.PlayerItems.IncrementItem(exchangeItem, this.exchangeItemQuantity);

            // ログ
            try {
                // An IOException only logs a warning; any other exception is logged and reported
                // through LSErrorReport. In both cases the credit above stands.
                Item targetItem = this.Context.Items.Get(this.targetItemId);
                APISingletonModel<LogConsumptionAPI>.Instance.LogHarapekoExchangeItem(this.MarbleAmount, LSGameManager.CurrentScene, harapeko, targetItem, this.targetItemQuantity);
            }
            catch (System.IO.IOException e) {
                UnityEngine.Debug.LogWarning("An IOException thrown while logging cash payment: " + e);
            }
            catch (Exception e) {
                UnityEngine.Debug.LogException(e);
                LSErrorReport.OnUnexpectedException(e);
            }
        }
    }
    #endregion
}
