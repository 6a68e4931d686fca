/*
 * Runs one pet character in the street, either the player's own pet or a visiting pet, and drives
 * its Animator from the pet's position each frame. SetPetData binds the data. It releases any
 * previously loaded asset, resets animator state, looks up master pet data and loads a new asset
 * through PetAssetManager. If the asset fails to load, the animator and sprite renderer are
 * switched off, and Update then skips parameter updates. Disabling the component resets it and
 * releases the asset, except while a level is loading or the application is quitting.
 */
using EVVEVEX.Promise;
using System;
using UnityEngine;

[RequireComponent(typeof(PetIconController))]
[RequireComponent(typeof(Animator))]
/// <summary>
/// LSに表示はしていないがペットをインスタンスして管理している責任者クラス。
/// ペットキャラクタの表示部分としてinspector上でnullチェックしてアサインしている一番上のSsAnimationComponentの参照。
/// </summary>
public class Pet : MonoBehaviour {
    #region Animator
    /// <summary>
    /// These names must match the parameters defined in the pet's animator controller.
    /// </summary>
    private const string ANIMATION_PARAM_READY = "ready";
    private const string ANIMATION_PARAM_CURRENT_ACTION = "currentAction";
    private const string ANIMATION_PARAM_CURRENT_SECTION = "currentSection";
    private const string ANIMATION_PARAM_CURRENT_LANE = "currentLane";
    private const string ANIMATION_PARAM_SECTIONS_TO_RIGHT_END = "sectionsToRightEnd";
    private const string ANIMATION_PARAM_SECTIONS_TO_LEFT_END = "sectionsToLeftEnd";
    private const string ANIMATION_PARAM_ANIMATION_PLAYING = "animationPlaying";
    private const string ANIMATION_PARAM_RANDOM_VALUE = "randomValue";
    private const string ANIMATION_PARAM_ACCUMULATED_MOVING_X = "accumulatedMovingX";
    private const string ANIMATION_PARAM_RESET = "reset";
    #endregion

	/// <summary>
	/// SsSpriteの参照、アサインはINSPECTOR上で行っている
	/// </summary>
    public SsSprite sprite;
    private Animator animator;
    private PetIconController iconController;
    private Transform cachedTrans;
    private LSSectionManager sectionManager;
    private DateTime? returnTime;
    /// <summary>
    /// Only the PlayerPet overload of SetPetData sets this; EnablePet reads it for owned pets.
    /// </summary>
    private pet_status myPetStatus;
    private int lastSection;
    private PetAssetDescription petAssetDesc;

    private Vector3 lastPos;
    /// <summary>
    /// Total horizontal distance moved since the last reset, summed as absolute x changes, so
    /// back-and-forth motion keeps increasing it.
    /// </summary>
    private float accumulatedMovingX;

    /// <summary>
    /// マスターモデルのペットデータへの参照
    /// </summary>
    /// <value>The masterをpet.</value>
    #region Public properties

    public PetData MasterPet { get; private set; }
	/// <summary>
	/// ペットデータ
	/// </summary>
	/// <value>The name of the pet.</value>
    public string PetName { get; set; }
	/// <summary>
	/// ユーザー自身のペットかどうか
	/// </summary>
    public bool IsOwner { get; private set; }

	/// <summary>
	/// プレイヤーペット (Optional)
	/// </summary>
    public PlayerPet PlayerPet { get; private set; }
	/// <summary>
	/// プレイヤーペット訪問データ (Optional)
	/// </summary>
    public PlayerPetVisit PlayerPetVisit { get; private set; }

    #endregion

    /// <summary>
    /// True only in the Loft scene; an owned pet must also have WalkInStreet status, and a visiting
    /// pet must not be past its home time.
    /// </summary>
    public bool EnablePet {
        get {
            if (LSGameManager.CurrentScene != scenes_id.Loft) {
                return false;
            }
            if (IsOwner) {
                if (myPetStatus != pet_status.WalkInStreet) {
                    return false;
                }
            } else {
                // For a non-owned pet this reads PlayerPetVisit, which the visit overload of
                // SetPetData sets.
                if (PlayerPetVisit.GetHomeTimeIsOver) {
                    return false;
                }
            }
            return true;
        }
    }

    void Awake() {
        animator = GetComponent<Animator>();
        iconController = GetComponent<PetIconController>();
        cachedTrans = transform;
        sectionManager = SE9Singleton<LSSectionManager>.Instance;
    }

    void Update() {
        // Skipped when no controller is assigned, which is the state SetPetData leaves after a
        // failed asset load.
        if (animator.enabled && animator.runtimeAnimatorController != null) {
            UpdateAnimationParameter();
        }
    }

    void UpdateAnimationParameter() {
        animator.SetBool(ANIMATION_PARAM_READY, true);

        var currSection = LSMoveObjectUtil.CalcSectionNumberOf(cachedTrans);
        var lane = (int)LSMoveObjectUtil.CalcLaneOf(cachedTrans);

        animator.SetFloat(ANIMATION_PARAM_CURRENT_SECTION, currSection);
        animator.SetInteger(ANIMATION_PARAM_CURRENT_LANE, lane);

        animator.SetFloat(ANIMATION_PARAM_RANDOM_VALUE, UnityEngine.Random.value);

        var currPos = cachedTrans.localPosition;
        // Example: x going 2.0, then 1.5, then 2.5 adds 0.5 and then 1.0, for an accumulated 1.5
        // regardless of direction.
        var delta = Mathf.Abs(currPos.x - lastPos.x);
        accumulatedMovingX += delta;
        animator.SetFloat(ANIMATION_PARAM_ACCUMULATED_MOVING_X, accumulatedMovingX);
        lastPos = currPos;

        // Example: with sections 0 to 10 and the pet in section 3, right end is 7 and left end is
        // 3.
        animator.SetFloat(ANIMATION_PARAM_SECTIONS_TO_RIGHT_END, sectionManager.MaxSectionNumber - currSection);
        animator.SetFloat(ANIMATION_PARAM_SECTIONS_TO_LEFT_END, currSection - sectionManager.MinimumSectionNumber);
        
        // Without a sprite, animationPlaying keeps its last value.
        if (sprite != null) {
            animator.SetBool(ANIMATION_PARAM_ANIMATION_PLAYING, sprite.IsPlaying());
        }
    }

    void OnDisable() {
		// エディター停止中には行わない処理
        if (Application.isLoadingLevel || LSGameManager.applicationQuit) {
            return;
        }
        Reset();

        if (petAssetDesc != null) {
            UnloadAsset();
        }
    }

    /// ペットデータを設定する
    public void SetPetData(PlayerPet pet) {
        // A null pet is ignored and the previously bound data stays.
        if (pet != null) {
            this.myPetStatus = pet.Status;
            // PetId is nullable; Value throws if it has no value.
            SetPetData(pet.Name, pet.PetId.Value, true, pet, null);
        }
    }

    public void SetPetData(PlayerPetVisit visit) {
        SetPetData(visit.PetName, visit.PetId, false, null, visit);
    }

    private void SetPetData(string petName, int masterPetId, bool isOwner, PlayerPet playerPet, PlayerPetVisit playerPetVisit) {
        // Releasing the old asset first keeps each LoadAsset paired with one ReleaseAsset for this
        // pet.
        if (petAssetDesc != null) {
            UnloadAsset();
        }

        Reset();

        gameObject.name = petName;
        PetName = petName;
        IsOwner = isOwner;
        MasterPet = LSGameManager.GameContext.PetData.Get(masterPetId);

        if (isOwner) {
            PlayerPet = playerPet;
            PlayerPetVisit = null;
            returnTime = null;
        } else {
            PlayerPet = null;
            PlayerPetVisit = playerPetVisit;
            // A visiting pet's return time comes from its visit's home time; owned pets have none.
            returnTime = playerPetVisit.GetHomeTime;
        }
        
        // This check runs after the name and owner fields have been set and the old asset
        // released, so the exception leaves the pet renamed with no asset loaded.
        if (MasterPet == null) {
            throw new System.Exception("master data null");
        }

		// 名前で再生可能なSndResourceを管理するコンポーネント
		var crySoundSrc = GetComponent<PetCrySoundSource>();
		if (crySoundSrc != null) {
			crySoundSrc.LoadWithPet(MasterPet);
		}

        // The pet passes itself to LoadAsset, and UnloadAsset releases with the same owner.
        petAssetDesc = PetAssetManager.Instance.LoadAsset(MasterPet, this);

        // On failure the animator and sprite renderer are turned off, so the pet is not drawn and
        // Update sets no parameters.
        if (petAssetDesc == null) {
            Debug.LogWarning("Failed to load pet asset description");
            animator.enabled = false;
            animator.runtimeAnimatorController = null;
            sprite.renderer.enabled = false;
        } else {
            animator.enabled = true;
            animator.runtimeAnimatorController = petAssetDesc.animatorController;
            sprite.renderer.enabled = true;
        }
    }

    private void UnloadAsset() {
        PetAssetManager.Instance.ReleaseAsset(petAssetDesc, this);

        petAssetDesc = null;

        var crySoundSrc = GetComponent<PetCrySoundSource>();
        if (crySoundSrc != null) {
            // Clearing the container keeps the cry sound source from holding on to the released
            // asset.
            crySoundSrc.Container = null;
        }
    }

    private void OnAccumulatedMovingXReset() {
        accumulatedMovingX = 0;
        animator.SetFloat(ANIMATION_PARAM_ACCUMULATED_MOVING_X, 0);
    }

    private void OnActionStarted(int actionId) {
        animator.SetInteger(ANIMATION_PARAM_CURRENT_ACTION, actionId);
    }

    private void OnActionFinished() {
        // -1 is the "no action" value, the same one Reset writes.
        animator.SetInteger(ANIMATION_PARAM_CURRENT_ACTION, -1);
    }

    private void SwitchAnimationByName(string animName) {
        if (petAssetDesc == null) {
            Debug.LogWarning("Pet asset not loaded.");
            return;
        }

        PetAssetDescription.AnimationEntry animEntry;
        // An unknown name logs a warning and leaves the current animation playing.
        if (!petAssetDesc.TryGetNamedAnimation(animName, out animEntry)) {
            Debug.LogWarning("Failed to load pet animation.");
            return;
        }

        SwitchAnimation(animEntry);
    }

    private void SwitchAnimationByTag(PetAnimationTag animTag) {
        if (petAssetDesc == null) {
            Debug.LogWarning("Pet asset not loaded.");
            return;
        }

        PetAssetDescription.AnimationEntry animEntry;
        if (!petAssetDesc.TryGetTaggedAnimation(animTag, out animEntry)) {
            Debug.LogWarning("Failed to load pet animation.");
            return;
        }

        SwitchAnimation(animEntry);
    }

    private void SwitchAnimation(PetAssetDescription.AnimationEntry animationEntry) {
        sprite.Animation = animationEntry.animation;
        // The entry's scale is applied uniformly on all three axes.
        sprite.transform.localScale = Vector3.one * animationEntry.scale;
    }

    private void Reset() {
        Debug.Log("Pet on Reset");
        // Animator parameters are only written when a controller is active, matching the guard in
        // Update.
        if (animator.enabled && animator.runtimeAnimatorController != null) {
            animator.SetBool(ANIMATION_PARAM_READY, false);
            animator.SetTrigger(ANIMATION_PARAM_RESET);
            animator.SetInteger(ANIMATION_PARAM_CURRENT_ACTION, -1);
        }

        // Setting lastPos to the current position means the first Update afterwards adds no
        // spurious delta to the accumulated distance.
        lastPos = cachedTrans.localPosition;
        accumulatedMovingX = 0f;
    }
}
