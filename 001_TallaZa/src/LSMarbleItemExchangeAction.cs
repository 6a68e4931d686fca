/*
 * Marble removal action that grants a quantity of one item and records why the exchange happened.
 * The first constructor builds it from live data; the second restores it from the dictionary that
 * GetDataDictionary produces. ExecuteAction adds the items and then sends a consumption log chosen
 * by PurposeType. Logging errors are caught, so a failed log never stops the item grant.
 */
using System;
using System.Collections.Generic;
using TallaZa.Data;
using Debug = UnityEngine.Debug;

/// <summary>
/// Exchange items or other things to marbles.
/// </summary>
public class LSMarbleItemExchangeAction : LSMarbleRemoveAction
{
    /// <summary>
    /// <para>アイテムコード:<c>dreamgarden_coin_009、</c></para>
    /// </summary>
    public const string ITEM_TYPE_CODE = "dreamgarden_coin_009";

    /// <summary>
    /// Key name for Item ID in <c>GetDataDictionary</c> method. 
    /// </summary>
    public const string DATA_KEY_ITEM_ID = "itemId";

    /// <summary>
    /// Key name for Quantity in <c>GetDataDictionary</c> method. 
    /// </summary>
    public const string DATA_KEY_QUANTITY = "quantity";

    /// <summary>
    /// Key name for PurposeType in <c>GetDataDictionary</c> method. 
    /// </summary>
    public const string DATA_KEY_PURPOSE_TYPE = "purposeType";

    /// <summary>
    /// Key name for PurposeParameter in <c>GetDataDictionary</c> method. 
    /// </summary>
    public const string DATA_KEY_PURPOSE_PARAMETER = "purposeParameter";

    /// <summary>
    /// Only the id is kept; Item re-reads Context.Items on every access.
    /// </summary>
    private int itemId;

    /// <summary>
    /// Exchange marbles for the given item.
    /// </summary>
    public LSMarbleItemExchangeAction(TallaZa.Data.GameContext context, int removedMarbles, Item item, int quantity, LSMarbleItemExchangeActionPurposeType purposeType, int purposeParameter)
        : base(context, LSMarbleActionType.ItemExchange, removedMarbles, ITEM_TYPE_CODE)
    {
        // The item must not be null, because reading Id on null throws before any field is set.
        this.itemId = item.Id;
        this.Quantity = quantity;
        this.PurposeType = purposeType;
        this.PurposeParameter = purposeParameter;
    }

    /// <summary>
    /// Deserialize from data dictionary.
    /// </summary>
    public LSMarbleItemExchangeAction(TallaZa.Data.GameContext context, Dictionary<string, object> data)
        : base(context, data)
    {
        // Each value is fetched as long and cast to int. The purpose type passes through int to
        // the enum, matching the int that GetDataDictionary writes for it.
        this.itemId = (int)LSMarbleAction.GetSafely<long>(data, DATA_KEY_ITEM_ID);
        this.Quantity = (int)LSMarbleAction.GetSafely<long>(data, DATA_KEY_QUANTITY);
        this.PurposeType = (LSMarbleItemExchangeActionPurposeType)((int)LSMarbleAction.GetSafely<long>(data, DATA_KEY_PURPOSE_TYPE));
        this.PurposeParameter = (int)LSMarbleAction.GetSafely<long>(data, DATA_KEY_PURPOSE_PARAMETER);
    }

    public Item Item
    {
        get { return this.Context.Items.Get(itemId); }
    }

    public int Quantity
    {
        get;
        private set;
    }

    /// <summary>
    /// Unlike Quantity, PurposeType and PurposeParameter have public setters. Values changed after
    /// construction are the ones GetDataDictionary saves and SendConsumptionLog reports.
    /// </summary>
    public LSMarbleItemExchangeActionPurposeType PurposeType
    {
        get;
        set;
    }

    public int PurposeParameter
    {
        get;
        set;
    }

    /// <summary>
    /// Get serialized dictionary to be restored in constructor as deserializing.
    /// </summary>
    public override Dictionary<string, object> GetDataDictionary()
    {
        // The base entries are kept, and the four keys here are added or overwritten. The enum is
        // stored as int so the restoring constructor can cast it back.
        Dictionary<string, object> result = base.GetDataDictionary();
        result[DATA_KEY_ITEM_ID] = this.itemId;
        result[DATA_KEY_QUANTITY] = this.Quantity;
        result[DATA_KEY_PURPOSE_TYPE] = (int)this.PurposeType;
        result[DATA_KEY_PURPOSE_PARAMETER] = this.PurposeParameter;
        return result;
    }

    protected override void ExecuteAction()
    {
        // If the item id is not found, nothing is granted and no log is sent.
        if (this.Item == null) return;

        // Add exchanged item
        this.Context.Street.PlayerItems.IncrementItem(itemId, this.Quantity);

        // Log consumption for category.
        try
        {
            // Logging runs only after the items are incremented. An IOException only logs a
            // warning, and any other exception is logged and reported, so the grant always stands.
            this.SendConsumptionLog();
        }
        catch (System.IO.IOException ex)
        {
            // In case where currently, there is no time to check deep inside what happend each case.
            Debug.LogWarning("An IOException thrown while logging cash payment: " + ex);
        }
        catch (Exception ex)
        {
            // Get full information of the error.
            Debug.LogException(ex);
            // The exception is reported and then swallowed, so ExecuteAction still returns
            // normally.
            LSErrorReport.OnUnexpectedException(ex, LSErrorReportType.UnexpectedException);
        }
    }

    private void SendConsumptionLog()
    {
        // The purpose type picks the log call. Unknown omits the quantity, the two building
        // purposes cast PurposeParameter to buildings_id, and any purpose not listed sends no log.
        switch (this.PurposeType)
        {
            case LSMarbleItemExchangeActionPurposeType.Unknown:
                APISingletonModel<LogConsumptionAPI>.Instance.LogItemExchanged(
                    this.MarbleAmount, LSGameManager.CurrentScene, this.Item);
                break;

            case LSMarbleItemExchangeActionPurposeType.BuyBuilding:
                APISingletonModel<LogConsumptionAPI>.Instance.LogItemExchangedToBuyBuilding(
                    this.MarbleAmount, LSGameManager.CurrentScene, this.Item, this.Quantity,
                    (buildings_id)this.PurposeParameter);
                break;

            case LSMarbleItemExchangeActionPurposeType.UpgradeBuilding:
                APISingletonModel<LogConsumptionAPI>.Instance.LogItemExchangedToUpgradeBuilding(
                    this.MarbleAmount, LSGameManager.CurrentScene, this.Item, this.Quantity,
                    (buildings_id)this.PurposeParameter);
                break;

            case LSMarbleItemExchangeActionPurposeType.GetRequestedItem:
                APISingletonModel<LogConsumptionAPI>.Instance.LogItemExchangedToGetRequiredItem(
                    this.MarbleAmount, LSGameManager.CurrentScene, this.Item, this.Quantity);
                break;

            case LSMarbleItemExchangeActionPurposeType.GetMealItem:
                APISingletonModel<LogConsumptionAPI>.Instance.LogItemExchangedToGetMealItem(
                    this.MarbleAmount, LSGameManager.CurrentScene, this.Item, this.Quantity);
                break;

            case LSMarbleItemExchangeActionPurposeType.BuyStoryTicket:
                APISingletonModel<LogConsumptionAPI>.Instance.LogItemExchangedToStoryTicket(
                    this.MarbleAmount, LSGameManager.CurrentScene, this.Item, this.Quantity);
                break;
        }
    }
}
