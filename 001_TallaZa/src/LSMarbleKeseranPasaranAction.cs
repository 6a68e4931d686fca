/*
 * Marble-spending action of type KeseranPasaran: one constructor builds it from an amount under
 * ITEM_TYPE_CODE, the other hands a dictionary to the base constructor, and ExecuteAction applies
 * the effect and logs the spend.
 */
using System;
using System.Collections.Generic;
using TallaZa.Data;

/// <summary>
/// けせらんぱせらんの次のゲームまでの待ち時間をマーブルで 0 にする。
/// </summary>
public class LSMarbleKeseranPasaranAction : LSMarbleRemoveAction {
    public const string ITEM_TYPE_CODE = "dreamgarden_coin_014";

    public LSMarbleKeseranPasaranAction(GameContext context, int marbleAmount) :
    base(context, LSMarbleActionType.KeseranPasaran, marbleAmount, ITEM_TYPE_CODE) {}

    public LSMarbleKeseranPasaranAction(GameContext context, Dictionary<string, object> data) : base(context, data) {}

    protected override void ExecuteAction() {
        // Setting the next game time to now ends the wait; the panel then begins the game.
        LSGameManager.GameContext.Street.OtherStatus.KeseranPasaranNextGameTime = LSDateTime.JapanNow;

        // Logging runs after the effect is applied and every exception is caught here, so a
        // logging failure neither undoes nor blocks it; IOException only warns, anything else is
        // reported as unexpected.
        try {
            APISingletonModel<LogConsumptionAPI>.Instance.LogRecoveryTimeShortened(MarbleAmount, LSGameManager.CurrentScene,
                buildings_id.KeseranPasaranBottle);
        }
        catch(System.IO.IOException e) {
            UnityEngine.Debug.LogWarning("An IOException thrown while logging cash payment: " + e);
        }
        catch(Exception e) {
            UnityEngine.Debug.LogException(e);
            LSErrorReport.OnUnexpectedException(e, LSErrorReportType.UnexpectedException);
        }
    }
}
