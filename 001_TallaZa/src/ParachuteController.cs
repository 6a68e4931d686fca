/*
 * Lets one character ride the parachute building. PlayBy claims the parachute, idles the character
 * and waits for the basket tween to finish a swing. Then it either releases the character or, when
 * the building tag matches, reparents the character onto the basket, waits one more swing and
 * lands it through CharacterOnGround. The coroutine and CharacterOnGround share the character
 * fields, the saved transform and two flags. Selling, a position change, warehousing and a sprite
 * visibility change all call CharacterOnGround, which clears characterWaitOrRiding so any pending
 * wait ends and the coroutine stops at its next check.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// パラシュート
/// </summary>
public class ParachuteController : BuildingController, IPlayableBuilding
{
    /// <summary>
    /// パラシュート中のアニメーション
    /// </summary>
    public CharacterMotionType characterAnimation;

    /// <summary>
    /// 現在パラシュートを使用しているキャラクター
    /// </summary>
    private ICharacter currentCharacter;
    /// <summary>
    /// キャラクターがパラシュートに乗ってる
    /// </summary>
    private bool characterRiding = false;
    /// <summary>
    /// キャラクターがパラシュートに乗ってるか、またはそのまま地上へ向かう
    /// </summary>
    private bool characterWaitOrRiding = false;
    /// <summary>
    /// <see cref="currentCharacter"/>のGameObject
    /// </summary>
    private GameObject characterGO;
    /// <summary>
    /// キャラクターのオリジナルの親
    /// </summary>
    private Transform originalCharacterParent;
    /// <summary>
    /// Local position and rotation from before reparenting, restored by CharacterOnGround only
    /// while characterRiding is true.
    /// </summary>
    private Vector3 originalCharacterPos;
    private Quaternion originalCharacterRot;

    /// <summary>
    /// 現在のレベルにおけるパラシュートのスプライト
    /// </summary>
    private new ParachuteSprite Sprite
    {
        get
        {
            return (ParachuteSprite)base.Sprite;
        }
    }

    /// <summary>
    /// Polled by WaitForBasketOnGround, where the sign of amountPerDelta tells which way the basket
    /// tween is running.
    /// </summary>
    private UITweener basketTween;

    /// <summary>
    /// キャラクターが子となる際の座標
    /// </summary>
    public Vector3 characterPositionInBasket = new Vector3(0, -0.3f, -0.1f);

    /// <summary>
    /// パラシュートを再生できる状態か。
    /// </summary>
    public bool CanPlay
    {
        get
        {
            // Blocked while a character holds the parachute or the sprite has fallen back to its
            // fallback animation.
            if (currentCharacter != null || Sprite.IsFallbackAnimationUsed)
            {
                return false;
            }
            return true;
        }
    }

    protected override void Start()
    {
        base.Start();
        // Hiding or showing the sprite forces any rider off through CharacterOnGround.
        Sprite.VisibleChanged += Sprite_VisibleChanged;
    }

    protected override void PrepareBuildingSprite()
    {
        base.PrepareBuildingSprite();
        if (Sprite != null)
        {
            //basketとゆらゆら用にparachuteにtweenが付いてると仮定
            basketTween = Sprite.Basket.GetComponent<UITweener>();
            if (basketTween == null)
            {
                Debug.LogWarning("Basket must have UITweener.");
            }
        }
    }

    /// <summary>
    /// キャラクターをパラシュートに乗せる
    /// </summary>
    public IEnumerator PlayBy(ICharacter character)
    {
        // A second caller ends at once, and the current rider keeps the parachute.
        if (currentCharacter != null) yield break;

        // Set before the first wait so a CharacterOnGround call during the wait can cancel, and
        // the check after each wait then returns without touching the character.
        characterWaitOrRiding = true;
        currentCharacter = character;
        SE9Logger.LogDebug("play parachute by " + character.Name);

        characterGO = CharacterObjectManager.Instance.Get(character);
        CharacterSprite characterSprite = characterGO.GetComponent<CharacterSprite>();
        characterSprite.SetBaseMotion(CharacterMotionType.Wait);

        yield return BuildingManager.Instance.StartCoroutine(WaitForBasketOnGround());
        //basketが揺れている間に動かすようなゲーム性はないことにする。
        //落ちている間フラフラしさせるのも険悪
        if (!characterWaitOrRiding) yield break;

        // The character rides only when this object's tag equals the tag BuildingManager returns
        // for its PlayerBuildingData. Otherwise it is released at once, with no reparenting.
        if (tag != BuildingManager.Instance.GetBuildingTag(PlayerBuildingData))
        {
            //純正の時はパラシュートの中を表示させない
            CharacterOnGround();
        }
        else
        {
            //キャラクターをパラシュートの子にする
            characterRiding = true;
            characterSprite.SetBaseMotion(characterAnimation);
            characterSprite.SetHFlip(Vector3.left);

            // Saved before reparenting so CharacterOnGround can put the character back where it
            // was.
            originalCharacterParent = characterGO.transform.parent;
            originalCharacterPos = characterGO.transform.localPosition;
            originalCharacterRot = characterGO.transform.localRotation;
            // World rotation is reset before parenting so the character sits unrotated in the
            // basket at characterPositionInBasket.
            characterGO.transform.rotation = Quaternion.identity;
            characterGO.transform.parent = Sprite.Basket.transform;
            characterGO.transform.localPosition = characterPositionInBasket;

            //念のため1Frame待ってから待つ
            yield return null;
            // A second full swing keeps the rider on the basket for one trip before landing.
            yield return BuildingManager.Instance.StartCoroutine(WaitForBasketOnGround());
            //basketが揺れている間に動かすようなゲーム性はないことにする。
            //落ちている間フラフラさせるのも険悪
            if (!characterWaitOrRiding) yield break;

            CharacterOnGround();
        }
    }

    /// <summary>
    /// Reparenting is undone only if the character is riding, and the references are cleared only
    /// if both are set. characterWaitOrRiding is cleared every time, which ends
    /// WaitForBasketOnGround loops and makes PlayBy return at its next check.
    /// </summary>
    public void CharacterOnGround()
    {
        if (characterGO != null && currentCharacter != null)
        {
            //キャラクターを子から外す
            if (characterRiding)
            {
                characterRiding = false;
                characterGO.transform.parent = originalCharacterParent;
                characterGO.transform.localPosition = originalCharacterPos;
                characterGO.transform.localRotation = originalCharacterRot;
            }

            characterGO = null;
            currentCharacter = null;
        }
        characterWaitOrRiding = false;
    }

    /// <summary>
    /// Waits while amountPerDelta is positive, then while it is negative, so it returns once the
    /// tween has turned back. If it is called mid-negative, the first loop is skipped. A zero value
    /// ends both loops at once, and clearing characterWaitOrRiding ends either loop early.
    /// </summary>
    IEnumerator WaitForBasketOnGround()
    {
        //地上にいる間
        while (characterWaitOrRiding && basketTween.amountPerDelta>0)
        {
            yield return null;
        }
        //地上から離れる間
        while (characterWaitOrRiding && basketTween.amountPerDelta < 0)
        {
            yield return null;
        }
    }

    protected override void OnSell()
    {
        base.OnSell();

        // Selling, moving and warehousing each release any rider after the base handling.
        CharacterOnGround();
    }

    protected override void OnPositionChangeProcessStarted()
    {
        base.OnPositionChangeProcessStarted();

        CharacterOnGround();
    }

    protected override void OnPutToWarehouse()
    {
        base.OnPutToWarehouse();

        CharacterOnGround();
    }

    void Sprite_VisibleChanged(BuildingSpriteBase obj)
    {
        //パラシュートを畳んだらキャラを強制的に地上に落とす
        CharacterOnGround();
    }
}
