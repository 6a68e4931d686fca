/*
 * Moves the construction worker's on-foot figure from the car's stop point to a target building
 * and back. GoFrontOfTargetCraft lifts the figure out of its car parent into the shared characters
 * container. It also switches the figure to the UICamera3D layer and tweens it along x; on arrival
 * it calls the controller's DecreaseConstructionTime. GoBackToCar tweens to the saved get-off
 * point. GetBackBodyState then reattaches the figure to its recorded parent on the Foreground3D
 * layer before the controller is told. CurrentState guards both hand-offs, so each one runs once
 * per trip.
 */
using UnityEngine;

public class ConstructionWorkerBody : MonoBehaviour
{
    public enum State
    {
        OnBoard,
        OutOfCar
    }

    [SerializeField]
    private ConstructionWorkerController constructionWorkerController;
    [SerializeField]
    private GameObject shadow;
    [SerializeField]
    private SsSprite walkingAnimation;
    [SerializeField]
    private float BODY_WALKING_SPEED;
    [SerializeField]
    private float TARGET_Y;
    [SerializeField]
    private float TARGET_Z;
    /// <summary>
    /// World-space point where the figure left the car; GoBackToCar walks to it and
    /// GetBackBodyState snaps to it.
    /// </summary>
    private Vector3 getOffPosition;
    private Transform workerParent;

    public ConstructionWorkerBody.State CurrentState { get; private set; }

    private void Awake()
    {
        this.shadow.SetActive(false);
        this.workerParent = base.transform.parent;
        this.CurrentState = ConstructionWorkerBody.State.OnBoard;
    }

    public void TeleportTargetPosition(GameObject targetCraft)
    {
        // Jumps straight to the craft's local x with the fixed walking Y and Z; EndWork uses this
        // when the walk is cut short.
        base.gameObject.transform.localPosition = new Vector3(targetCraft.transform.localPosition.x, this.TARGET_Y, this.TARGET_Z);
    }

    public void GoFrontOfTargetCraft(GameObject targetCraft)
    {
        if (this.CurrentState == ConstructionWorkerBody.State.OutOfCar)
        {
            return;
        }
        this.CurrentState = ConstructionWorkerBody.State.OutOfCar;
        this.getOffPosition = base.transform.position;
        // Read again just before reparenting, so GetBackBodyState restores whatever parent the
        // figure has at this moment.
        this.workerParent = base.transform.parent;
        base.transform.parent = LSGameManager.Instance.characters.transform;
        SE9UnityTools.ChangeLayerRecursively(base.gameObject, LayerMask.NameToLayer("UICamera3D"));
        this.shadow.SetActive(true);
        // The target is converted into the new parent's space, since the tween works in local
        // coordinates.
        Vector3 vector = base.transform.parent.InverseTransformPoint(targetCraft.transform.position);
        Vector3 b = new Vector3(vector.x, this.TARGET_Y, this.TARGET_Z);
        // Time is distance over speed: 3 units at speed 1.5 gives 2 seconds. BODY_WALKING_SPEED
        // must be above zero for a finite duration.
        float duration = Mathf.Abs(vector.x - base.transform.localPosition.x) / this.BODY_WALKING_SPEED;
        TweenPosition tweenPosition = TweenPosition.Begin(base.gameObject, duration, b);
        tweenPosition.from = base.transform.localPosition;
        tweenPosition.onFinished = delegate (UITweener tween)
        {
            this.walkingAnimation.Speed = 0.5f;
            this.OnArriveTargetCraft();
        };
        this.walkingAnimation.Speed = 2.5f;
        // Flips the sprite when the target lies to the right of the figure.
        this.walkingAnimation.hFlip = (b.x > base.transform.localPosition.x);
    }

    private void OnArriveTargetCraft()
    {
        this.constructionWorkerController.DecreaseConstructionTime(false);
    }

    public void GoBackToCar()
    {
        Vector3 vector = base.transform.parent.InverseTransformPoint(this.getOffPosition);
        float duration = Mathf.Abs(vector.x - base.transform.localPosition.x) / this.BODY_WALKING_SPEED;
        TweenPosition tweenPosition = TweenPosition.Begin(base.gameObject, duration, vector);
        tweenPosition.onFinished = delegate (UITweener tween)
        {
            this.OnGetBackToCar();
        };
        this.walkingAnimation.Speed = 2.5f;
        this.walkingAnimation.hFlip = (vector.x > base.transform.localPosition.x);
    }

    private void OnGetBackToCar()
    {
        this.GetBackBodyState();
        this.constructionWorkerController.OnBodyGetBackToCar();
    }

    public void GetBackBodyState()
    {
        if (this.CurrentState == ConstructionWorkerBody.State.OnBoard)
        {
            return;
        }
        this.CurrentState = ConstructionWorkerBody.State.OnBoard;
        base.transform.parent = this.workerParent;
        SE9UnityTools.ChangeLayerRecursively(base.gameObject, LayerMask.NameToLayer("Foreground3D"));
        this.shadow.SetActive(false);
        base.transform.position = this.getOffPosition;
    }

    public void StopTween()
    {
        if (base.gameObject.GetComponent(typeof(UITweener)) is TweenPosition tweenPosition)
        {
            tweenPosition.enabled = false;
        }
    }
}
