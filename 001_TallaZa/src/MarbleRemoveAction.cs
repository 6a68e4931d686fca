/*
 * Base for actions that spend marbles. Its ProcessResult applies the subclass's ExecuteAction only
 * after the server has accepted the charge. An application-level rejection cancels the
 * transaction, and any other failure leaves the action Ready for a retry. The paired result type
 * marks which failures must stop the game.
 */
using MiniJSON;

public abstract class LSMarbleRemoveAction : LSMarbleAction {
    abstract protected void ExecuteAction();

    protected LSMarbleRemoveAction(TallaZa.Data.GameContext context,
            LSMarbleActionType actionType, int marbleAmount, string itemTypeCode) :
    base(context, actionType, LSMarbleActionAddOrRemove.Remove, marbleAmount, itemTypeCode) {
    }

    protected LSMarbleRemoveAction(TallaZa.Data.GameContext context, System.Collections.Generic.Dictionary<string, object> data) :
    base(context, data) {
    }

    /// <summary>
    /// On success the balance is stored first, then the purchased effect runs, then the transaction
    /// is completed and the use logged; an exception thrown from ExecuteAction would leave the
    /// transaction open.
    /// </summary>
    protected override LSMarbleActionResult ProcessResult(HSPResult hspResult, long totalCoinBalance, bool marbleUpdateSucceeded) {
        LSMarbleRemoveActionResult result = new LSMarbleRemoveActionResult(this, hspResult, marbleUpdateSucceeded);
        if (result.IsSucceeded) {
            UnityEngine.Debug.Log("marble request succeeded: " + hspResult);

            TallaZa.Data.GameContext context = LSGameManager.GameContext;
            if (marbleUpdateSucceeded) {
                context.Player.SetMarble((int) totalCoinBalance);
            }
            ExecuteAction();
            transaction.Complete();
            context.LogMarbleFlowStatements.UseMarble(MarbleAmount);
            State = LSMarbleActionState.Completed;
        } else if (result.ErrorType == LSMarbleActionErrorType.RejectedOnApplicationLayer) {
            UnityEngine.Debug.LogWarning("HSPCoin request refused: " + hspResult);
            transaction.Cancel();
            State = LSMarbleActionState.Cancelled;
            ExecuteActionOnCancelled();
        } else {
            State = LSMarbleActionState.Ready;
        }
        return result;
    }

    /// <summary>
    /// Empty by default; it runs after State is already Cancelled.
    /// </summary>
    protected virtual void ExecuteActionOnCancelled() {
    }
}


/// <summary>
/// Only Success and RejectedOnApplicationLayer let the game continue; SystemError and Unknown set
/// CanContinueGame to false.
/// </summary>
public class LSMarbleRemoveActionResult : LSMarbleActionResult {
    public LSMarbleRemoveActionResult(LSMarbleAction action, HSPResult hspResult, bool marbleUpdateSucceeded) : 
    base(action, hspResult, marbleUpdateSucceeded) {
        switch (ErrorType) {
        case LSMarbleActionErrorType.Success:
        case LSMarbleActionErrorType.RejectedOnApplicationLayer:
            CanContinueGame = true;
            break;
        case LSMarbleActionErrorType.SystemError:
        case LSMarbleActionErrorType.Unknown:
        default:
            CanContinueGame = false;
            break;
        }
    }
} 
