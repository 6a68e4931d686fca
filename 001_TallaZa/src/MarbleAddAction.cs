/*
 * Marble grant action: it sends an add request and, on success, stores the returned balance when
 * it is valid, completes the transaction, logs the added amount and marks itself Completed. Any
 * failure, rejection included, returns it to Ready so it can be requested again; it never cancels.
 */
using System.Collections.Generic;

using TallaZa.Data;

public class LSMarbleAddAction : LSMarbleAction {
    public LSMarbleAddAction(GameContext context, int amount) : this(context, LSMarbleActionType.Add, amount){
    }

    /// <summary>
    /// Lets subclasses grant marbles under another action type.
    /// </summary>
    protected LSMarbleAddAction(GameContext context, LSMarbleActionType actionType, int amount): base(context, actionType, LSMarbleActionAddOrRemove.Add, amount) {
    }

    public LSMarbleAddAction(GameContext context, Dictionary<string, object> data): base(context, data) {
    }

    protected override LSMarbleActionResult ProcessResult(HSPResult hspResult, long totalCoinBalance, bool marbleUpdateSucceeded) {
        LSMarbleAddActionResult result = new LSMarbleAddActionResult(this, hspResult, marbleUpdateSucceeded);
        if (result.IsSucceeded) {
            UnityEngine.Debug.Log("marble request succeeded: " + hspResult);

            StreetContext context = LSGameManager.GameContext.Street;
            if (marbleUpdateSucceeded) {
                context.Player.SetMarble((int) totalCoinBalance);
            }
            transaction.Complete();
            context.LogMarbleFlowStatements.AddMarble(MarbleAmount);
            State = LSMarbleActionState.Completed;
        } else {
            State = LSMarbleActionState.Ready;
        }
        return result;
    }
}


public class LSMarbleAddActionResult : LSMarbleActionResult {
    /// <summary>
    /// Add results never stop the game, whatever the error category.
    /// </summary>
    public LSMarbleAddActionResult(LSMarbleAddAction action, HSPResult hspResult, bool marbleUpdateSucceeded) : base(action, hspResult, marbleUpdateSucceeded) {
        CanContinueGame = true;
    }
}
