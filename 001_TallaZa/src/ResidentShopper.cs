/*
 * The resident side of shopping: it decides the coins to spend and deducts them from the
 * resident's budget. During a carnival it asks for the maximum budget and pays nothing. Start
 * resolves the model only once, and both overrides call it first in case the base class reaches
 * them earlier.
 */
using UnityEngine;
using UniLinq;

/// <summary>
/// 住人の買い物コンポーネント。
/// </summary>
public class ResidentShopper : ShopperBase
{
    PlayerCharacter resident;
    bool started;

    protected void Start()
    {
        if (started) return;
        started = true;

        resident = CharacterObjectManager.Instance.GetModel<PlayerCharacter>(gameObject);
    }

    protected override int GetCoinsToWantToPay()
    {
        if (!started)
            Start();

        // カーニバルのときは最大予算分
        int result;
        if (Carnival.Instance.IsCarnivalOpen) {
            result = resident.MaxBudget;
        } else {
            result = resident.GetPaidAmount(true);
        }
        return result;
    }

    protected override void Pay(int amount, PlayerShopBuilding shop)
    {
        if (!started)
            Start();

        // カーニバルのときは 0
        if (Carnival.Instance.IsCarnivalOpen) {
            amount = 0;
        }
        
        // Experience is added even when a carnival has set the amount to 0.
        resident.Budget -= amount;
        resident.AddExperience(shop.ResidentShoppingExperience);
    }
}
