/*
 * Keeps one stored transaction row per marble action and lets callers create, finish, cancel and
 * re-send them. Initialize builds the map from actions to transactions out of the stored rows and
 * starts the action id counter above the highest stored id. GetOrCreateRequestTransaction adds a
 * row, enters it in the map, forwards the action's OnRequested to this set's event, and saves at
 * once. Complete and Cancel remove both the row and its map entry, then save.
 * RequestUnfixedTransactions re-sends the actions still in the Ready state and reports once all
 * have answered.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.IO;
using Debug = UnityEngine.Debug;

public class PlayerMarbleActionTransactionSet : ChangeableEntitySetBase<GameContext,PlayerMarbleActionTransaction> {

    public event Action<LSMarbleAction,LSMarbleActionResult> OnMarbleActionRequested;
    int nextActionId;
    Dictionary<LSMarbleAction,PlayerMarbleActionTransaction> actionsToTransactions;

    public PlayerMarbleActionTransactionSet(GameContext context,SQLiteConnection dbConnection) : base(context,dbConnection) {
        Initialize_Generated();
        Initialize();
    }

    public PlayerMarbleActionTransactionSet(GameContext context,IEnumerable<PlayerMarbleActionTransaction> entities) : base(context,entities) {
        Initialize_Generated();
        Initialize();
    }

    public PlayerMarbleActionTransactionSet(GameContext context) : base(context) {
        Initialize_Generated();
        Initialize();
    }


    void Initialize_Generated() {
    }

    public bool debugMode {
        get; set;
    }

    public int debugHSPResultCode {
        get; set;
    }

    void Initialize() {
        // Rows without an action are left out of the map. ToDictionary throws if two stored rows
        // share one action.
        actionsToTransactions = this.Entities.Where(tx => tx.MarbleAction != null).ToDictionary(tx => tx.MarbleAction);
        if (actionsToTransactions.Any()) {
            // Example: stored action ids 3 and 7 give a next id of 8. With no stored actions, ids
            // start at 1.
            nextActionId = actionsToTransactions.Keys.Select(a => a.Id).Max() + 1;
        } else {
            nextActionId = 1;
        }
    }

    public int GetNextActionId() {
        return nextActionId++;
    }

    public void RequestUnfixedTransactions(Action<bool,IEnumerable<LSMarbleActionResult>> callback) {
        // A null callback becomes a no-op, so the completion calls below need no null checks.
        callback = callback ?? SE9UnityTools.Noop;
        var unfixedActions = actionsToTransactions.Keys.Where(a => a.State == LSMarbleActionState.Ready).ToArray();
        var unfixedActionsCount = unfixedActions.Length;
        if (unfixedActionsCount == 0) {
            Debug.Log("there are no unfixed transactions");
            callback(true,Enumerable.Empty<LSMarbleActionResult>());
            return;
        }
        // Every request callback shares this counter and flag. The outer callback fires only when
        // the count reaches the number of actions sent, so a request that never calls back leaves
        // it unfired. Example: three actions with one failure report false along with three
        // results.
        var doneCount = 0;
        var results = new List<LSMarbleActionResult>();
        var succeeded = true;
        foreach (var unfixedAction in unfixedActions) {
            unfixedAction.Request(result => {
                doneCount++;
                if (!result.IsSucceeded) {
                    Debug.LogWarning("marble action request failed: " + result.ToString());
                    succeeded = false;
                }
                results.Add(result);
                if (doneCount == unfixedActionsCount) {
                    callback(succeeded,results);
                }
            });
        }
    }

    public void InterruptAllRequests() {
        foreach (var action in this.actionsToTransactions.Keys) {
            action.InterruptRequest();
        }
    }

    public PlayerMarbleActionTransaction GetOrCreateRequestTransaction(LSMarbleAction marbleAction,Action actionBeforeCreation) {
        PlayerMarbleActionTransaction tx;
        // actionBeforeCreation runs only when no transaction exists yet for this action, and
        // before the row is added.
        if (!actionsToTransactions.TryGetValue(marbleAction,out tx)) {
            if (actionBeforeCreation != null) {
                actionBeforeCreation();
            }
            tx = new PlayerMarbleActionTransaction(marbleAction);
            AddInternal(tx);
            actionsToTransactions[marbleAction] = tx;
            // Re-raises the action's OnRequested through this set's event. The handler is attached
            // once, when the transaction is created.
            marbleAction.OnRequested += (act,result)=>{
                if(OnMarbleActionRequested != null){
                    OnMarbleActionRequested(act,result);
                }
            };
            try {
                // Saves immediately, and any failure is rethrown as an IOException that wraps the
                // cause.
                Context.SaveChanges(true);
            } catch (Exception ex) {
                throw new IOException("Failed to create new transaction.",ex);
            }
        }
        return tx;
    }

    public void Complete(PlayerMarbleActionTransaction transaction) {
        // An action that is not in the map is logged and ignored, so finishing the same
        // transaction twice does nothing the second time.
        if (!actionsToTransactions.ContainsKey(transaction.MarbleAction)) {
            Debug.LogError("unknown transaction. something wrong...");
            return;
        }
        RemoveInternal(transaction);
        actionsToTransactions.Remove(transaction.MarbleAction);
        Context.SaveChanges(true);
    }

    public void Cancel(PlayerMarbleActionTransaction transaction) {
        if (!actionsToTransactions.ContainsKey(transaction.MarbleAction)) {
            Debug.LogError("unknown transaction. something wrong...");
            return;
        }
        RemoveInternal(transaction);
        actionsToTransactions.Remove(transaction.MarbleAction);
        Context.SaveChanges(true);
    }

    public void AddMarble(LSMarbleAddAction action,Action<LSMarbleActionResult> callback = null) {
        action.Request(callback);
    }

    public void DeleteAll(bool onlyRemoveAction = true) {
        IEnumerable<PlayerMarbleActionTransaction> txns;
        if (onlyRemoveAction) {
            // By default only transactions for Remove actions are deleted; passing false deletes
            // all of them.
            var removeOnlyTxns = actionsToTransactions.Values.Where(x => x.MarbleAction.AddOrRemove == LSMarbleActionAddOrRemove.Remove);
            txns = removeOnlyTxns;
        } else {
            txns = actionsToTransactions.Values;
        }
        if (txns.Any()) {
            RemoveInternal(txns);
            // txns is a lazy query over the map's values, and changing the map while enumerating
            // it would throw, so it is copied to an array first. Unlike Complete and Cancel, this
            // method does not call SaveChanges.
            foreach (var txn in txns.ToArray()) {
                actionsToTransactions.Remove(txn.MarbleAction);
            }
        }
    }
}
