/*
 * Feeds a worker character's Animator with where it stands relative to the auto-collector building
 * and to the sections it may target. The static Instantiate clones the prefab, wires in the
 * collection and its building, and loads the animator controller from the collector asset bundle.
 * Update then pushes the parameters every frame once that controller is in place.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class ItemAutoCollectionWorker : MonoBehaviour
{
    private const string ASSET_NAME_WORKER_ANIMATOR_CONTROLLER = @"worker_animator_controller";

    private const string ANIMATION_PARAM_READY = "ready";

    private const string ANIMATION_PARAM_CURRENT_RELATIVE_SECTION = "currentRelativeSection";

    private const string ANIMATION_PARAM_CURRENT_LANE = "currentLane";

    private const string ANIMATION_PARAM_SECTIONS_TO_RIGHT_END = "sectionsToRightEnd";

    private const string ANIMATION_PARAM_SECTIONS_TO_LEFT_END = "sectionsToLeftEnd";

    public bool testMode = false;

    private Animator animator;

    private PlayerItemAutoCollection playerItemAutoCollection;

    private PlayerItemAutoCollectorBuilding playerItemAutoCollector;

    private Transform cachedTrans;

    private LSSectionManager sectionManager;

    public float testTargetableLeft = -10;

    public float testTargetableRight = 10;



    public static ItemAutoCollectionWorker Instantiate(ItemAutoCollectionWorker prefab, PlayerItemAutoCollection playerItemAutoCollection)
    {
        // For an active prefab Unity runs Awake inside this call, so animator is already set
        // before the load callbacks are registered.
        var self = (ItemAutoCollectionWorker)Instantiate(prefab);
        self.playerItemAutoCollection = playerItemAutoCollection;
        self.playerItemAutoCollector = playerItemAutoCollection.PlayerItemAutoCollectorBuilding;
        var assetBundleRef = playerItemAutoCollection.LoadCollectorAssetBundle();
        // The first callback assigns the loaded controller; the second reports whether this worker
        // and its animator still exist and still hold that controller.
        var assetLoaded = assetBundleRef.LoadCustom<RuntimeAnimatorController>(ASSET_NAME_WORKER_ANIMATOR_CONTROLLER,
            animatorController => self.animator.runtimeAnimatorController = animatorController,
            animatorController => self
                && self.animator
                && self.animator.runtimeAnimatorController == animatorController);
        if(!assetLoaded) {
            Debug.LogWarning("Failed to load worker animation controller.");
            // A disabled component gets no Update calls, so no parameters are sent.
            self.enabled = false;
        }
        return self;
    }

    private void Awake() {
        // Because this resets testMode, the test branches below apply only if testMode is turned
        // on after Awake.
        testMode = false;
        animator = GetComponent<Animator>();
        cachedTrans = transform;
        if (!testMode) {
            sectionManager = SE9Singleton<LSSectionManager>.Instance;
        }
    }

    private void Update() {
        // Skips frames until the controller has been loaded and assigned.
        if (animator.enabled && animator.runtimeAnimatorController != null) {
            UpdateAnimationParameter();
        }
    }

    private void UpdateAnimationParameter() {
        animator.SetBool(ANIMATION_PARAM_READY, true);

        var currentSection = LSMoveObjectUtil.CalcSectionNumberOf(cachedTrans);
        // The section relative to the collector's centre. For example, at section 12 with
        // LeftSection 10 and Width 4, the value is 12 - 10 - 2 = 0.
        var currentRelativeSection = testMode
            ? currentSection
            : currentSection
              - playerItemAutoCollector.LeftSection
              - playerItemAutoCollector.Width / 2f;
        animator.SetFloat(ANIMATION_PARAM_CURRENT_RELATIVE_SECTION, currentRelativeSection);
        var currentLane = (int)LSMoveObjectUtil.CalcLaneOf(cachedTrans);
        animator.SetInteger(ANIMATION_PARAM_CURRENT_LANE, currentLane);

        float targetableRight, targetableLeft;
        if (testMode) {
            targetableLeft = testTargetableLeft;
            targetableRight = testTargetableRight;
        } else {
            int minTargetableSection, maxTargetableSection;
            playerItemAutoCollection.GetTargetableSectionRange(out minTargetableSection,
                out maxTargetableSection);
            // Intersects the collection's range with the section manager's valid sections.
            targetableLeft = Mathf.Max(sectionManager.MinimumSectionNumber, minTargetableSection);
            targetableRight = Mathf.Min(sectionManager.MaxSectionNumber, maxTargetableSection);
        }
        // Distances to each end of the range: at section 12 with ends 8 and 15 these are 4 and 3.
        // A negative value means the worker is past that end.
        animator.SetFloat(ANIMATION_PARAM_SECTIONS_TO_LEFT_END, currentSection - targetableLeft);
        animator.SetFloat(ANIMATION_PARAM_SECTIONS_TO_RIGHT_END, targetableRight - currentSection);
    }
}
