/*
 * A shopper whose payment per purchase is a random whole number in a range. The range comes from a
 * VisitorRank or is passed in directly, and its Pay step does nothing.
 */
using UnityEngine;

/// <summary>
/// 2014/09/28
/// ランキング訪問者みたいな非ぷ民と共通のお買い物能力を持った人
/// </summary>
public class VisitorShopper : ShopperBase
{
    /// <summary>
    /// Inclusive bounds for GetCoinsToWantToPay; both are zero until SetVisitorRank or
    /// SetPaymentRange is called.
    /// </summary>
    int minPayment;
    int maxPayment;
    VisitorRank visitorRank;

    #region Public Methods
    /// <summary>
    /// 訪問者のランクを変更する。
    /// </summary>
    /// <param name="visitorRank"></param>
    public void SetVisitorRank(VisitorRank visitorRank)
    {
        // Ranks A to F map to falling ranges, with F running from 20 to 100 and so overlapping E.
        // Any other rank gets 1 to 30.
        switch (visitorRank)
        {
            case VisitorRank.A:
                this.minPayment = 300;
                this.maxPayment = 350;
                break;
            case VisitorRank.B:
                this.minPayment = 200;
                this.maxPayment = 250;
                break;
            case VisitorRank.C:
                this.minPayment = 150;
                this.maxPayment = 200;
                break;
            case VisitorRank.D:
                this.minPayment = 120;
                this.maxPayment = 140;
                break;
            case VisitorRank.E:
                this.minPayment = 80;
                this.maxPayment = 100;
                break;
            case VisitorRank.F:
                this.minPayment = 20;
                this.maxPayment = 100;
                break;
            default:
                this.minPayment = 1;
                this.maxPayment = 30;
                break;
        }
    }

    /// <summary>
    /// この訪問者が支払う料金を変更する
    /// </summary>
    public void SetPaymentRange(int minPayment, int maxPayment)
    {
        // Replaces any range set by SetVisitorRank; a later SetVisitorRank call replaces this one
        // in turn.
        this.minPayment = minPayment;
        this.maxPayment = maxPayment;
    }
    #endregion

    #region Override Methods
    protected override int GetCoinsToWantToPay()
    {
        // Unity's integer Random.Range excludes the upper bound, so the +1 makes maxPayment
        // reachable; rank D draws from 120 to 140 inclusive.
        return Random.Range(minPayment, maxPayment + 1);
    }

    protected override void Pay(int amount, PlayerShopBuilding shop)
    {
        // かわいい訪問者は防衛隊のお給料に影響を与えないので処理無し
    }
    #endregion

    /// <summary>
    /// Holds the same rank-to-range table as SetVisitorRank but returns it as a new
    /// MinimumAndMaxCoinAmount without touching the payment fields. The two tables only stay
    /// matched if both are edited together.
    /// </summary>
    MinimumAndMaxCoinAmount GetMinimumAndMaxCoinAmount(VisitorRank visitorRank)
    {
        MinimumAndMaxCoinAmount mamca;
        switch (visitorRank)
        {
            case VisitorRank.A:
                mamca = new MinimumAndMaxCoinAmount {
                    minimumCoinAmount = 300,
                    maxCoinAmount = 350,
                };
                break;
            case VisitorRank.B:
                mamca = new MinimumAndMaxCoinAmount {
                    minimumCoinAmount = 200,
                    maxCoinAmount = 250,
                };
                break;
            case VisitorRank.C:
                mamca = new MinimumAndMaxCoinAmount {
                    minimumCoinAmount = 150,
                    maxCoinAmount = 200,
                };
                break;
            case VisitorRank.D:
                mamca = new MinimumAndMaxCoinAmount {
                    minimumCoinAmount = 120,
                    maxCoinAmount = 140,
                };
                break;
            case VisitorRank.E:
                mamca = new MinimumAndMaxCoinAmount {
                    minimumCoinAmount = 80,
                    maxCoinAmount = 100,
                };
                break;
            case VisitorRank.F:
                mamca = new MinimumAndMaxCoinAmount {
                    minimumCoinAmount = 20,
                    maxCoinAmount = 100,
                };
                break;
            // Unlisted ranks fall back to 1 to 30 here as well.
            default:
                mamca = new MinimumAndMaxCoinAmount {
                    minimumCoinAmount = 1,
                    maxCoinAmount = 30,
                };
                break;
        }
        return mamca;
    }
}
