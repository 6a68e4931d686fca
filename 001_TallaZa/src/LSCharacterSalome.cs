/*
 * Controls a flying character that SalomeManager sends across the screen through Appear. Appear
 * picks a random item-producing building in the current scene, and PassThrough crosses the screen
 * in a sine wave. A tap during FlyIn stops the crossing, and Descend tweens the character down to
 * the chosen building. After an effect animation, the workshop's wait time is shortened by
 * SalomeManager.DECREASE_TIME. Action then waits and flies out on a rising curve. The status
 * property gates every step, and SalomeManager starts a new appearance only while the status is
 * Waiting. Scene switches and app pauses finish the work early through EndWork and
 * SalomeEndProcess.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TallaZa.Data;
using System.Linq;

public class LSCharacterSalome : MonoBehaviour
{

    public enum SalomeStatus
    {
        FlyIn, Tapped, FlyOut, Waiting,
        PlayAfterPause
    }

    [SerializeField]
    private float WANDER_HEIGHT; // 移動中のキャラクターの高さ
    [SerializeField]
    private float FLY_IN_SPEED; // 画面表示時間中の歩行速度
    [SerializeField]
    private float FLY_OUT_SPEED; // ボタンタップ後の歩行速度
    [SerializeField]
    private float DESCEND_SPEED_RATE; // ボタンタップ後の降下速度
    [SerializeField]
    private float WANDER_SIZE; // 移動中のキャラクターの高低差振幅
    [SerializeField]
    private float WANDER_STEP; // 移動中のキャラクターの高低差上がり幅
    [SerializeField]
    private float FLY_OUT_RATE; // ボタンタップ時の飛び上がり高さ
    [SerializeField]
    private float WAIT_TIME; // ボタンタップ時の建物上でのとどまり時間
    [SerializeField]
    private float TARGET_Y; // ボタンタップ後の降下時のy座標
    [SerializeField]
    private float TARGET_Z; // ボタンタップ後の降下時のz座標
    [SerializeField]
    private float MY_Z;
    [SerializeField]
    private bool fromLeft = true; // 左から右へ移動する場合はtrue

    [SerializeField]
    private SsSprite decreaseConstructionTimeEffectAnimation;
    [SerializeField]
    private BoxCollider salomeColider;   //サロメの当たり判定
    private BuildingController buildingController;
    private LSWorkShopController workshopController;
    private SsSprite salomeSprite;
    private GameObject targetObject;
    private int direction;
    private TallaZa.Data.StreetContext context;
    private LSGameManager gameManager;

    /// <summary>
    /// SalomeManager reads this to decide whether a new appearance may start.
    /// </summary>
    public SalomeStatus status { get; private set; }

    void Awake()
    {
        status = SalomeStatus.Waiting;
        gameManager = LSGameManager.Instance;
        // The handler is removed again in OnDestroy.
        gameManager.OnBeforeSceneSwitched += OnSceneSwitched;

        context = LSGameManager.GameContext.Street;
    }

    
    void OnDestroy()
    {
        if(gameManager != null)
        {
            gameManager.OnBeforeSceneSwitched -= OnSceneSwitched;
        }
        
        context = null;
    }
    /// <summary>
    /// Pausing mid-descent finishes the work at once through EndWork. On resume, a character left
    /// Waiting with a target replays the effect without a second reduction, then runs the fly-out.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            EndWork();
        }
        else if(targetObject != null && this.status == SalomeStatus.Waiting)
        {
            this.status = LSCharacterSalome.SalomeStatus.PlayAfterPause;
            this.DecreaseProductionTime(true);
            OnDescentTweenFinished(targetObject.transform.localPosition, true);
        }
    }

    /// <summary>
    /// Acts only during the descent. It jumps to the building's x at TARGET_Y, applies the time
    /// reduction directly without the effect animation, and sets Waiting so that resuming can
    /// replay the ending.
    /// </summary>
    private void EndWork()
    {
        if (targetObject != null && status == SalomeStatus.Tapped)
        {
            StopTween();
            SE9UnityTools.SetTransformLocalPositionX(this.transform, targetObject.transform.localPosition.x);
            SE9UnityTools.SetTransformLocalPositionY(this.transform, TARGET_Y);

            status = SalomeStatus.Waiting;
            workshopController.ShortenGenerateItemWaitTime(SalomeManager.DECREASE_TIME);
        }
    }

    /// <summary>
    /// Resets and disables the descent tween so it stops moving the character.
    /// </summary>
    private void StopTween()
    {
        TweenPosition tweenPosition = this.gameObject.GetComponent(typeof(TweenPosition)) as TweenPosition;
        if (tweenPosition != null)
        {
            tweenPosition.Reset();
            tweenPosition.enabled = false;
        }
    }

    /// <summary>
    /// Stops PassThrough or Action, completes any descent still running, hides the effect, and puts
    /// the character back in its idle place.
    /// </summary>
    private void OnSceneSwitched()
    {
        StopAllCoroutines();
        EndWork();
        decreaseConstructionTimeEffectAnimation.enabled = false;
        decreaseConstructionTimeEffectAnimation.gameObject.SetActive(false);
        SalomeEndProcess();
    }

    // ===================
    // サロメ画面表示時処理
    // ===================
    public void Appear()
    {
        salomeColider.enabled = true;
        SalomeManager.Instance.ShowMessageToAppear();
        this.status = SalomeStatus.FlyIn;
        // Each step computes x − direction × speed. With fromLeft, direction is −1, so x grows by
        // the speed each step and the character moves right; otherwise it moves left.
        direction = fromLeft ? -1 : 1; // 反対方向へ移動する場合はdirectionを掛ける
        decreaseConstructionTimeEffectAnimation.gameObject.SetActive(false);

        scenes_id currentScene = LSGameManager.CurrentScene;
        //その時画面に並んでいる生産施設
        PlayerBuilding[] buildings = context.PlayerBuildings.GetAllInScene(currentScene, BuildingLaneType.Building).Where(x => { return x.IsGeneratingItem() && x.BuildingObject != null; }).ToArray();

        // Picks the target building only among producing buildings with a scene object; with none,
        // targetObject is cleared.
        if (buildings != null && buildings.Length == 1)
        {
            this.targetObject = buildings[0].BuildingObject;
        }
        else if (buildings != null && buildings.Length >= 2)
        {
            //どれかランダムで降りる
            int toFloor = UnityEngine.Random.Range(0, buildings.Length);
            // Random.Range with int arguments excludes the upper bound, so the index runs from 0
            // to Length−1.
            this.targetObject = buildings[toFloor].BuildingObject;
        }
        else
        {
            this.targetObject = null;
        }


        // Controllers and sprite are cached only when a target exists. Without a target the
        // character still crosses, but a tap only counts the tap.
        if (this.targetObject != null)
        {
            this.buildingController = this.targetObject.GetComponent(typeof(BuildingController)) as BuildingController;
            this.workshopController = this.targetObject.GetComponent(typeof(LSWorkShopController)) as LSWorkShopController;
            this.salomeSprite = (this.GetComponentInChildren(typeof(SsSprite)) as SsSprite);
            this.salomeSprite.hFlip = fromLeft;
        }

        // Started by name so that OnSalomeTap can stop it by name.
        StartCoroutine ("PassThrough");
    }

    // サロメ横断処理
    private IEnumerator PassThrough ()	{
        // Moves FLY_IN_SPEED per step about every 0.03 s until the total reaches the screen span,
        // with y = sin(s × WANDER_STEP) × WANDER_SIZE + WANDER_HEIGHT. For example, a span of 1000
        // at speed 10 takes 100 steps, roughly 3 seconds.
        float appearancePosition = LSMoveObjectUtil.GetAppearanceXPosition (); // サロメの出発地点
        Vector3 startPos = new Vector3 (appearancePosition, WANDER_HEIGHT, MY_Z);
        this.gameObject.transform.localPosition = startPos;

        int s = 0;
        // キャラクターが左端に到達したかを監視する
        float disappearancePosition = LSMoveObjectUtil.GetDisappearanceXPosition (); // サロメの移動終了地点
        float flightDistance = Mathf.Abs(disappearancePosition - appearancePosition); // サロメの移動距離

        for (float walkingDistance = 0f;
            walkingDistance < flightDistance;
            walkingDistance += FLY_IN_SPEED) {
            float nx = gameObject.transform.localPosition.x - direction * FLY_IN_SPEED;
            float ny = Mathf.Sin (s * WANDER_STEP) * WANDER_SIZE + WANDER_HEIGHT;
            gameObject.transform.localPosition = new Vector3 (nx, ny, MY_Z);
            s++;
            yield return new WaitForSeconds (0.03f);
        }
        // A crossing that ends untapped hides the character and makes it available again.
        gameObject.SetActive (false);
        this.status = SalomeStatus.Waiting;
    }

    void OnSalomeTap ()
    {
        // tappedなここにいるはずがない
        if (this.status != SalomeStatus.FlyIn) {
            return;
        }

        salomeColider.enabled = false;

        // タップした回数を更新すると再生されるアニメーション数カウントを更新
        LSGameManager.GameContext.Street.PlayerActivities.TapSalome (1);

        if (targetObject == null) {
			return;
		}

        this.status = SalomeStatus.Tapped;

        StopCoroutine ("PassThrough");

        if (LSGameManager.CurrentScene == scenes_id.Loft)
        {
            FlyingStatusObjectManager.StartFlyingFrom(this.gameObject, FlyingObjectType.Melody);
        }

        // Moves the character under FlyingObject on the UICamera3D layer; SalomeEndProcess moves
        // it back to the foreground.
        transform.parent = LSGameManager.Instance.FlyingObject.transform;
        SE9UnityTools.ChangeLayerRecursively (gameObject, LayerMask.NameToLayer ("UICamera3D"));
        if (targetObject != null) {
            // Converts the building's world x into the new parent's local space; y and z come from
            // the fixed targets.
            float lx = transform.parent.InverseTransformPoint (this.targetObject.transform.position).x;
            Descend (new Vector3 (lx, TARGET_Y, TARGET_Z));
        }
    }

    /// <summary>
    /// The character faces the building. Duration is distance / FLY_IN_SPEED × DESCEND_SPEED_RATE,
    /// so 300 units at speed 10 with a rate of 0.05 takes 1.5 s.
    /// </summary>
    private void Descend (Vector3 target)
    {
        this.salomeSprite.hFlip = (this.transform.localPosition.x < target.x);

        var distance = Mathf.Abs(target.x - this.transform.localPosition.x);
        var duration = distance / FLY_IN_SPEED * DESCEND_SPEED_RATE;
        var tweenPosition = TweenPosition.Begin(this.gameObject, duration, target);
        tweenPosition.from = this.transform.localPosition;
        tweenPosition.onFinished = delegate (UITweener tween) {
            OnDescentTweenFinished(target);
        };
    }

    private void OnDescentTweenFinished(Vector3 target, bool resumeDummyAction = false)
    {
        SoundManager.Instance.PlaySe(SoundManager.SeType.se19);
        // Setting PlayAfterPause here means neither EndWork nor the resume branch acts again
        // during the wait and fly-out.
        this.status = SalomeStatus.PlayAfterPause;
        if (!resumeDummyAction)
        {
            DecreaseProductionTime();
        }

        // A named coroutine, which StopAllCoroutines in OnSceneSwitched also ends.
        StartCoroutine("Action", target);
    }

    /// <summary>
    /// After WAIT_TIME the character faces its exit and rises quadratically with y = target.y + (x
    /// / distance)² × FLY_OUT_RATE. Halfway out it has gained a quarter of FLY_OUT_RATE.
    /// </summary>
    private IEnumerator Action(Vector3 target)
    {
        yield return new WaitForSeconds(WAIT_TIME);
        this.salomeSprite.hFlip = fromLeft;
        this.status = SalomeStatus.FlyOut;

        float disappearancePosition = LSMoveObjectUtil.GetDisappearanceXPosition(); // サロメの移動終了地点
        float flightDistance = Mathf.Abs(disappearancePosition - this.transform.localPosition.x); // サロメの移動距離

        for (float x = 0; x < flightDistance; x += FLY_OUT_SPEED)
        {
            float nx = gameObject.transform.localPosition.x - (direction * FLY_OUT_SPEED);
            float ny = target.y + (Mathf.Pow(x / flightDistance, 2f) * FLY_OUT_RATE);
            this.gameObject.transform.localPosition = new Vector3(nx, ny, MY_Z);
            yield return new WaitForSeconds(0.03f);
        }

        SalomeEndProcess();
    }

    /// <summary>
    /// Undoes the reparenting done on tap, hides the character and sets Waiting so SalomeManager's
    /// next lot can use it again.
    /// </summary>
    private void SalomeEndProcess()
    {
        transform.parent = LSGameManager.Instance.ForegroundFlyingObject.transform;
        SE9UnityTools.ChangeLayerRecursively (gameObject, LayerMask.NameToLayer ("Foreground3D"));
        gameObject.SetActive (false);
        this.status = SalomeStatus.Waiting;
    }

    /// <summary>
    /// Does nothing without both controllers. The reduction is applied in the effect's finish
    /// callback, after one play from frame 0. On the resume path the callback only hides the
    /// effect, because EndWork has already applied the reduction.
    /// </summary>
    private void DecreaseProductionTime(bool resumeDummyAction = false)
    {
        if(this.workshopController == null || this.buildingController == null)
        {
            return;
        }

        this.decreaseConstructionTimeEffectAnimation.AnimationFinished = (SsSprite sprite) =>
        {
            if (!resumeDummyAction)
            {
                this.workshopController.ShortenGenerateItemWaitTime(SalomeManager.DECREASE_TIME);
            }
            this.decreaseConstructionTimeEffectAnimation.gameObject.SetActive(false);
        };
        this.decreaseConstructionTimeEffectAnimation.gameObject.SetActive(true);
        this.decreaseConstructionTimeEffectAnimation.AnimFrame = 0;
        this.decreaseConstructionTimeEffectAnimation.PlayCount = 1;
        this.decreaseConstructionTimeEffectAnimation.enabled = true;
        this.decreaseConstructionTimeEffectAnimation.Play ();
    }
}
