/*
 * Spawns worker objects when its own animation asks for them and places them on a set lane beside
 * the auto-collector's centre. It destroys them when collection finishes or when the generator is
 * destroyed. Collection events from outside fire animator triggers, and the animation in turn
 * calls OnWorkerRequested.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class ItemAutoCollectionWorkerGenerator : MonoBehaviour
{
    private const string ASSET_NAME_GENERATOR_ANIMATOR_CONTROLLER = @"generator_animator_controller";

    private const string ANIMATION_PARAM_ON_STARTED_TRIGGER = "onStartedTrigger";

    private const string ANIMATION_PARAM_ON_RESUMED_TRIGGER = "onResumedTrigger";

    public ItemAutoCollectionWorker workerPrefab;

    private Animator animator;

    private PlayerItemAutoCollection playerItemAutoCollection;

    private List<ItemAutoCollectionWorker> generatedWorkers = new List<ItemAutoCollectionWorker>();

    public float GenerationSectionOffset {
        get;
        set;
    }

    public Lane GenerationLane {
        get;
        set;
    }

    public static ItemAutoCollectionWorkerGenerator Instantiate(ItemAutoCollectionWorkerGenerator prefab, PlayerItemAutoCollection playerItemAutoCollection)
    {
        var self = (ItemAutoCollectionWorkerGenerator)Instantiate(prefab);
        self.playerItemAutoCollection = playerItemAutoCollection;
        var assetBundleRef = playerItemAutoCollection.LoadCollectorAssetBundle();
        // Loads the generator's controller from the same collector asset bundle the workers use;
        // on failure the component is disabled.
        var assetLoaded = assetBundleRef.LoadCustom<RuntimeAnimatorController>(ASSET_NAME_GENERATOR_ANIMATOR_CONTROLLER,
            animatorController => self.animator.runtimeAnimatorController = animatorController,
            animatorController => self
                && self.animator
                && self.animator.runtimeAnimatorController == animatorController);
        if(!assetLoaded) {
            Debug.LogWarning("Failed to load worker animation controller.");
            self.enabled = false;
        }
        return self;
    }

    private void Awake() {
        animator = GetComponent<Animator>();
    }

    // called from/defined in generator animation
    private void OnWorkerRequested() {
        // Each call creates one worker, so the animation decides how many appear.
        var worker = ItemAutoCollectionWorker.Instantiate(workerPrefab, playerItemAutoCollection);

        var workerTrans = worker.transform;
        workerTrans.parent = LSGameManager.Instance.characters.transform;
        // Scale and position are set after reparenting, so both are local to the characters root.
        workerTrans.localScale = Vector3.one;
        var collector = playerItemAutoCollection.PlayerItemAutoCollectorBuilding;
        // The section is the collector centre plus the offset: LeftSection 10, Width 4 and offset
        // 1.5 give 13.5.
        workerTrans.localPosition = LSMoveObjectUtil.CalcSectionLanePosition(
            collector.LeftSection + collector.Width / 2f + GenerationSectionOffset,
            GenerationLane);

        generatedWorkers.Add(worker);
    }

    public void OnCollectionStarted() {
        animator.SetTrigger(ANIMATION_PARAM_ON_STARTED_TRIGGER);
    }

    public void OnCollectionResumed() {
        animator.SetTrigger(ANIMATION_PARAM_ON_RESUMED_TRIGGER);
    }

    public void OnCollectionDone() {
        foreach (var worker in generatedWorkers) {
            // Workers already destroyed elsewhere compare equal to null and are skipped.
            if (worker == null) continue;
            Destroy(worker.gameObject);
        }
        // Cleared so a later OnCollectionDone or OnDestroy does not revisit these workers.
        generatedWorkers.Clear();
    }

    private void OnDestroy() {
        foreach (var worker in generatedWorkers) {
            if (worker == null) continue;
            Destroy(worker.gameObject);
        }
    }
}
