/*
 * Runs one pooled passerby from entering the street to going back into the pool. ComeIntoScene
 * lazily caches the body, sprites, mover and visitor, then starts the mover. A valid tap sets
 * BeingShopping, starts the melody effect, picks a shop and sends the vehicle to the get-off
 * point. The mover's arrival calls OnGetNearToResidentAreaFinish, the visitor's return triggers
 * LeaveAfterShopping, and OnGetFarOfResidentAreaFinish starts the exit. OnPasserbyEnd resets the
 * object and saves it back to the pool. A switch to a scene other than Loft ends the trip early,
 * and a section added on the right restarts the current move.
 */
using System;
using System.Collections;
using UnityEngine;

public class PasserbyController : MonoBehaviour
{
    public enum State
    {
        ComingIntoScene,
        BeingShopping,
        LeaveWithoutShopping,
        LeaveAfterShopping
    }

    private const string BODY_OBJECT_NAME = "NormalRotation/BodyParent";
    private const string VEHICLE_OBJECT_NAME = "NormalRotation/vehicle";
    public GameObject characterShadow;
    public GameObject vehicleShadow;
    public GameObject body;
    private PasserbyVehicle passerbyData;
    private PasserbyController.State state;
    private GameObject passerbyBody;
    private SsSprite bodyAnimation;
    private SsSprite vehicleAnimation;
    private PasserbyMoverBase passerbyMover;
    private PasserbyVisitor passerbyVisitor;
    private LSGameManager gameManager;
    private LSSectionManager sectionManager;
    private FlyingStatusObjectManager flyingMelody;
    private PlayerShopBuilding targetShop;

    /// <summary>
    /// Setting data also hides the vehicle shadow for the Plane animation type and shows it for
    /// every other type; a null value changes nothing else.
    /// </summary>
    public PasserbyVehicle PasserbyData
    {
        get
        {
            return this.passerbyData;
        }
        set
        {
            this.passerbyData = value;
            if (value != null)
            {
                this.vehicleShadow.SetActive(value.AnimationType != passerby_vehicles_animation_type.Plane);
            }
        }
    }

    private void Start()
    {
        this.gameManager = LSGameManager.Instance;
        this.gameManager.OnSceneSwitched += new Action(this.OnSceneSwitched);
        this.sectionManager = SE9Singleton<LSSectionManager>.Instance;
        this.sectionManager.OnAddSection += new Action<SectionListDirection>(this.OnAddSectionEvent);
    }

    private void OnSceneSwitched()
    {
        // Nothing is cleaned up when switching to Loft or when the passerby is inactive.
        if (LSGameManager.CurrentScene == scenes_id.Loft || !base.gameObject.activeSelf)
        {
            return;
        }
        {
            // Stops the melody coroutine and the running tween before the object is returned to
            // the pool.
            base.StopAllCoroutines();
            if (base.gameObject.GetComponent(typeof(UITweener)) is UITweener uitweener)
            {
                uitweener.enabled = false;
            }
            this.OnPasserbyEnd();
            if (this.flyingMelody != null)
            {
                this.flyingMelody.StopFlying();
                this.flyingMelody = null;
            }
        }
    }

    private void OnAddSectionEvent(SectionListDirection direction)
    {
        // A passerby that is shopping is left alone; others restart their move at the speed that
        // fits their state.
        if (direction == SectionListDirection.RIGHT && this.state != PasserbyController.State.BeingShopping)
        {
            PasserbyMover component = base.GetComponent<PasserbyMover>();
            if (component != null)
            {
                // The position is saved around the tween reset, so the passerby stays where it is
                // and the new move starts from there.
                Vector3 localPosition = base.transform.localPosition;
                this.passerbyMover.TweenComingIntoScene.Reset();
                base.transform.localPosition = localPosition;
                if (this.state == PasserbyController.State.ComingIntoScene || this.state == PasserbyController.State.LeaveWithoutShopping)
                {
                    component.MoveInComingSpeed();
                    return;
                }
                if (this.state == PasserbyController.State.LeaveAfterShopping)
                {
                    component.MoveInLeavingSpeed();
                }
            }
        }
    }

    private void OnDestroy()
    {
        if (this.gameManager != null)
        {
            this.gameManager.OnSceneSwitched -= new Action(this.OnSceneSwitched);
        }
        if (this.sectionManager != null)
        {
            this.sectionManager.OnAddSection -= new Action<SectionListDirection>(this.OnAddSectionEvent);
        }
    }

    private void Init()
    {
        if (this.passerbyBody == null)
        {
            // Each lookup runs once; later calls on a reused pooled object keep the cached
            // references.
            this.passerbyBody = base.transform.Find("NormalRotation/BodyParent").gameObject;
        }
        if (this.bodyAnimation == null)
        {
            this.bodyAnimation = this.passerbyBody.GetComponent<SsSprite>();
        }
        if (this.vehicleAnimation == null)
        {
            GameObject gameObject = base.transform.Find("NormalRotation/vehicle").gameObject;
            this.vehicleAnimation = gameObject.GetComponent<SsSprite>();
        }
        if (this.passerbyMover == null)
        {
            // Reset destroys the mover, so it is fetched again on the next use.
            this.passerbyMover = base.GetComponent<PasserbyMoverBase>();
        }
        if (this.passerbyVisitor == null)
        {
            this.passerbyVisitor = this.passerbyBody.GetComponent<PasserbyVisitor>();
            // Subscribed only once, guarded by the null check, so a reused passerby does not
            // trigger LeaveAfterShopping twice.
            this.passerbyVisitor.OnReturnedToVehicle += delegate (PasserbyVisitor _)
            {
                this.LeaveAfterShopping();
            };
        }
        this.characterShadow.SetActive(false);
    }

    public void ComeIntoScene()
    {
        this.Init();
        this.state = PasserbyController.State.ComingIntoScene;
        this.passerbyMover.ComeIntoScene();
    }

    public void OnPasserbyEnd()
    {
        this.Reset();
        // Reset runs first, so the mover is removed and the visitor reset before the object is
        // pooled.
        PasserbyManager.Instance.PasserbyObjectPool[PasserbyManager.ObjectPoolType.passerby].Save(base.gameObject);
    }

    public void OnClick()
    {
        if (LSGameManager.CurrentData != DataType.Player)
        {
            return;
        }
        // A tap counts only while coming into scene and when the x position maps to a section
        // between the minimum and maximum section numbers, inclusive.
        float section = LSMoveObjectUtil.ConvertXPositionToSectionNumber(base.gameObject.transform.localPosition.x);
        if (this.state == PasserbyController.State.ComingIntoScene && section >= (float)LSGameManager.sectionManager.MinimumSectionNumber && section <= (float)LSGameManager.sectionManager.MaxSectionNumber)
        {
            LSGameManager.GameContext.Street.PlayerActivities.TapPedestrian(1);
            APISingletonModel<LogActionAPI>.Instance.IncrementCountOfPasserbyTapped();
            this.StartShopping();
        }
    }

    private void StartShopping()
    {
        this.state = PasserbyController.State.BeingShopping;
        // The melody starts before a shop is chosen, so a tap with no shop still gives the melody
        // and then leaves.
        base.StartCoroutine("ObtainMelody");
        this.targetShop = VisitorHelper.ChooseTargetShop(base.gameObject);
        if (this.targetShop == null)
        {
            this.LeaveWithoutShopping();
            return;
        }
        this.PlayTappedSound();
        // The crossing tween is stopped before the mover starts the get-off move.
        this.passerbyMover.TweenComingIntoScene.enabled = false;
        this.passerbyMover.GoGetOffPosition();
    }

    private void PlayTappedSound()
    {
        // The value end stands for no sound; any other animation type keeps it and plays nothing.
        SoundManager.SeType seType = SoundManager.SeType.end;
        switch (this.passerbyData.AnimationType)
        {
            case passerby_vehicles_animation_type.Scooter:
                seType = SoundManager.SeType.se14;
                break;
            case passerby_vehicles_animation_type.Plane:
                seType = SoundManager.SeType.se15;
                break;
            case passerby_vehicles_animation_type.Car:
                seType = SoundManager.SeType.se16;
                break;
            case passerby_vehicles_animation_type.Skater:
                seType = SoundManager.SeType.se17;
                break;
        }
        if (seType != SoundManager.SeType.end)
        {
            SoundManager.Instance.PlaySe(seType);
        }
    }

    public void OnGetNearToResidentAreaFinish()
    {
        this.vehicleAnimation.Pause();
        this.passerbyVisitor.Proceed(this.targetShop);
        this.characterShadow.SetActive(true);
        // The shadow moves to the UICamera3D layer, the same layer the construction worker's
        // walking body uses.
        this.characterShadow.layer = LayerMask.NameToLayer("UICamera3D");
    }

    private void LeaveWithoutShopping()
    {
        this.state = PasserbyController.State.LeaveWithoutShopping;
        this.passerbyMover.LeaveSceneWithoutEvent();
    }

    private void LeaveAfterShopping()
    {
        this.state = PasserbyController.State.LeaveAfterShopping;
        // Resumes the vehicle animation that was paused on arrival.
        this.vehicleAnimation.Play();
        this.passerbyMover.GoBeyondGetOffPosition();
        this.characterShadow.SetActive(false);
    }

    public void OnGetFarOfResidentAreaFinish()
    {
        this.passerbyMover.LeaveSceneAfterEvent();
    }

    private IEnumerator ObtainMelody()
    {
        // Waits one frame before launching the flying melody from this object.
        yield return null;
        this.flyingMelody = FlyingStatusObjectManager.StartFlyingFrom(base.gameObject, FlyingObjectType.Melody, null, LSGameManager.Instance.main3dCamera.camera, null);
        yield break;
    }

    public void Reset()
    {
        if (this.passerbyMover)
        {
            UnityEngine.Object.Destroy(this.passerbyMover);
        }
        if (this.passerbyVisitor)
        {
            this.passerbyVisitor.Reset();
        }
    }

    public PasserbyController.State GetState()
    {
        return this.state;
    }
}
