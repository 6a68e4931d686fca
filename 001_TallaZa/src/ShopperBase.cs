/*
 * Base for characters that shop. A coroutine checks the shop and, in the player's scene, gets the
 * amount the subclass wants to pay. It buys once, or three times during a carnival, and charges
 * each purchase through the subclass. Then it plays clover and floating coin effects, notifies the
 * shop and raises ShoppingDoneEvent. Subclasses supply GetCoinsToWantToPay and Pay, and the two
 * DoShopping overloads start the coroutine on this component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TallaZa.Data;
using UniLinq;

/// <summary>
/// キャラクターの買い物コンポーネントの基本クラス
/// </summary>
public abstract class ShopperBase : MonoBehaviour
{
    /// <summary>
    /// 疑似通貨を表示する親オブジェクト
    /// </summary>
    public GameObject floatingCoinParent;

    /// <summary>
    /// スプライト制御コンポーネント
    /// </summary>
    protected CharacterSprite characterSprite;

    /// <summary>
    /// Carries the shopper, the shop, the total paid and whether any Shopping call succeeded; runs
    /// that end early do not raise it.
    /// </summary>
    public event Action<GameObject, PlayerShopBuilding, int, bool> ShoppingDoneEvent;

    protected abstract int GetCoinsToWantToPay();
    protected abstract void Pay(int amount, PlayerShopBuilding shop);

    protected virtual void Awake()
    {
        // 疑似通貨親が未設定ならゲームオブジェクトの持ち物扱い
        if (floatingCoinParent == null)
        {
            floatingCoinParent = this.gameObject;
        }

    }

    /// <summary>
    /// 買い物を行うコルーチンを作ってスタートし、Coroutine オブジェクトを返します。
    /// </summary>
    /// <param name="shop">購入先のお店</param>
    public virtual Coroutine DoShopping(PlayerShopBuilding shop)
    {
        return StartCoroutine(_DoShopping(shop));
    }

    /// <summary>
    /// 買い物を行うコルーチンを作ってスタートし、Coroutine オブジェクトを返します。
    /// </summary>
    /// <param name="shopGO">買い物するショップの建物ゲームオブジェクト</param>
    public virtual Coroutine DoShopping(GameObject shopGO)
    {
        // Objects whose building data is missing or not of the Shop class are rejected with a
        // warning, and null is returned instead of a coroutine.
        var buildingController = shopGO.GetComponent<BuildingController>();
        var buildingData = buildingController.PlayerBuildingData;
        if (buildingData.BuildingData == null || buildingData.BuildingData.BuildingClass != buildings_building_class.Shop)
        {
            SE9Logger.LogWarning("shopGO is not shop.");
            return null;
        }

        return StartCoroutine(_DoShopping(buildingData as PlayerShopBuilding));
    }

    /// <summary>
    /// 買い物を行うコルーチンを定義する。
    /// このメソッドを直接呼ばないこと。
    /// </summary>
    protected virtual IEnumerator _DoShopping(PlayerShopBuilding shop)
    {
        // A shop already in use ends the run at once, without raising the done event.
        while (shop.IsInUseByCharacter) { yield break; }

        var shopGO = shop.BuildingObject;
        if (shopGO == null) { yield break; }
        // Found once and cached, first on this object and then on its children.
        if (characterSprite == null)
        {
            characterSprite = this.gameObject.GetComponent(typeof(CharacterSprite)) as CharacterSprite;
            if (characterSprite == null)
            {
                characterSprite = this.gameObject.GetComponentInChildren(typeof(CharacterSprite)) as CharacterSprite;
            }
        }
        // (不本意ながら) プレイヤーの場合：支払い請求額を取得する
        // (不本意ながら) ゲスト滞在中：購入意欲利根川法による判定で 1 または 0 という値を返してくる
        int purchaseAmount = 0;
        // Only in the player's own scene is the amount asked of the subclass, and zero or less
        // ends the run; in other scenes 0 is passed to Shopping.
        if (LSGameManager.IsPlayerScene)
        {
            purchaseAmount = GetCoinsToWantToPay();
            if (purchaseAmount <= 0) yield break;
        }

        //NOTE:カーニバルイベント中は三連チャンで買い物を行う
        int shoppingCount = 1;
        if(Carnival.Instance.IsCarnivalOpen){
            shoppingCount = 3;
        }

        int totalActualPurchaseAmount = 0;
        bool shoppingSucceeded = false;
        List<int> actualPurchaseList = new List<int>();
        // Once any pass succeeds, shoppingSucceeded stays true. Passes that bought nothing are
        // neither paid nor listed. Example: a carnival with amounts 5, 0, 5 pays twice, for a
        // total of 10 and a list of [5, 5].
        for (int i = 0; i < shoppingCount; i++) {
            int actualPurchaseAmount = 0;
            bool inMyStreet = LSGameManager.IsPlayerScene;
            // 商品を買う処理：在庫なければ 0、在庫があれば purchaseAmountだけ included する
            shoppingSucceeded = shop.Shopping(purchaseAmount, inMyStreet, out actualPurchaseAmount) || shoppingSucceeded;// プレイヤーだったらお金足りてたら１、足りなかったら０
            if (actualPurchaseAmount <= 0) { continue; }

            Pay(actualPurchaseAmount, shop);
            totalActualPurchaseAmount += actualPurchaseAmount;
            actualPurchaseList.Add(actualPurchaseAmount);
        }

        // Only residents with a positive total get the clover animation, and it finishes before
        // the coins appear.
        if( this is ResidentShopper && 0<totalActualPurchaseAmount)
            yield return StartCoroutine(DoGetExperimentCloverAnimation(shop));

        // One floating coin per paid purchase, with 0.3 s between coins and 0.9 s after the last
        // one.
        for (int i = 0; i < actualPurchaseList.Count; i++) {
            yield return StartCoroutine(LSFloatingCoin.Instance.StartFloating(floatingCoinParent.transform, actualPurchaseList[i].ToString()));
            if (i == actualPurchaseList.Count - 1) {
                yield return new WaitForSeconds(0.9f);
            } else {
                yield return new WaitForSeconds(0.3f);
            }
        }

        if (shoppingSucceeded && shopGO != null)
        {
            // DontRequireReceiver lets shop objects with no OnShoppingDone handler ignore the
            // message.
            shopGO.SendMessage("OnShoppingDone", characterSprite, SendMessageOptions.DontRequireReceiver);
        }

        // ピコピコハンマー建物の場合はビームして叩く
        if (shop.BuildingId == 35 || shop.BuildingId == 450) // 裏ピコピコハンマー店も
        {
            if (shop.IsInUseByCharacter == false && shopGO != null)
            {
                // These two ids expect a PikoPikoHammerController on the shop object.
                var pikoham = shopGO.GetComponent<PikoPikoHammerController>();
                yield return StartCoroutine(pikoham.PlayBy(gameObject));
            }
        }

        if (ShoppingDoneEvent != null)
        {
            ShoppingDoneEvent(gameObject, shop, totalActualPurchaseAmount, shoppingSucceeded);
        }
    }

    /// <summary>
    /// Starts one clover per experience point without waiting for it to finish, 0.3 s apart, e.g. 3
    /// experience takes about 0.9 s.
    /// </summary>
    private IEnumerator DoGetExperimentCloverAnimation(PlayerShopBuilding shop)
    {
        for (int i = 0; i < shop.ResidentShoppingExperience; i++) {
            StartCoroutine(LSFloatingClover.Instance.StartFloating(floatingCoinParent.transform, null));
            yield return new WaitForSeconds(0.3f);
        }
    }
}
