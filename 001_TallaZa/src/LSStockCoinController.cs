/*
 * Launches one stock coin and credits its coins to the player when it reaches the status bar.
 * Iniialize must run before Spawn. _Spawn applies the force, waits 2.5 seconds and starts the
 * flight, and the arrival callback adds the coins. If the component is disabled while spawning,
 * OnDisable credits the coins at once.
 */
using System.Collections;
using UnityEngine;

public class LSStockCoinController : MonoBehaviour
{
    private const float SPAWNED_COIN_WAIT_TIME = 2.5F;

    private bool spawning;

    private PlayerShopBuilding shop;
    private int coinAmount;

    public void Iniialize(PlayerShopBuilding shop, int coinAmount)
    {
        this.shop = shop;
        this.coinAmount = coinAmount;
    }
    
    public Coroutine Spawn(Vector3 force)
    {
        return StartCoroutine(_Spawn(force));
    }
    
    private IEnumerator _Spawn(Vector3 force)
    {
        // A second Spawn while one is running ends immediately.
        if (spawning)
        {
            yield break;
        }

        spawning = true;

        // Start Animation
        TweenScale coinAnime = GetComponent<TweenScale>();
        coinAnime.Reset();
        coinAnime.Play(true);
        
        // 力をコインにかける
        rigidbody.useGravity = true;
        rigidbody.AddForce(force);
        
        // 2.5秒待つ
        yield return new WaitForSeconds(SPAWNED_COIN_WAIT_TIME);

        // Disabling only the component leaves this coroutine running. OnDisable has already
        // credited the coins in that case, so stopping here avoids paying twice.
        if (gameObject == null || !gameObject.activeInHierarchy || !enabled)
        {
            yield break;
        }
        
        // キャプチャ
        int capturedCoinAmount = coinAmount;
        PlayerShopBuilding capturesShop = shop;
            
        // 移動開始
        FlyingStatusObjectManager.StartFlyingFrom(gameObject, FlyingObjectType.Coin, () => {
            ActionOnCoinArrivedAtStatusBar(capturesShop, capturedCoinAmount);
        }, null,
            "COLLECT_SHOP_SALES" + shop.BuildingId);

        spawning = false;
    }

    private static void ActionOnCoinArrivedAtStatusBar(PlayerShopBuilding shop, int coinAmount)
    {
        // CollectしたタイミングではなくここでPlayerに通知
        if (LSGameManager.GameState != LSGameState.Playing || !LSGameManager.IsPlayerScene)
        {
            return; // ステータスバーがない
        }
        
        var player = LSGameManager.GameContext.Player;

        if (player != null)
        {
            player.AddCoin(coinAmount, "COLLECT_SHOP_SALES_" + shop.BuildingId);
        }
    }
    
    void OnDisable()
    {
        if (spawning && shop != null)
        {
            // Force
            ActionOnCoinArrivedAtStatusBar(shop, coinAmount);
        }

        spawning = false;

        shop = null;
        coinAmount = 0;
    }
}
