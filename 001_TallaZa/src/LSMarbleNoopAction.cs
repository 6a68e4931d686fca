/*
 * Remove action that charges marbles under its own item type code and has no effect of its own, so
 * a success only stores the balance, completes the transaction and logs the use.
 */
using System.Collections.Generic;
using TallaZa.Data;

public class LSMarbleNoopAction : LSMarbleRemoveAction {
    public const string ITEM_TYPE_CODE = "dreamgarden_coin_009";

    public LSMarbleNoopAction(GameContext context, int marbleAmount) :
    base(context, LSMarbleActionType.Noop, marbleAmount, ITEM_TYPE_CODE) {
    }

    public LSMarbleNoopAction(GameContext context, Dictionary<string, object> data) : base(context, data) {
    }

    protected override void ExecuteAction() {
        // NOOP
    }
}
