/*
 * Models one marble grant or charge sent to the HSPCoin service under COIN_TYPE_CODE. A subclass
 * is built either from arguments or from a data map. Serialize and Deserialize turn it into an
 * encrypted JSON string and back, and Deserialize picks the subclass from the stored action type.
 * Request obtains a transaction from Context.PlayerMarbleActionTransactions and sends the coin
 * request. It then routes the response to a retry, a balance refresh or the subclass's
 * ProcessResult, which sets the final State and completes or cancels the transaction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TallaZa.Data;
using MiniJSON;

public abstract class LSMarbleAction {
    public const string COIN_TYPE_CODE = "S1";
    /// <summary>
    /// Number of automatic retries after the first attempt, so one Request call sends at most four
    /// coin requests: the count goes 3, 2, 1, 0, and at 0 no retry is made.
    /// </summary>
    public const int MAX_RETRY_COUNT = 3;

    /// <summary>
    /// Keys of the map written by GetDataDictionary and read back by the data constructor;
    /// subclasses add their own keys to the same map.
    /// </summary>
    public const string DATA_KEY_ID = "id";
    public const string DATA_KEY_ADD_OR_REMOVE = "addOrRemove";
    public const string DATA_KEY_ACTION_TYPE = "actionType";
    public const string DATA_KEY_MARBLE_AMOUNT = "marbleAmount";
    public const string DATA_KEY_HSP_COIN = "hspCoin";
    
    public int Id { get; private set; }
    public GameContext Context { get; private set; }
    public LSMarbleActionAddOrRemove AddOrRemove { get; private set; }
    public LSMarbleActionType ActionType { get; private set; }
    public int MarbleAmount { get; private set; }
    public LSMarbleActionState State { get; protected set; }

    /// <summary>
    /// Stays null when MarbleAmount is 0 in both constructors; each use of it in this class sits
    /// behind a non-zero amount check.
    /// </summary>
    protected HSPCoin hspCoin;
    /// <summary>
    /// Obtained on the first Request and reused by retries and later calls, so one action keeps one
    /// transaction; subclasses complete or cancel it in ProcessResult.
    /// </summary>
    protected PlayerMarbleActionTransaction transaction;
    /// <summary>
    /// Set by InterruptRequest and cleared at the start of each attempt; read once the coin
    /// response arrives.
    /// </summary>
    protected bool interrupted;

    /// <summary>
    /// Raised after the callback, with the same result, for requests that get past the context and
    /// state checks; with automatic retries only the final attempt raises it.
    /// </summary>
    public event System.Action<LSMarbleAction, LSMarbleActionResult> OnRequested;

    /// <summary>
    /// The amount is checked before the context, so a negative amount throws even with a null
    /// context. Each construction draws a new id from the transaction store. Example: a remove of 5
    /// needs a non-empty itemTypeCode, while a remove of 0 accepts none and builds no coin.
    /// </summary>
    protected LSMarbleAction(GameContext context, LSMarbleActionType actionType, LSMarbleActionAddOrRemove addOrRemove, int marbleAmount, string itemTypeCode = null) {
        if (marbleAmount < 0) {
            throw new ArgumentException("marble amount must be more than or equals to 0.");
        }

        if (context == null) {
            throw new ArgumentNullException("context");
        }
        Context = context;

        Id = context.PlayerMarbleActionTransactions.GetNextActionId();
        AddOrRemove = addOrRemove;
        ActionType = actionType;
        MarbleAmount = marbleAmount;

        if (marbleAmount != 0) {
            if (addOrRemove == LSMarbleActionAddOrRemove.Add) {
                hspCoin = HSPCoin.CreateAddCoin(COIN_TYPE_CODE, marbleAmount, "add marble");
            } else {
                if (string.IsNullOrEmpty(itemTypeCode)) {
                    throw new ArgumentException("itemTypeCode must be specified, when it is remove-action.");
                }
                hspCoin = HSPCoin.CreateRemoveCoin(COIN_TYPE_CODE, itemTypeCode, marbleAmount, "remove marble");
            }
        }

        State = LSMarbleActionState.Ready;
    }

    /// <summary>
    /// Rebuilds an action from a map made by GetDataDictionary. Whole numbers are read as long
    /// because MiniJSON parses them as long, then narrowed to int or enum; a missing or mistyped
    /// key becomes 0 through GetSafely instead of throwing.
    /// </summary>
    protected LSMarbleAction(GameContext context, Dictionary<string, object> data) {
        if (context == null) {
            throw new ArgumentNullException("context");
        }
        Context = context;

        Id = (int) GetSafely<long>(data, DATA_KEY_ID);
        AddOrRemove = (LSMarbleActionAddOrRemove) GetSafely<long>(data, DATA_KEY_ADD_OR_REMOVE);
        ActionType = (LSMarbleActionType) GetSafely<long>(data, DATA_KEY_ACTION_TYPE);
        MarbleAmount = (int) GetSafely<long>(data, DATA_KEY_MARBLE_AMOUNT);

        string coinJson = GetSafely<string>(data, DATA_KEY_HSP_COIN);
        try {
            // The coin is rebuilt only for a non-zero amount, matching GetDataDictionary, which
            // writes no coin key in that case; a bad coin string is logged and the exception is
            // rethrown to the caller.
            if (MarbleAmount != 0) {
                hspCoin = HSPCoin.CreateCoinInstance((Dictionary<string, object>) Json.Deserialize(coinJson));
            }
        } catch {
            UnityEngine.Debug.LogError("HSPCoin deserialization failed.");
            throw;
        }

        State = LSMarbleActionState.Ready;
    }

    /// <summary>
    /// The stored form is the JSON of GetDataDictionary, encrypted by SE9Security, so subclass
    /// fields added in an override are included.
    /// </summary>
    public string Serialize() {
        string plainData = Json.Serialize(GetDataDictionary());
        return SE9Security.Encrypt(plainData, "SERIALIZATION_KEY_PLACEHOLDER");
    }

    /// <summary>
    /// Only plain values go in so Deserialize can read them back: enums are written as int and the
    /// coin as a nested JSON string, not a nested map.
    /// </summary>
    public virtual Dictionary<string, object> GetDataDictionary() {
        Dictionary<string, object> dataDictionary = new Dictionary<string, object>();
        dataDictionary[DATA_KEY_ID] = Id;
        dataDictionary[DATA_KEY_ADD_OR_REMOVE] = (int) AddOrRemove;
        dataDictionary[DATA_KEY_ACTION_TYPE] = (int) ActionType;
        dataDictionary[DATA_KEY_MARBLE_AMOUNT] = MarbleAmount;
        if (MarbleAmount != 0) {
            dataDictionary[DATA_KEY_HSP_COIN] = Json.Serialize(hspCoin.GetCoinDataMap());
        }
        return dataDictionary;
    }

    /// <summary>
    /// Returns null after logging when decryption or parsing throws, or when the stored type has no
    /// case; a JSON value that is not an object gives a null map, which GetSafely reads as type 0.
    /// </summary>
    public static LSMarbleAction Deserialize(GameContext context, string serializedAction) {
        Dictionary<string, object> dataMap;
        string actualData;
        try {
            actualData = SE9Security.Decrypt(serializedAction, "");
            dataMap = Json.Deserialize(actualData) as Dictionary<string, object>;
        } catch (Exception ex) {
            UnityEngine.Debug.LogError("mable action deserialization failed.");
            UnityEngine.Debug.LogException(ex);
            return null;
        }

        // The type stays a long, as it came out of the JSON; each case hands the whole map to the
        // matching subclass's data constructor.
        long actionType = GetSafely<long>(dataMap, DATA_KEY_ACTION_TYPE);
        switch (actionType) {
        case (int) LSMarbleActionType.Add:
            return new LSMarbleAddAction(context, dataMap);
        case (int) LSMarbleActionType.SectionExtension:
            return new LSMarbleSectionExtensionAction(context, dataMap);
        case (int) LSMarbleActionType.ItemExchange:
            return new LSMarbleItemExchangeAction(context, dataMap);
        case (int) LSMarbleActionType.CoinExchange:
            return new LSMarbleCoinExchangeAction(context, dataMap);
        case (int) LSMarbleActionType.BuildTimeShortening:
            return new LSMarbleBuildTimeShorteningAction(context, dataMap);
        case (int) LSMarbleActionType.ShoppingAll:
            return new LSMarbleShoppingAllAction(context, dataMap);
        case (int) LSMarbleActionType.ItemGeneration:
            return new LSMarbleItemGenrationAction(context, dataMap);
        case (int) LSMarbleActionType.ItemGenerationTimeShortening:
            return new LSMarbleItemGenerationTimeShortening(context, dataMap);
        case (int) LSMarbleActionType.KeseranPasaran:
            return new LSMarbleKeseranPasaranAction(context, dataMap);
        case (int) LSMarbleActionType.Fishing:
            return new LSMarbleFishingAction(context, dataMap);
        case (int) LSMarbleActionType.RecoveryTimeShortening:
            return new LSMarbleRecoveryTimeShorteningAction(context, dataMap);
        case (int) LSMarbleActionType.BuildingBuy:
            return new LSMarbleBuildingBuyAction(context, dataMap);
        case (int) LSMarbleActionType.BuildingUpgrade:
            return new LSMarbleBuildingUpgradeAction(context, dataMap);
        case (int) LSMarbleActionType.RoadBuy:
            return new LSMarbleRoadBuyAction(context, dataMap);
        case (int) LSMarbleActionType.PremiumGacha:
            return new LSMarblePremiumGachaAction(context, dataMap);
        case (int) LSMarbleActionType.Noop:
            return new LSMarbleNoopAction(context, dataMap);
        case (int) LSMarbleActionType.MissionItemExchange:
            return new LSMarbleMissionItemExchangeAction(context, dataMap);
        case (int) LSMarbleActionType.ClothChange:
            return new LSMarbleClothChangeAction(context, dataMap);
        case (int) LSMarbleActionType.MissionExpendTime:
            return new LSMarbleMissionExpendMissionTimeAction(context, dataMap);
        case (int) LSMarbleActionType.MissionGoal:
            return new LSMissionGoalAction(context, dataMap);
        case (int) LSMarbleActionType.PetActionTimeShortening:
            return new LSMarblePetActionTimeShorteningAction(context, dataMap);
        case (int) LSMarbleActionType.PetEvolveTimeShortening:
            return new LSMarblePetEvolveTimeShorteningAction(context, dataMap);
        case (int) LSMarbleActionType.Confiscation:
            return new PlayerConfiscation.MarbleConfiscationAction(context, dataMap);
        case (int) LSMarbleActionType.PetBuyEgg:
            return new LSMarblePetBuyEggAction(context, dataMap);
        case (int) LSMarbleActionType.PetGoOutTimeShortening:
            return new LSMarblePetGoOutTimeShorteningAction(context, dataMap);
        case (int) LSMarbleActionType.ReviewReward:
            return new LSReviewRewardAction(context, dataMap);
        case (int) LSMarbleActionType.MissionActivityExchange:
            return new LSMarbleMissionActivityExchangeAction(context, dataMap);
        case (int) LSMarbleActionType.BuyReservation:
            return new LSMarbleReservationBuyAction(context, dataMap);
        default:
            UnityEngine.Debug.LogWarning("unknown marble action type: " + actionType);
            return null;
        }
    }

    public void Request(Action<LSMarbleActionResult> callback) {
        Request(callback, MAX_RETRY_COUNT);
    }

    /// <summary>
    /// An inactive context, or a state of Requesting, Completed or Cancelled, is refused through
    /// the callback alone, with no event and no state change. Ready and ProcessingResponse pass,
    /// and ProcessingResponse is the state automatic retries re-enter with from inside the response
    /// handler.
    /// </summary>
    public virtual void Request(Action<LSMarbleActionResult> callback, int remainRetryCount) {
        // A null callback becomes a no-op, so every later path can call it without a check.
        callback = callback ?? SE9UnityTools.Noop;
        if (!Context.IsActive) {
            UnityEngine.Debug.Log("inactive context");
            callback(new LSMarbleActionResult(this, false, "inactive context", false));
            return;
        }

        if (State == LSMarbleActionState.Requesting ||
            State == LSMarbleActionState.Completed ||
            State == LSMarbleActionState.Cancelled) {

            UnityEngine.Debug.LogWarning("LSMarbleAction invalid state: " + State);
            callback(new LSMarbleActionResult(this, false, "invalid state", false));
            return;
        }

        try {
            // A transaction from an earlier attempt is reused; the store is asked only when none
            // is held, and the ExecuteActionBeforeFirstRequest hook is passed with that call.
            transaction = transaction ?? Context.PlayerMarbleActionTransactions.GetOrCreateRequestTransaction(this, ExecuteActionBeforeFirstRequest);
        } catch (IOException ex) {
            LSMarbleActionResult result =
                new LSMarbleActionResult(this, false,
                                         "Failed to get or create request transaction: " + ex,
                                         false,
                                         LSMarbleActionErrorType.TransactionSaveFailed,
                                         false);
            callback(result);

            if (OnRequested != null) {
                OnRequested(this, result);
            }
            return;
        }

        State = LSMarbleActionState.Requesting;
        interrupted = false;

        // A zero-amount action has no coin, so the server is skipped and the transaction completed
        // at once; ProcessResult is not called, so a remove subclass's ExecuteAction does not run
        // on this path.
        if (MarbleAmount == 0) {
            UnityEngine.Debug.Log("Skip marble request with 0-amount.");
            transaction.Complete();
            State = LSMarbleActionState.Completed;
            LSMarbleActionResult result = new LSMarbleActionResult(this, true, null, true);
            callback(result);

            if (OnRequested != null) {
                OnRequested(this, result);
            }
            return;
        }

        // The branches are checked in order: an interruption comes first, then retriable errors
        // while retries remain, then the duplicate code. GetErrorTypeOf maps the duplicate code to
        // Success, so it never reaches the retry branch. Example: a SystemError with
        // remainRetryCount 1 retries with 0, and a second SystemError falls to the last branch,
        // where ProcessResult gets marbleUpdateSucceeded false.
        RequestHSPCoinAction(new HSPCoinActionCallback((totalCoinBalance, hspCoinResult) => {
            State = LSMarbleActionState.ProcessingResponse;
            
            // XXX if action is interrupted, ignore the response anyway.

            if (interrupted) {
                UnityEngine.Debug.Log("marble action interrupted");
                LSMarbleActionResult result = LSMarbleActionResult.CreateInterruptedResult(this);
                callback(result);

                if (OnRequested != null) {
                    OnRequested(this, result);
                }
            } else if (remainRetryCount > 0 && ShouldRetryAutomaticallyWithResult(hspCoinResult)) {
                UnityEngine.Debug.LogWarning("HSPCoin request failed with result to retry automatically: " + hspCoinResult);
                Request(callback, remainRetryCount - 1);
            } else if (IsDuplicatedRequestWithResult(hspCoinResult)) {
                // For the duplicate code the balance in the coin response is not used: the
                // player's balance is queried again, and ProcessResult gets that value, with
                // marbleUpdateSucceeded set by whether the query succeeded.
                Context.Player.UpdateMarbleBalance(
                    (_1, _2, t, queryResult) => {
                        LSMarbleActionResult result = ProcessResult(hspCoinResult, t, queryResult.IsSuccess());
                        callback(result);

                        if (OnRequested != null) {
                            OnRequested(this, result);
                        }
                    }
                );
            } else {
                // Success on this branch can only mean code 0, because the other Success code went
                // to the duplicate branch; so code == 0 marks the returned balance as valid.
                int code = GetHSPResultCode(hspCoinResult);
                LSMarbleActionResult result = ProcessResult(hspCoinResult, totalCoinBalance, code == 0);
                callback(result);

                if (OnRequested != null) {
                    OnRequested(this, result);
                }
            }
        }));
    }

    /// <summary>
    /// Has an effect only while a request is outstanding; the response still arrives and is turned
    /// into an interrupted result instead of being processed.
    /// </summary>
    public void InterruptRequest() {
        if (State == LSMarbleActionState.Requesting) {
            interrupted = true;
        }
    }

    /// <summary>
    /// In the Unity editor no server call is made. The balance is read from
    /// LSGameManager.GameContext and lowered by the amount for a remove only when it covers it,
    /// then reported with result code 0. Example: a balance of 10 with a remove of 4 gives 6; a
    /// balance of 3 with a remove of 4 reports 3 and still succeeds.
    /// </summary>
    protected virtual void RequestHSPCoinAction(HSPCoin.HSPCoinActionCB callback) {
        if (UnityEngine.Application.isEditor) {
            // XXX for only debugging app in editor.
            int currentBalance = (int) LSGameManager.GameContext.Player.Marble;
            if (AddOrRemove == LSMarbleActionAddOrRemove.Add) {
                // do nothing
            } else if (AddOrRemove == LSMarbleActionAddOrRemove.Remove && currentBalance >= MarbleAmount) {
                currentBalance -= MarbleAmount;
            }

            callback.OnCoinAction(currentBalance, new HSPResult(0)); // XXX dummy
        } else {
            hspCoin.RequestCoinAction(callback);
        }
    }

    /// <summary>
    /// Receives the coin result, the balance to store and whether that balance can be used;
    /// implementations set the final State and complete or cancel the transaction.
    /// </summary>
    abstract protected LSMarbleActionResult ProcessResult(HSPResult result, long totalCoinBalance, bool marbleUpdateSucceeded);

    /// <summary>
    /// Empty hook passed to the transaction store on the first request; subclasses override it.
    /// </summary>
    protected virtual void ExecuteActionBeforeFirstRequest() {
    }

    public static int GetHSPResultCode(HSPResult hspResult) {
        return hspResult.GetCode();
    }

    /// <summary>
    /// Maps raw HSP codes to the categories that drive retry, cancellation and CanContinueGame; any
    /// code not listed is Unknown, which counts as retriable.
    /// </summary>
    public static LSMarbleActionErrorType GetErrorTypeOf(HSPResult hspResult) {
        int resultCode = GetHSPResultCode(hspResult);
        switch(resultCode) {
            case 0:
            case 1245208:
                return LSMarbleActionErrorType.Success;
            case 4097:
            case 4098:
            case 4100:
            case 8201:
            case 12289:
                return LSMarbleActionErrorType.SystemError;
            case 1245202:
            case 1245203:
            case 1245204:
            case 1245205:
            case 1245210:
            case 1245212:
                return LSMarbleActionErrorType.RejectedOnApplicationLayer;
            default:
                return LSMarbleActionErrorType.Unknown;
        }
    }

    /// <summary>
    /// Every category except Success and RejectedOnApplicationLayer is retried, so SystemError and
    /// Unknown each use up a retry.
    /// </summary>
    private bool ShouldRetryAutomaticallyWithResult(HSPResult result) {
        LSMarbleActionErrorType errorType = GetErrorTypeOf(result);
        if (errorType == LSMarbleActionErrorType.Success || errorType == LSMarbleActionErrorType.RejectedOnApplicationLayer) {
            return false;
        }
        return true;
    }

    private bool IsDuplicatedRequestWithResult(HSPResult result) {
        int code = GetHSPResultCode(result);
        return code == 1245208;
    }

    /// <summary>
    /// Never throws on bad input: a null map, a missing key or a failed cast each return
    /// default(T), such as 0 for long. Unboxing needs the exact boxed type, so when T is int a
    /// boxed long is unboxed as long first and then narrowed.
    /// </summary>
    protected static T GetSafely<T>(Dictionary<string, object> dic, string key) {
        if (dic == null) return default(T);

        if (dic.ContainsKey(key)) {
            object obj = dic[key];
            try {
                if (typeof(T) == typeof(int) && (obj is long)) { // XXX specialized in case of T == int and obj is long.
                    return (T) (object) (int) (long) obj;
                }
                return (T) obj;
            } catch(InvalidCastException) {
            }
        }
        return default(T);
    }
}
