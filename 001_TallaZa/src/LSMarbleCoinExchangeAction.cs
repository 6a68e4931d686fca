/*
 * Exchanges marbles for coins and splits the granted coins into paid and free shares by how much
 * of each marble kind was spent. Request takes a balance snapshot before spending, and
 * RequestHSPCoinAction takes another after a successful spend. ExecuteAction compares the two
 * snapshots to credit the coins. GetDataDictionary stores the coin amounts so the resend
 * constructor can rebuild the action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using EVVEVEX.Promise;
using UnityEngine;

public class LSMarbleCoinExchangeAction : LSMarbleRemoveAction
{
    private const string DATA_KEY_COIN_AMOUNT_WITH_BONUS = "coinAmountWithBonus";
    private const string DATA_KEY_BONUS_COIN_AMOUNT = "bonusCoinAmount";

    /// <summary>
    /// Balance snapshots before (old) and after (new) the spend, filled by Request and
    /// RequestHSPCoinAction.
    /// </summary>
    private long oldFreeMarbles, oldPaidMarbles;
    private long newFreeMarbles, newPaidMarbles;

    /// <summary>
    /// 通常用コンストラクタ
    /// </summary>
    public LSMarbleCoinExchangeAction(GameContext context, int marbleAmount, int coinWithBonusAmount, int bonusCoinAmount, string itemTypeCode) : base(context, LSMarbleActionType.CoinExchange, marbleAmount, itemTypeCode)
    {
        this.CoinWithBonusAmount = coinWithBonusAmount;
        this.BonusCoinAmount = bonusCoinAmount;
    }

    /// <summary>
    /// 再送用コンストラクタ
    /// </summary>
    public LSMarbleCoinExchangeAction(GameContext context, Dictionary<string, object> data) : base(context, data) {
        // Stored values are read back as long and narrowed to int.
        CoinWithBonusAmount = (int) GetSafely<long>(data, DATA_KEY_COIN_AMOUNT_WITH_BONUS);
        BonusCoinAmount = (int) GetSafely<long>(data, DATA_KEY_BONUS_COIN_AMOUNT);
    }

    public int CoinWithBonusAmount { get; private set; }

    public int BonusCoinAmount { get; private set; }

    /// <summary>
    /// サーバ側へのマーブル利用リクエスト送信
    /// </summary>
    public override void Request(Action<LSMarbleActionResult> callback, int remainRetryCount = int.MaxValue)
    {
        callback = callback ?? SE9UnityTools.Noop;

        // In the editor the whole marble count is treated as free and no balance query is made.
        if (Application.isEditor) {
            oldFreeMarbles = Context.Player.Marble;
            oldPaidMarbles = 0;
            base.Request(callback, remainRetryCount);
        }
        else {
            Context.Player.UpdateMarbleBalance((freeBalance, paidBalance, totalBalance, result) =>
            {
                if (!result.IsSuccess())
                {
                    // If the balance query fails, the spend is never requested and the caller gets
                    // a failure result.
                    callback(new LSMarbleActionResult(this, false, "query marble balance failed.", false,
                        LSMarbleActionErrorType.Unknown, true));
                    return;
                }

                oldFreeMarbles = freeBalance;
                oldPaidMarbles = paidBalance;
                // base.Request runs only after the old snapshot is taken, since ExecuteAction
                // needs it.
                base.Request(callback, remainRetryCount);
            });
        }
    }


    /// <summary>
    /// Hspマーブル消費アクションの送信
    /// </summary>
    protected override void RequestHSPCoinAction(HSPCoin.HSPCoinActionCB callback) {
        base.RequestHSPCoinAction(new HSPCoinActionCallback((totalCoinBalance, hspCoinResult) => {
            // On a spend error the original result goes back unchanged.
            if (GetErrorTypeOf(hspCoinResult) != LSMarbleActionErrorType.None) {
                callback.OnCoinAction(totalCoinBalance, hspCoinResult);
                return;
            }

            Context.Player.UpdateMarbleBalance((freeBalance, paidBalance, _, queryResult) => {
                if (queryResult.IsSuccess()) {
                    newFreeMarbles = freeBalance;
                    newPaidMarbles = paidBalance;
                }

                // The balance query's result is forwarded instead of the spend result, so a failed
                // query reaches the caller as the outcome. New balances are kept only when the
                // query succeeded.
                callback.OnCoinAction(totalCoinBalance, queryResult);
            });
        }));
    }

    /// <summary>
    /// マーブル消費が終わった後にアクションを実行する。
    /// </summary>
    protected override void ExecuteAction() {
        // 購入前と購入後の各マーブル所持数から、それぞれの消費割合を算出して
        // 商品のコイン割合を計算する
        var consumedFreeMarbles = Math.Max(
            (oldFreeMarbles - newFreeMarbles), 0
        );
        // Negative differences are floored at zero.
        var consumedPaidMarbles = Math.Max(
            (oldPaidMarbles - newPaidMarbles), 0
        );

        var paidRatio = (double)consumedPaidMarbles /
                        (consumedFreeMarbles + consumedPaidMarbles);

        Player player = Context.Player;

        // Only the non-bonus coins are split; the bonus always lands in free coins. Example: old
        // 100 free and 50 paid, new 70 and 40, gives 30 and 10 consumed and ratio 0.25. With 1100
        // coins including 100 bonus, paid is ceil(1000 × 0.25) = 250 and free is 850.
        var paidCoins = (long) Math.Ceiling((CoinWithBonusAmount - BonusCoinAmount)*Math.Min(paidRatio, 1.0));

        var freeCoins = CoinWithBonusAmount - paidCoins;

        // Both shares are capped at the int maximum before the casts below.
        freeCoins  = Math.Min(freeCoins, 0x7fffffff);
        paidCoins  = Math.Min(paidCoins, 0x7fffffff);

        player.AddCoin((int) freeCoins, (int) paidCoins, "BUY_BY_MARBLE");
        
        // The coins are already granted, so a logging failure is only logged or reported and does
        // not undo them.
        try {
            APISingletonModel<LogConsumptionAPI>.Instance.LogCoinExchanged(MarbleAmount, LSGameManager.CurrentScene, CoinWithBonusAmount);
        } catch (System.IO.IOException e) {
            Debug.LogWarning("An IOException thrown while logging cash payment: " + e);
        } catch (Exception e) {
            Debug.LogException(e);
            LSErrorReport.OnUnexpectedException(e, LSErrorReportType.UnexpectedException);
        }
    }

    /// <summary>
    /// アクション情報を連想配列クラスにして返す
    /// </summary>
    public override Dictionary<string, object> GetDataDictionary()
    {
        var dic = base.GetDataDictionary();
        dic[DATA_KEY_COIN_AMOUNT_WITH_BONUS] = this.CoinWithBonusAmount;
        dic[DATA_KEY_BONUS_COIN_AMOUNT] = this.BonusCoinAmount;

        return dic;
    }
}
