/*
 * Controls a bee that crosses the Loft and Forest scenes once mission Y7 is complete.
 * ComeIntoScene places the bee at the right end and chains zig-zag MoveTo legs until it reaches
 * the left end. NextPassage then hides it for comingInterval seconds and brings it in again. In
 * the Loft a click drops a pooled Honey, at most once per second and only inside the section
 * range. In the Forest a click grants an item and sends the bee flying off. The static
 * CoinGetCount and Speed are shared with Honey, which raises both on each head hit.
 */
using System;
using System.Collections;
using TallaZa.Data;
using UnityEngine;

public class HoneyBee : PasserbyMoverBase {
    private const float COMING_SPEED = 200f;
    public const float AFTER_DROPPED_HONEY_ON_HEAD_SPEED = 400f;
    private const float Y_POSITION = 420f;
    private const float Z_POSITION = -90f;
    private const string HONEY_PREFAB_PATH = "Prefab/FlyingObjects/Honey";
    private const string HONEY_OBJECT_NAME = "Honey";
    private const int TAP_INTERVAL = 1; // (sec)
    private const missions_id HONEY_BEE_APPEAR_MISSION = missions_id.Y7;

    public SsSprite sprite;

    [SE9ResourcePathAttribute(typeof(SsAnimation))]
    public string loftBeeAnimationPath;
    [SE9ResourcePathAttribute(typeof(SsAnimation))]
    public string forestBeeAnimationPath;

    public FloatItemMotion floatItemMotion;
    /// <summary>
    /// Honey.DeActivate saves rigidbodies back into this pool. CreateLogic builds a new Honey from
    /// the prefab as a sibling of the bee, with the prefab's scale.
    /// </summary>
    public SE9GenericObjectPool<Rigidbody> honeyRigidbodyPool;
    /// <summary>
    /// Holds the ticks of the last Loft honey drop; it starts at 0, so the first click passes the
    /// one-second check.
    /// </summary>
    long lastTapTime;

    // ミッションを済ませているかどうか
    private bool requiredMissionDone;
    /// <summary>
    /// Each leg moves 0.3 units left in world space and alternately 0.1 up or down, which gives the
    /// zig-zag path.
    /// </summary>
    private readonly Vector3 MOVELOOP_UP_GLOBAL_VECTOR = new Vector3 (-0.3f, 0.1f, 0f);
    private readonly Vector3 MOVELOOP_DOWN_GLOBAL_VECTOR = new Vector3 (-0.3f, -0.1f, 0f);
    private bool moveUpward = true;

    //出現までの時間
    private int comingInterval;

    private LSGameManager gameManager;

    public static int CoinGetCount { get; set; }
    public static HoneyBee Instance { get; private set; }
    public static float Speed { get; set; }

    /// <summary>
    /// The pool is built in Awake so it exists before any Honey reaches it through Instance.
    /// </summary>
    void Awake(){
        MakeHoneyObjectPool();

        Instance = this;
    }

    void Start() {
        sprite.renderer.enabled = false;
        collider.enabled = false;

        comingInterval = LSGameManager.GameContext.BalanceSettings.TimeSpanBeeAppeared;

        StreetContext street = LSGameManager.GameContext.Street;
        // If the mission is already complete the bee comes in now; otherwise it waits for the
        // release event of the same mission.
        if (street.PlayerMissions.IsPlayerMissionsCompleteByMissionId((int)(missions_id.Y7), true)) {
            requiredMissionDone = true;
            ComeIntoScene();
        } else {
            street.PlayerMissions.ReleaseEvent += missionId => {
                if (missionId == (int)(missions_id.Y7)) {
                    requiredMissionDone = true;
                    ComeIntoScene();
                }
            };
        }

        gameManager = LSGameManager.Instance;
        gameManager.OnSceneSwitched += OnSceneSwitched;
    }

    /// <summary>
    /// Stops NextPassage and the current movement tween, then hides the bee and makes it
    /// unclickable.
    /// </summary>
    public void Reset(){
        StopAllCoroutines();
        if (TweenComingIntoScene != null) {
            TweenComingIntoScene.enabled = false;
        }
        sprite.renderer.enabled = false;		// ハチは自分の見た目を消す
        collider.enabled = false;
    }

    /// <summary>
    /// After a switch, the bee comes back only in the Loft or the Forest and only once the mission
    /// is complete.
    /// </summary>
    private void OnSceneSwitched() {
        Reset();
        scenes_id sceneID = LSGameManager.CurrentScene;
        if (!requiredMissionDone) {
            return;
        }
        if (sceneID == scenes_id.Loft || sceneID == scenes_id.Forest) {
            ComeIntoScene();
        }
    }

    void MakeHoneyObjectPool(){
        honeyRigidbodyPool = new SE9GenericObjectPool<Rigidbody>();
        honeyRigidbodyPool.CreateLogic = () => {
            GameObject prefab = Resources.Load (HONEY_PREFAB_PATH) as GameObject;
            GameObject newObject = Instantiate (prefab, this.transform.position, Quaternion.identity) as GameObject;
            newObject.name = HONEY_OBJECT_NAME;
            Rigidbody r = newObject.GetComponent<Rigidbody> ();
            newObject.transform.parent = this.transform.parent;
            newObject.transform.localScale = prefab.transform.localScale;
            return r;
        };
    }

    /// <summary>
    /// Resets Speed to 200 and CoinGetCount to 1, so the first head hit in a pass pays 10 coins.
    /// </summary>
    public override void ComeIntoScene() {
        sprite.renderer.enabled = true;      // 表示する
        collider.enabled = true;
        Speed = COMING_SPEED;
        transform.localPosition = GetPasserbyRightEndPosition (Y_POSITION, Z_POSITION);

        CoinGetCount = 1;

        SetAnimation();
        BeeMoveTo (GetNextLocalPosition ());
    }

    private void SetAnimation() {
        SsAnimation animation = null;
            // In any other scene the animation is set to null.
            switch (LSGameManager.CurrentScene) {
            case scenes_id.Loft:
                animation = LSInjectableResources.Load<SsAnimation>(loftBeeAnimationPath);
                break;
            case scenes_id.Forest:
                animation = LSInjectableResources.Load<SsAnimation>(forestBeeAnimationPath);
                break;
        }

        sprite.Animation = animation;
    }

    /// <summary>
    /// Each leg ends in a callback. At or past the left end x the callback starts NextPassage;
    /// otherwise it chains another leg, which reads Speed again.
    /// </summary>
    void BeeMoveTo(Vector3 destination){
        Vector3 times = GetPasserbyLeftEndPosition (Y_POSITION, Z_POSITION);
        TweenComingIntoScene = MoveTo (destination, Speed, () => {
            if (transform.localPosition.x <= times.x) {
                StartCoroutine (NextPassage ());
                return;		// 切れるまで実行したら、出現まで待つ
            } else {
                // 左端まで到達していないので、もう一度同じ動きをする
                BeeMoveTo (GetNextLocalPosition ());
            }
        });
    }

    /// <summary>
    /// Flips moveUpward on every call and converts the world offset into the parent's local space.
    /// </summary>
    private Vector3 GetNextLocalPosition() {

        Vector3 controlVector;

        if (moveUpward) {
            controlVector = MOVELOOP_UP_GLOBAL_VECTOR;
            moveUpward = false;
        } else {
            controlVector = MOVELOOP_DOWN_GLOBAL_VECTOR;
            moveUpward = true;
        }

        var globalPosition = transform.position + controlVector;
        var localPosition = transform.parent.InverseTransformPoint(globalPosition);
        return localPosition;
    }

    /// <summary>
    /// These base-class movement steps do nothing for the bee.
    /// </summary>
    public override void GoNearToGetOffPosition() {}
    public override void GoGetOffPosition() {}
    public override void GoBeyondGetOffPosition() {}
    public override void LeaveSceneWithoutEvent() {}
    public override void LeaveSceneAfterEvent() {}

    /// <summary>
    /// Hides the bee and turns off its collider for the wait, so it cannot be clicked between
    /// passes.
    /// </summary>
    private IEnumerator NextPassage(){
        sprite.renderer.enabled = false;
        collider.enabled = false;

        yield return new WaitForSeconds(comingInterval);
        ComeIntoScene ();
    }

    void OnClick(){
        System.DateTime nowTime = LSDateTime.JapanNow;
        // Throttles drops. For example, a click 0.6 s after the last drop gives 0.6 < 1 and
        // returns. Only Loft drops update lastTapTime.
        TimeSpan spanTime = new TimeSpan (nowTime.Ticks - lastTapTime);
        double intervalTime = spanTime.TotalSeconds;
        if (intervalTime < TAP_INTERVAL) {
            return;
        }

        switch (LSGameManager.CurrentScene) {

        case scenes_id.Loft:
            // A honey drops only while the bee's x falls inside the section range.
            float hachiSectionNumber = LSMoveObjectUtil.ConvertXPositionToSectionNumber (gameObject.transform.localPosition.x);
            if (hachiSectionNumber >= LSGameManager.sectionManager.MinimumSectionNumber && hachiSectionNumber <= LSGameManager.sectionManager.MaxSectionNumber) {
                lastTapTime = LSDateTime.JapanNow.Ticks;
                // lastTapTime is already set here, so if the pool returns null no honey drops and
                // the one-second wait still applies.
                Rigidbody rb = honeyRigidbodyPool.Get (false);
                if (rb != null) {
                    rb.gameObject.SetActive (true);
                    // Init runs before positioning, so the honey starts falling from the bee's
                    // spot.
                    rb.gameObject.GetComponent<Honey> ().Init ();
                    rb.transform.localPosition = this.transform.localPosition;
                    LSGameManager.GameContext.Street.PlayerActivities.DropHachimitu (1);
                }
            }
            break;

        case scenes_id.Forest:
            OnClickInForest();
            break;
        }
    }

    /// <summary>
    /// Turns the collider off at once so the item is granted once per pass. The bee then tweens
    /// 1000 left and 2000 up over 3 s, and NextPassage hides it and schedules the next pass.
    /// </summary>
    void OnClickInForest(){
        collider.enabled = false;
        floatItemMotion.Text = "1";
        int itemId = LSGameManager.GameContext.HoneybeeSettings.ItemId;
        floatItemMotion.SetItemImage((items_id)itemId);
        floatItemMotion.gameObject.transform.localPosition = this.transform.localPosition;
        floatItemMotion.StartFloatMotion (this.gameObject);
        LSGameManager.GameContext.Street.PlayerItems.IncrementItem(itemId, 1);

        Vector3 parentPosition = this.transform.localPosition;
        Vector3 directionVector = new Vector3 (parentPosition.x - 1000, parentPosition.y + 2000, parentPosition.z);
        UITweener tween = TweenPosition.Begin (this.gameObject, 3.0f, directionVector);
        tween.onFinished = delegate(UITweener _tween) {
            StartCoroutine(NextPassage());
        };
    }

    /// <summary>
    /// Removes the scene-switch handler added in Start.
    /// </summary>
    private void OnDestroy()
    {
        if (gameManager != null)
        {
            gameManager.OnSceneSwitched -= OnSceneSwitched;
        }
    }
}
