/*
 * Sends a status icon (star, melody or coin, by FlyingObjectType) flying toward its target with
 * physics. StartMotion checks the target and kicks the rigidbody roughly downward. FixedUpdate
 * keeps pushing the icon along its direction of travel with a fading force while turning and
 * stretching the tail. The flight ends on hitting an object tagged as a target, or when the scene
 * switches; FinishAction then runs the end callback once and unsubscribes. If the target is
 * missing or inactive, the callback fires immediately.
 */
using UnityEngine;

/// <summary>
/// カーブを描きながらターゲットに向かって飛ぶクラス（星、メロディー、コイン）
/// </summary>
public class StatusMotion : MonoBehaviour
{
    private const float TAIL_ANGLE_OFFSET = 90f;
    private const float TAIL_DEFAULT_LOCAL_SCALE_Y = 10f;
    private const float TAIL_DEFAULT_LOCAL_SCALE_X = 10f;
    private const float TAIL_ADD_MAX_LENGTH = 12f;
    private const string TARGET_OBJECT_TAB = "StatusObjectTarget";
    private const string STAR_TARGET_NAME = "tappedStarTarget";
    private const string MELODY_TARGET_NAME = "tappedMelodyTarget";
    private const string COIN_TARGET_NAME = "tappedCoinTarget";

    private GameObject targetObject;
    private float nowCurveForce;
    private float deltaDecrementCurveForceValue;

    public UISprite sprite;
    public SpringJoint springJoint;
    public GameObject starTarget, melodyTarget, coinTarget;
    public GameObject tail;
    public System.Action onStatusMotionEnd;
    /// <summary>
    /// firstForce is the launch push; curveForce is the starting steering force, which fades to
    /// zero over curveForceAvailableTime seconds.
    /// </summary>
    public float firstForce = 100, curveForce = 2.73f, curveForceAvailableTime = 0.8f;
    Vector3 prePosition;

    /// <summary>
    /// Set once the flight ends or fails to start; it stops FixedUpdate and blocks a second finish
    /// from another collision.
    /// </summary>
    bool IsFinish;

    /// <summary>
    /// Targets are looked up by name, replacing any inspector values; a target not found becomes
    /// null, which makes Init end the motion at once.
    /// </summary>
    private void Awake()
    {
        starTarget = GameObject.Find(STAR_TARGET_NAME);
        melodyTarget = GameObject.Find(MELODY_TARGET_NAME);
        coinTarget = GameObject.Find(COIN_TARGET_NAME);

    }

    /// <summary>
    /// A missing or inactive target finishes immediately, before the scene-switch subscription is
    /// made.
    /// </summary>
    void Init(FlyingObjectType type)
    {
        var saveOriginPosition = gameObject.transform.position;

        switch (type)
        {
            case FlyingObjectType.Star:
                if (starTarget == null || !starTarget.activeInHierarchy)
                {
                    IsFinish = true;
                    FinishAction();
                    return;
                }
                gameObject.transform.position = starTarget.transform.position;
                sprite.spriteName = "statusbar_level";
                break;
            case FlyingObjectType.Melody:
                if (melodyTarget == null || !melodyTarget.activeInHierarchy)
                {
                    IsFinish = true;
                    FinishAction();
                    return;
                }
                gameObject.transform.position = melodyTarget.transform.position;
                sprite.spriteName = "statusbar_onpu";
                break;
            case FlyingObjectType.Coin:
                if (coinTarget == null || !coinTarget.activeInHierarchy)
                {
                    IsFinish = true;
                    FinishAction();
                    return;
                }
                gameObject.transform.position = coinTarget.transform.position;
                sprite.spriteName = "statusbar_coin";
                break;
        }

        springJoint.connectedBody = null;
        gameObject.transform.position = saveOriginPosition;
        // The launch angle is 250 to 290 degrees: at 270 the force is (0, -100, 0), straight down;
        // at 250 it is about (-34, -94, 0).
        var shotDeg = 270f + Random.Range(-20f, 20f);
        transform.rigidbody.AddForce(new Vector3(firstForce * Mathf.Cos(shotDeg * Mathf.Deg2Rad), firstForce * Mathf.Sin(shotDeg * Mathf.Deg2Rad), 0));
        prePosition = transform.position;
        nowCurveForce = curveForce;
        // Decrement per second so the steering force reaches zero after curveForceAvailableTime;
        // the defaults 2.73 / 0.8 give about 3.41 per second.
        deltaDecrementCurveForceValue = nowCurveForce / curveForceAvailableTime;
        IsFinish = false;

        LSGameManager.Instance.OnSceneSwitched += SceneSwitched;
    }

    private void FixedUpdate()
    {
        if (IsFinish)
        {
            return;
        }

        // Velocity is estimated from the last step's displacement; inside FixedUpdate,
        // Time.deltaTime is the fixed step.
        var diff = ((transform.position - prePosition) / Time.deltaTime);
        prePosition = transform.position;

        transform.rigidbody.AddForce(new Vector3(diff.normalized.x * nowCurveForce, diff.normalized.y * nowCurveForce, 0));
        if (nowCurveForce > 0)
        {
            nowCurveForce -= deltaDecrementCurveForceValue * Time.deltaTime;
        }
        else
        {
            nowCurveForce = 0f;
        }

        // Vector2.Angle is unsigned (0 to 180), so it is negated for downward motion, giving -180
        // to 180. Moving straight down yields -90, and the 90 offset makes the tail rotation 0.
        var deg = Vector2.Angle(diff, Vector2.right);
        if (diff.y < 0)
        {
            deg *= -1;
        }

        tail.transform.rotation = Quaternion.Euler(0, 0, deg + TAIL_ANGLE_OFFSET);
        // The tail lengthens with speed: Y scale is 10 plus 12 per unit of speed, and X stays 10.
        tail.transform.localScale = new Vector3(TAIL_DEFAULT_LOCAL_SCALE_X, TAIL_DEFAULT_LOCAL_SCALE_Y + TAIL_ADD_MAX_LENGTH * diff.magnitude);
    }

    public void StartMotion(FlyingObjectType type)
    {
        Init(type);
    }

    /// <summary>
    /// Only the first hit on a target-tagged object counts. IsFinish is set at once so steering
    /// stops, and the callback follows 0.05 s later.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag(TARGET_OBJECT_TAB) && !IsFinish)
        {
            Invoke("FinishAction", 0.05f);
            IsFinish = true;
        }
    }

    /// <summary>
    /// The callback is cleared after one call, so a collision and a scene switch together run it
    /// only once. Removing a handler that was never added has no effect.
    /// </summary>
    public void FinishAction()
    {
        if (onStatusMotionEnd != null)
        {
            onStatusMotionEnd();
        }

        onStatusMotionEnd = null;

        LSGameManager.Instance.OnSceneSwitched -= SceneSwitched;
    }

    /// <summary>
    /// Ends the motion when the scene switches, so the callback still runs.
    /// </summary>
    void SceneSwitched()
    {
        FinishAction();
    }
}
