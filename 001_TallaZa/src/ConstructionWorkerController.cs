/*
 * Drives one construction worker visit through a WorkerState machine. Appear sets ComingIntoScene
 * and starts the car; a tap picks the nearest building tagged underConstruction and sets Tapped.
 * The mover and body call back as each leg ends: OnArriveGetOffPosition, the walk,
 * DecreaseConstructionTime, the walk back, OnBodyGetBackToCar and OnArriveBeyondBuilding. The
 * visit ends in OnPasserbyEnd, which returns to Waiting and hides the object. If the app pauses,
 * the object is destroyed or the scene switches while Tapped, EndWork applies the 3600 shortening
 * at once and parks the state in Pause.
 */
using System;
using System.Linq;
using UnityEngine;

public class ConstructionWorkerController : MonoBehaviour
{
    public enum WorkerState
    {
        ComingIntoScene,
        Tapped,
        Waiting,
        Pause,
        DecreaseAnimationEnd
    }

    private ConstructionWorkerMover constructionWorkerMover;
    [SerializeField]
    private SsSprite decreaseConstructionTimeEffectAnimation;
    [SerializeField]
    private GameObject drivingWorker;
    [SerializeField]
    private ConstructionWorkerBody walkingWorker;
    [SerializeField]
    private SsSprite vehicleAnimation;
    private BuildingController buildingController;
    private LSGameManager gameManager;

    public GameObject TargetBuilding { get; private set; }

    public ConstructionWorkerController.WorkerState state { get; private set; }

    private void Awake()
    {
        this.constructionWorkerMover = (base.GetComponent(typeof(ConstructionWorkerMover)) as ConstructionWorkerMover);
        this.state = ConstructionWorkerController.WorkerState.Waiting;
        this.decreaseConstructionTimeEffectAnimation.gameObject.SetActive(false);
        this.gameManager = LSGameManager.Instance;
        // Unsubscribed in OnDestroy with the same method, so the game manager drops this handler
        // when the worker is destroyed.
        this.gameManager.OnBeforeSceneSwitched += new Action(this.OnSceneSwitched);
    }

    private void OnDestroy()
    {

        this.EndWork();
        if (this.gameManager != null)
        {
            this.gameManager.OnBeforeSceneSwitched -= new Action(this.OnSceneSwitched);
        }
    }

    private void OnSceneSwitched()
    {
        // Order matters: EndWork must see the Tapped state before OnPasserbyEnd resets it to
        // Waiting.
        this.EndWork();
        this.constructionWorkerMover.StopTween();
        this.walkingWorker.StopTween();
        this.walkingWorker.GetBackBodyState();
        this.decreaseConstructionTimeEffectAnimation.enabled = false;
        this.decreaseConstructionTimeEffectAnimation.gameObject.SetActive(false);
        this.OnPasserbyEnd();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            this.EndWork();
        }
        else if (this.state == ConstructionWorkerController.WorkerState.Pause)
        {
            // Replays the effect only. resumeDummyAction set to true and the Pause state both keep
            // it from shortening a second time, since EndWork already did.
            this.DecreaseConstructionTime(true);
        }
    }

    private void EndWork()
    {
        if (this.TargetBuilding != null && this.state == ConstructionWorkerController.WorkerState.Tapped)
        {

            this.walkingWorker.StopTween();
            // The figure is snapped to the building instead of being left mid-walk.
            this.walkingWorker.TeleportTargetPosition(this.TargetBuilding);
            this.state = ConstructionWorkerController.WorkerState.Pause;
            this.buildingController.ShortenConstrustWaitTime(3600);
        }
    }

    public void Appear()
    {
        this.state = ConstructionWorkerController.WorkerState.ComingIntoScene;
        this.drivingWorker.SetActive(true);
        this.walkingWorker.gameObject.SetActive(false);
        this.constructionWorkerMover.ComeIntoScene();
    }

    private void OnWorkerTap()
    {
        if (this.state != ConstructionWorkerController.WorkerState.ComingIntoScene)
        {
            return;
        }
        GameObject[] array = GameObject.FindGameObjectsWithTag("underConstruction");
        // With no building under construction, the tap is ignored and the worker keeps driving.
        if (array == null || (array != null && array.Length == 0))
        {
            return;
        }
        this.state = ConstructionWorkerController.WorkerState.Tapped;
        float workerPosX = base.transform.localPosition.x;
        // Picks the nearest building by local x distance. A worker at 2 with buildings at -1 and 4
        // gives distances 3 and 2, so the building at 4 is chosen.
        this.TargetBuilding = (from x in array
                               orderby Math.Abs(workerPosX - x.transform.localPosition.x)
                               select x).FirstOrDefault<GameObject>();
        this.buildingController = (this.TargetBuilding.GetComponent(typeof(BuildingController)) as BuildingController);
        // If the car is already at or past the building, it stops a fixed length ahead of itself.
        // Otherwise it speeds up and drives to a point past the building.
        if (workerPosX >= this.TargetBuilding.transform.localPosition.x)
        {
            this.constructionWorkerMover.GoGetOffPosition();
            return;
        }
        this.vehicleAnimation.Speed = 2f;
        this.constructionWorkerMover.GoGetOffPositionPast(this.TargetBuilding);
    }

    public void OnArriveGetOffPosition()
    {
        this.vehicleAnimation.Pause();
        // Swaps the driving figure for the walking one at the stop point.
        this.drivingWorker.SetActive(false);
        this.walkingWorker.gameObject.SetActive(true);
        if (this.TargetBuilding != null)
        {
            this.walkingWorker.GoFrontOfTargetCraft(this.TargetBuilding);
        }
    }

    public void OnBodyGetBackToCar()
    {
        this.walkingWorker.gameObject.SetActive(false);
        this.drivingWorker.SetActive(true);
        this.vehicleAnimation.Speed = 2f;
        this.vehicleAnimation.Play();
        this.constructionWorkerMover.GoBeyondGetOffPosition();
    }

    public void OnArriveBeyondBuilding()
    {
        this.constructionWorkerMover.LeaveSceneAfterEvent();
    }

    public void DecreaseConstructionTime(bool resumeDummyAction = false)
    {
        this.decreaseConstructionTimeEffectAnimation.gameObject.SetActive(true);
        // Assignment replaces any handler from an earlier call, so only this visit's finish logic
        // runs.
        this.decreaseConstructionTimeEffectAnimation.AnimationFinished = delegate (SsSprite sprite)
        {
            if (!resumeDummyAction && this.state == ConstructionWorkerController.WorkerState.Tapped)
            {
                this.buildingController.ShortenConstrustWaitTime(3600);
            }
            this.decreaseConstructionTimeEffectAnimation.gameObject.SetActive(false);
            this.walkingWorker.GoBackToCar();
            this.state = ConstructionWorkerController.WorkerState.DecreaseAnimationEnd;
        };
        // Restarts from frame zero and plays once, so the finished callback fires a single time.
        this.decreaseConstructionTimeEffectAnimation.AnimFrame = 0f;
        this.decreaseConstructionTimeEffectAnimation.PlayCount = 1;
        this.decreaseConstructionTimeEffectAnimation.enabled = true;
        this.decreaseConstructionTimeEffectAnimation.Play();
    }

    public void OnPasserbyEnd()
    {
        this.state = ConstructionWorkerController.WorkerState.Waiting;
        // Waiting is the state the manager's lottery checks before showing the worker again.
        base.gameObject.SetActive(false);
    }
}
