/*
 * Shows a shop building's stock: the count/max label, a countdown to the next stock or "Full", and
 * the coins that burst out when stock is collected. SetBuildingController binds the shop and
 * subscribes to its count changes, which refresh the label and timer. Each SpawnCoin call launches
 * one coin from a shared static pool. It takes the coin's start position and force from plans that
 * Initialize builds for the collected count, and returns the coin to the pool when its spawn
 * finishes. The stopper collider stays on while any coin is in play, and disabling the component
 * destroys in-flight coins and raises OnDisabled.
 */
using System;
using TallaZa.Data;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LSStockIconController : MonoBehaviour
{
    private const float COIN_FORCE_X = 5;
    private const float COIN_HALF_FORCE_X = 2.5F;
    private const float COIN_FORCE_Y = 150;
    
    private const float COIN_POSITION_Z_LAYER_0 = -30;
    private const float COIN_POSITION_Z_LAYER_1 = -50;
    private const float COIN_POSITION_Z_LAYER_2 = -70;
    private const float COIN_POSITION_Z_LAYER_3 = -90;
    private const float COIN_POSITION_Z_LAYER_4 = -110;

    public event Action<LSStockIconController> OnDisabled;

    public bool IsShown { get; private set; }

    private const float VISIBILITY_X_MARGIN = 1800;

    public Transform coinPositionBase;

    public GameObject icon;

    public LSUILabel stockNumLabel;

    public SE9CountingLabel timerlabel;

    public Collider stopper;
    public float forceY = 200;

    private PlayerShopBuilding playerShopBuilding;

    // Coin
    public static SE9GenericObjectPool<GameObject> Pool {
        // Builds the shared pool and its holder object on first use. Both are rebuilt once the
        // holder has been destroyed, because Unity's null check reports a destroyed GameObject as
        // null.
        get {
            if (_pool != null && _poolGO != null) {
                return _pool;
            }

            _pool = new SE9GenericObjectPool<GameObject>();

            _poolGO = new GameObject("_StockIconCoinPool");
            _pool.CreateLogic = () => {
                GameObject prefab = Resources.Load("Prefab/Replenish/CoinAnimation") as GameObject;
                GameObject created = NGUITools.AddChild(_poolGO, prefab);
                return created;
            };

            _pool.SaveLogic = coin => {
                coin.gameObject.SetActive(false);
                coin.transform.parent = _poolGO.transform;
                return coin;
            };

            _pool.DestroyLogic = coin => UnityEngine.Object.Destroy(coin);

            return _pool;
        }
    }

    private static SE9GenericObjectPool<GameObject> _pool;
    private static GameObject _poolGO;
    private LSGameManager gameManager;
    /// <summary>
    /// Planned coins not yet launched. SpawnCoin uses this value minus one as the plan index and
    /// counts it down to 0.
    /// </summary>
    private int spawnedCoinLastIndex;

    /// <summary>
    /// Coins launched and not yet returned; this count drives IsCoinSpawning and the stopper.
    /// </summary>
    private int nowSpawnedCoinNum;
    private bool IsCoinSpawning {
        get {
            return nowSpawnedCoinNum > 0;
        }
    }

    private List<GameObject> spawnedCoins = new List<GameObject>();
    private List<Vector3> spawnCoinAddForcePlan = new List<Vector3>();
    private List<Vector3> spawnCoinPositionPlan = new List<Vector3>();

    /// <summary>
    /// The stopper stays off until the first coin launches.
    /// </summary>
    private void Awake()
    {
        stopper.enabled = false;
    }

    public void SetBuildingController(BuildingController controller)
    {
        // The cast throws InvalidCastException if the building data is not a PlayerShopBuilding.
        playerShopBuilding = (PlayerShopBuilding)controller.PlayerBuildingData;

        StartCountDown();
        ObserveCollectionCount();
        OnCollectionCountChanged();
    }

    private void OnCollectionCountChanged()
    {
        // Count is left-aligned and max right-aligned, two characters each: 3 of 10 shows "3 /10".
        stockNumLabel.text = String.Format("{0,-2}/{1,2}", playerShopBuilding.StockCollectionCount, playerShopBuilding.MaxCollectionStock);

        // At full stock the timer stops and reads Full; any other count restarts the countdown
        // from NextStockRemainTime.
        if (playerShopBuilding != null && playerShopBuilding.StockCollectionCount == playerShopBuilding.MaxCollectionStock)
        {
            if (timerlabel != null)
            {
                timerlabel.StopCount();
                timerlabel.ForceSetText("Full");
            }
        }
        else
        {
            StartCountDown();
        }
    }
    
    /// <summary>
    /// Builds the per-coin force and position plans. SpawnCoin reads them from index
    /// spawnedCoinLastIndex - 1 downward, so the final reversal makes coins launch in the order
    /// their rows are planned.
    /// </summary>
    private void Initialize(int spawnCoinNum)
    {
        spawnCoinAddForcePlan = new List<Vector3>();
        spawnCoinPositionPlan = new List<Vector3>();

        // Counts 1 to 10 each produce exactly that many plan entries; any other count produces
        // none.
        spawnedCoinLastIndex = spawnCoinNum;

        //spawnCoinNumに使える数字
        // 1,2,3,4
        // 6,8
        // 5
        //マップレベル4あたりから5,7,9,10が使えるようになります

        switch(spawnCoinNum)
        {
        case 1:
        case 2:
        case 3:
        case 4:
            SpawnCoinOnOneLine(spawnCoinNum, COIN_FORCE_Y, COIN_POSITION_Z_LAYER_1);
            break;
        case 5:
        case 6:
        case 8:
            // 8 adds a front row of 2 before the 3-2-1 rows used by 6; 5 stops after the rows of 3
            // and 2.
            if(spawnCoinNum == 8) 
            {
                SpawnCoinOnOneLine(2, COIN_FORCE_Y, COIN_POSITION_Z_LAYER_0);
            }
            
            SpawnCoinOnOneLine(3, COIN_FORCE_Y, COIN_POSITION_Z_LAYER_1);
            SpawnCoinOnOneLine(2, COIN_FORCE_Y, COIN_POSITION_Z_LAYER_2);
            
            if(spawnCoinNum >= 6) 
            {
                SpawnCoinOnOneLine(1, COIN_FORCE_Y, COIN_POSITION_Z_LAYER_3);
            }
            break;
        case 7:
        case 9:
        case 10:
            // 7 uses rows of 4 and 3, 9 adds a row of 2, and 10 adds a final 1, each row at a more
            // negative z.
            SpawnCoinOnOneLine(4, COIN_FORCE_Y, COIN_POSITION_Z_LAYER_1);
            SpawnCoinOnOneLine(3, COIN_FORCE_Y, COIN_POSITION_Z_LAYER_2);
            
            if(spawnCoinNum >= 9)
            {
                SpawnCoinOnOneLine(2, COIN_FORCE_Y, COIN_POSITION_Z_LAYER_3);
                
                if(spawnCoinNum == 10)
                {
                    SpawnCoinOnOneLine(1, COIN_FORCE_Y, COIN_POSITION_Z_LAYER_4);
                }
            }
            break;
        }


        
        //オブジェクトの生成順通りで格納しているので、後から出現してくるため逆順で格納しなおします
        spawnCoinAddForcePlan.Reverse();
        spawnCoinPositionPlan.Reverse();
    }

    public void HideSprite()
    {
        icon.SetActive(false);
        timerlabel.StopCount();
        timerlabel.gameObject.SetActive(false);
        stockNumLabel.gameObject.SetActive(false);
    }

    private void StartCountDown()
    {
        if (playerShopBuilding == null)
        {
            return;
        }
        
        icon.SetActive(true);
        stockNumLabel.gameObject.SetActive(true);
        timerlabel.gameObject.SetActive(true);
        timerlabel.Value = playerShopBuilding.NextStockRemainTime;
        timerlabel.StartCount();
    }
    
    private void ObserveCollectionCount()
    {
        if (playerShopBuilding == null)
        {
            return;
        }
        // Removing first keeps repeated enables from subscribing the handler twice.
        playerShopBuilding.OnCollectionCountChanged -= OnCollectionCountChanged;
        playerShopBuilding.OnCollectionCountChanged += OnCollectionCountChanged;
    }
    
    private void OnEnable()
    {
        IsShown = true;
        
        icon.SetActive(true);
        stockNumLabel.gameObject.SetActive(true);

        // Without a bound shop, only the icon and label are shown; the timer and subscriptions
        // wait for SetBuildingController.
        if (playerShopBuilding != null)
        {
            StartCountDown();
            ObserveCollectionCount();
            OnCollectionCountChanged();

            if (gameManager == null)
            {
                gameManager = LSGameManager.Instance;
            }

            gameManager.OnApplicationResumed -= OnApplicationResumed;
            gameManager.OnApplicationResumed += OnApplicationResumed;
        }
    }

    private void OnDisable()
    {
        IsShown = false;

        if (stopper != null)
        {
            stopper.enabled = false;
        }
        
        // In-flight coins are destroyed rather than returned to the pool.
        DestroySpwanedCoins();
        
        if (playerShopBuilding != null)
        {
            playerShopBuilding.OnCollectionCountChanged -= OnCollectionCountChanged;
        }
        
        if (gameManager != null)
        {
            gameManager.OnApplicationResumed -= OnApplicationResumed;
        }

        // 管理者にこいつが非表示になったので確認せよ。というメッセージ
        if (OnDisabled != null)
        {
            OnDisabled(this);
        }
    }

    private void OnApplicationResumed()
    {
        OnCollectionCountChanged();
    }

    public IEnumerator SpawnCoin(int moneyPerCoin, int stockCollectionCount)
    {
        // コルーチンがstopして、stopperがOFFしないかもしれないので
        if (stockCollectionCount > spawnedCoinLastIndex && spawnedCoinLastIndex == 0
            || !IsCoinSpawning)
        {
            // Replans when no coin is in play, or when the previous plan is used up and the count
            // is positive; && binds before ||.
            Initialize(stockCollectionCount);
        }
        
        // Stops when the plan, new or current, has no coins left.
        if (spawnedCoinLastIndex == 0)
        {
            yield break;
        }
        
        GameObject obj = Pool.Get();
        obj.layer = transform.parent.gameObject.layer;
        obj.SetActive(true);
        spawnedCoins.Add(obj);
        
        //そのコインだけの番号
		int nowCoinIndex = spawnedCoinLastIndex - 1;
        
        //親子関係にしてコインの生成とコインの親オブジェクトの座標計算をさせている
        obj.transform.parent = coinPositionBase;

        // ローカル座標をセットしている
        obj.transform.localPosition = spawnCoinPositionPlan[nowCoinIndex];

        // スプライトの大きさを適切にしているらしい
        obj.GetComponent<UISprite>().MakePixelPerfect();

        // コインとぶつかるオブジェクト 
        stopper.enabled = true;

        // 添え字分を減らしておく
        spawnedCoinLastIndex --;
        nowSpawnedCoinNum ++;
        
        // コインのコンポーネントをとる
        LSStockCoinController coin = obj.GetComponent<LSStockCoinController>();
        // Each coin carries moneyPerCoin, and the shop is credited once per coin on arrival.
        coin.Iniialize(playerShopBuilding, moneyPerCoin);
        
        // Force
        yield return coin.Spawn(spawnCoinAddForcePlan[nowCoinIndex]);
        
        // Finish
        Pool.Save(obj);
        
        // Remove fails if DestroySpwanedCoins has already cleared the list and reset the count, so
        // the count is not lowered twice.
        if (spawnedCoins.Remove(obj))
        {
            nowSpawnedCoinNum --;
        }
        
        if (nowSpawnedCoinNum <= 0)
        {
            stopper.enabled = false;
        }
    }
    
    //全てのコインを削除し、リストをクリアする
    public void DestroySpwanedCoins()
    {
        foreach (var coin in spawnedCoins)
        {
            // Entries already destroyed elsewhere compare equal to null and are skipped.
            if (coin == null)
            {
                continue;
            }
            
            Destroy(coin);
        }
        
        spawnedCoins.Clear();
        nowSpawnedCoinNum = 0;
    }
    
    private void SpawnCoinOnOneLine(int coinNum, float forceY, float positionZ)
    {
        for (int i = 0; i < coinNum; i++)
        {
            //1発射台に複数のコインが並んでいる時の横の飛ばすベクトルに差をつける計算
            float coinPushForceX = -(coinNum-1)*COIN_HALF_FORCE_X + i*COIN_FORCE_X;
            // Spreads a row evenly around 0 in steps of 5: three coins get -5, 0 and 5, and two
            // get -2.5 and 2.5.
            spawnCoinAddForcePlan.Add(new Vector3(coinPushForceX, forceY, 0));
            
            // Every coin in a row starts at the same point; only the row's z differs.
            Vector3 coinPosition = new Vector3(0, 10, positionZ);
            spawnCoinPositionPlan.Add(coinPosition);
        }
    }

    private void OnDestroy()
    {
        if (playerShopBuilding != null)
        {
            playerShopBuilding.OnCollectionCountChanged -= OnCollectionCountChanged;
        }
        
        if (gameManager != null)
        {
            gameManager.OnApplicationResumed -= OnApplicationResumed;
        }
    }
}
