/*
 * Moves the construction worker's car along the street with tweens from MoveTo and reports each
 * arrival to the controller on the same object. ComeIntoScene drives from the left end to the
 * right end and ends the visit if no tap stops it. A tap redirects the car to a get-off point.
 * GoBeyondGetOffPosition then carries it on, and LeaveSceneAfterEvent drives it to the right end.
 */
using UnityEngine;

public class ConstructionWorkerMover : PasserbyMoverBase
{
    [SerializeField]
    private float COMING_SPEED;
    [SerializeField]
    private float LEAVING_SPEED;
    [SerializeField]
    private float PASSERBY_Y_POSITION;
    [SerializeField]
    private float PASSERBY_Z_POSITION;
    [SerializeField]
    private float PASSERBY_GETOFF_Z_POSITION;
    [SerializeField]
    private float PASSERBY_GETOFF_X_LENGTH;

    private ConstructionWorkerController constructionWorkerController;

    private void Awake()
    {
        this.constructionWorkerController = base.GetComponent<ConstructionWorkerController>();
    }

    public override void ComeIntoScene()
    {
        base.transform.localPosition = base.GetPasserbyLeftEndPosition(this.PASSERBY_Y_POSITION, this.PASSERBY_Z_POSITION);
        // Reaching the right end without a tap ends the visit through OnPasserbyEnd.
        this.TweenComingIntoScene = this.MoveTo(base.GetPasserbyRightEndPosition(this.PASSERBY_Y_POSITION, this.PASSERBY_Z_POSITION), this.COMING_SPEED, delegate
        {
            this.constructionWorkerController.OnPasserbyEnd();
        });
    }

    public override void GoNearToGetOffPosition()
    {
    }

    public override void GoGetOffPosition()
    {
        // Stops PASSERBY_GETOFF_X_LENGTH beyond the car's own x and moves into the get-off Z lane,
        // keeping y.
        this.TweenComingIntoScene = this.MoveTo(new Vector3(base.transform.localPosition.x + this.PASSERBY_GETOFF_X_LENGTH, base.transform.localPosition.y, this.PASSERBY_GETOFF_Z_POSITION), this.COMING_SPEED, delegate
        {
            this.constructionWorkerController.OnArriveGetOffPosition();
        });
    }

    public void GoGetOffPositionPast(GameObject targetBuilding)
    {
        // Here the offset is taken from the building's x instead of the car's, and the car moves
        // at LEAVING_SPEED.
        this.TweenComingIntoScene = this.MoveTo(new Vector3(targetBuilding.transform.localPosition.x + this.PASSERBY_GETOFF_X_LENGTH, base.transform.localPosition.y, this.PASSERBY_GETOFF_Z_POSITION), this.LEAVING_SPEED, delegate
        {
            this.constructionWorkerController.OnArriveGetOffPosition();
        });
    }

    public override void GoBeyondGetOffPosition()
    {
        // Drives another PASSERBY_GETOFF_X_LENGTH on and returns to the normal street Z before
        // reporting arrival.
        this.TweenComingIntoScene = this.MoveTo(new Vector3(base.transform.localPosition.x + this.PASSERBY_GETOFF_X_LENGTH, base.transform.localPosition.y, this.PASSERBY_Z_POSITION), this.LEAVING_SPEED, delegate
        {
            this.constructionWorkerController.OnArriveBeyondBuilding();
        });
    }

    public override void LeaveSceneWithoutEvent()
    {
    }

    public override void LeaveSceneAfterEvent()
    {
        base.MoveTo(base.GetPasserbyRightEndPosition(this.PASSERBY_Y_POSITION, this.PASSERBY_Z_POSITION), this.LEAVING_SPEED, delegate
        {
            this.constructionWorkerController.OnPasserbyEnd();
        });
    }

    public void StopTween()
    {
        // Disables only the first UITweener found on the object.
        if (base.gameObject.GetComponent(typeof(UITweener)) is UITweener uitweener)
        {
            uitweener.enabled = false;
        }
    }
}
