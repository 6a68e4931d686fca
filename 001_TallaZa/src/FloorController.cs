using UnityEngine;
using TallaZa.BuildingManagerMode;
using TallaZa.Data;

/// <summary>
/// Controller for Floor building object (not floor model!!!)
/// 
/// There are 3 mode for Floor constructions.
///     1. Normal construction mode ( deploy from BuildingMenuPanel, IConstructionTarget )
///     2. Move mode ( move placed floor, IMoveModeTarget )
///     3. Replace mode ( replace placed floor to tutorialgate, for LS7-342 in CITY_SEAPARK, IReplaceModeTarget )
/// 
/// </summary>
public class FloorController : MonoBehaviour,
    IBuildingController,
    IDecoConstructionModeTarget,
    IBuildingMoveModeTarget,
    IBuildingReplaceModeTarget,
    IBuildingInsertModeTarget,
    IDeploymentTarget
{

    /// <summary>
    /// This must be same value with BuildingController.SELECTION_Z_POSITION !!!
    /// </summary>
    public const float SELECTION_Z_POSITION = -10f;

    private const string VALID_SECTION_BACKGROUND_NAME = "background";

    private const string VALID_SECTION_BACKGROUND_SPRITE_NAME = "transfer_background_green";
    private const string INVALID_SECTION_BACKGROUND_SPRITE_NAME = "transfer_background_red";

    // Transfer Icon objects
    private const string ICON_GAME_OBJECT_PATH = "UI Root (2DforIcons)/Camera/Icons";

    private const string ICON_OK_SPRITE_NAME = "btn_ok";
    private const string ICON_OK_ON_SPRITE_NAME = "btn_ok_on";
    private const string ICON_CANCEL_SPRITE_NAME = "btn_cancel";
    private const string ICON_CANCEL_ON_SPRITE_NAME = "btn_cancel_on";

    // Valid / Invalid sprite
    private const string VALID_SPRITE_NAME = "transfer_background_green";
    private const string INVALID_SPRITE_NAME = "transfer_background_red";

    // Valid section background.
    private GameObject validSectionBackground;

    // backed up object position
    private Vector3 backedUpPosition;

    // valid flag
    private bool isValid;

    // Game Manager.
    private LSGameManager gameManager;

    // Building Manager.
    private BuildingManager buildingManager;

    // LS Section Manager.
    private LSSectionManager sectionManager;

    // LS Scroll Manager
    private LSScrollManager scrollManager;

    // Icon Prefab.
    public GameObject iconPrefab;

    // OK button sprite showing on icon.
    private UIImageButton okSprite;

    // Cancel button sprite showing on icon
    private UIImageButton cancelSprite;

    // Building sprite.
    public UISprite floorSprite;

    // called when the construction has been done successfully
    public System.Action OnConstructedCompleted;

    /// <summary>
    /// The mall deco data to control.
    /// </summary>
    public PlayerDecoBuilding decoBuildingData;

    /// <summary>
    /// The mall deco data to control.
    /// </summary>
    public Building buildingData;

    /// <summary>
    /// The icon's height from building.
    /// </summary>
    public float iconHeight = -200.0f;

    /// <summary>
    /// Target Deco Building for Deco Constructor.
    /// </summary>
    Building IDecoConstructionModeTarget.Deco
    {
        get { return this.BuildingData; }
    }

    void IDecoConstructionModeTarget.OnModeStarted(DecoConstructionMode mode)
    {
        // update position
        float sectionNumber = (mode.NewLeftEdgeSection + mode.NewRightEdgeSection) / 2.0f;
        // Centre of the footprint in sections: edges 3 and 5 give 4.0, so a width-3 floor sits on
        // the middle section; an even width lands on a half section.
        float posX = LSMoveObjectUtil.ConvertSectionNumberToXPosition(sectionNumber);
        SE9UnityTools.SetTransformLocalPositionX( this.transform, posX );
        // Pulled in front of placed floors but behind SELECTION_Z_POSITION (-10) used by move,
        // replace and insert modes.
        SE9UnityTools.SetTransformLocalPositionZ( this.transform, -7.0f );

        // apply under deployment tag.
        this.tag = TagUtil.UnderDeploymentFloor;

        // arrange sections
        this.sectionManager.SetSectionMasks(mode.GetTargetableSections(), LSSectionManager.MaskType.MoveTarget);
        
        // show valid section background and arrow
        int validSectionBackgroundState = (mode.CanCommit() ? (int)ValidSectionBackgroundState.ValidSection : (int)ValidSectionBackgroundState.InvalidSection);
        // The background is only created when the data is valid; when it is not, there is none
        // to recolor or return to the pool.
        this.ShowValidSectionBackgroundAndArrow( (ValidSectionBackgroundState)validSectionBackgroundState );

        // scroll
        this.scrollManager.MoveCameraInFrontOf(this.transform);

        // show panel use default panel (PlacementDecoPanel or ReplacementDecoPanel).
        LSConstructionDecoPanel panel = SE9UIManager.GetShownWindow<LSConstructionDecoPanel>();
        // A panel still shown from the previous placement is reused, because OnModeFinished starts
        // a new construction mode right after a commit.
        if (panel == null)
        {
            panel = SE9UIManager.CreateWindow<LSConstructionDecoPanel>(string.Empty, true);
        }
        else
        {
            // Reset construction mode (due to SIA's arbitrary behaivior).
            panel.ResetConstructionMode();
        }
        panel.SetConstructionMode(mode);

        // Set panel active.
        if(panel.Shown == false)
        {
            SE9UIManager.ShowWindow(panel);
        }
    }

    void IDecoConstructionModeTarget.OnPositionChanged(DecoConstructionMode mode)
    {
        // update position
        float sectionNumber = (mode.NewLeftEdgeSection + mode.NewRightEdgeSection) / 2.0f;
        float posX = LSMoveObjectUtil.ConvertSectionNumberToXPosition(sectionNumber);
        SE9UnityTools.SetTransformLocalPositionX(this.transform, posX);

        // Chnage building background color here
        if (mode.CanCommit())
        {
            // valid section background
            this.ChangeBuildingBackgroundColor(ValidSectionBackgroundState.ValidSection);
        }
        else
        {
            // invalid section background
            this.ChangeBuildingBackgroundColor(ValidSectionBackgroundState.InvalidSection);
        }

        // Play Deco Drag SE
        SoundManager.Instance.PlaySe(SoundManager.SeType.se29);
    }

    void IDecoConstructionModeTarget.OnModeFinished(DecoConstructionMode mode, bool commited, PlayerBuilding commitedBuilding)
    {
        // apply model tag
        if (commited)
        {
            // Create building data for repeated construction.
            if (this.BuildingData.Id != BuildingIdConstants.DECO_FLOOR_ID_TUTORIALGATE)
            {
                // Rebinds this object to the committed record so the next placement starts from a
                // fresh controller state; the tutorial gate keeps no record of its own.
                this.DecoBuildingData = (PlayerDecoBuilding)commitedBuilding;
                this.DecoBuildingData.BuildingObject = this.gameObject;
                this.buildingManager.AddBuildingObject(commitedBuilding, this.gameObject);
            }

            // Placed floors rest at -0.2; every mode exit returns here so selection depth never
            // persists.
            SE9UnityTools.SetTransformLocalPositionZ( this.transform, -0.2f );

            // reset tag value
            this.tag = TagUtil.Floor;

            // Tell building manager to remove valid section background.
            BuildingManager.Instance.SavePoolObject(ObjectPoolType.validSectionFloorBackground, this.validSectionBackground);

            // Clear floor here before "OnConstructedCompleted" event called to avoid overlap deploying.
            this.tag = BuildingManager.Instance.GetBuildingTag(this.DecoBuildingData);

            // update action
            SoundManager.Instance.PlaySe(SoundManager.SeType.se27);
            // Saved before OnConstructedCompleted so listeners see the new building already
            // persisted.
            this.gameManager.SavePlayerData();

            // reset masks.
            this.sectionManager.ClearSectionMasks(LSSectionManager.MaskType.MoveTarget);

            // Call event
            if (this.OnConstructedCompleted != null)
            {
                OnConstructedCompleted();
            }

            // For Tutorial Gate, restart deco construction.
            if (this.BuildingData.Id == BuildingIdConstants.DECO_FLOOR_ID_TUTORIALGATE)
            {
                // The tutorial gate restarts with this same object, other decos restart from
                // master data so a new object is spawned for the next placement.
                this.buildingManager.StartDecoConstructionMode(this, mode.NewRightEdgeSection);
            }
            else
            {
                // Starting at the right edge of the committed floor lets repeated placement
                // continue to the right.
                this.buildingManager.StartDecoConstructionMode(this.BuildingData, mode.NewRightEdgeSection);
            }
        }
        else
        {
            // reset tag value
            this.tag = TagUtil.Floor;

            // reset masks.
            this.sectionManager.ClearSectionMasks(LSSectionManager.MaskType.MoveTarget);

            // Remove valid section background.
            this.buildingManager.SavePoolObject(ObjectPoolType.validSectionFloorBackground, this.validSectionBackground);

            // erase building
            GameObject.Destroy(this.gameObject);
        }
    }

    void IBuildingMoveModeTarget.OnModeStarted(BuildingMoveMode mode)
    {
        // apply under deployment tag.
        this.tag = TagUtil.UnderDeploymentFloor;

        // move model .z position to first.
        SE9UnityTools.SetTransformLocalPositionZ( this.transform, SELECTION_Z_POSITION );

        // show valid section background and arrow
        this.ShowValidSectionBackgroundAndArrow(ValidSectionBackgroundState.ValidSection);

        // arrange sections
        this.sectionManager.SetSectionMasks(mode.GetTargetableSections(), LSSectionManager.MaskType.MoveTarget);

        // Create panel.
        LSMovingDecoPanel panel = SE9UIManager.CreateWindow<LSMovingDecoPanel>(string.Empty, true);
        // Move mode always creates a fresh panel, unlike construction mode which reuses a shown
        // one.
        panel.SetMoveMode(mode);
        SE9UIManager.ShowWindow(panel);
    }

    void IBuildingMoveModeTarget.OnPositionChanged(BuildingMoveMode mode)
    {
        // Play Deco Drag SE
        SoundManager.Instance.PlaySe(SoundManager.SeType.se29);
        
        // Chnage building background color here
        if (mode.CanCommit())
        {
            // valid section background
            this.ChangeBuildingBackgroundColor(ValidSectionBackgroundState.ValidSection);
        }
        else
        {
            // invalid section background
            this.ChangeBuildingBackgroundColor(ValidSectionBackgroundState.InvalidSection);
        }

        // Position follows the left edge here, while construction mode centres on both edges.
        BuildingObjectUtility.MoveToSection(this, mode.NewLeftEdgeSection, 0f, null);
    }

    void IBuildingMoveModeTarget.OnModeFinished(BuildingMoveMode mode, bool commited)
    {
        // reset position
        SE9UnityTools.SetTransformLocalPositionZ( this.transform, -0.2f );

        // clear tag.
        this.tag = buildingManager.GetBuildingTag(DecoBuildingData);

        // Remove valid section background.
        this.buildingManager.SavePoolObject(ObjectPoolType.validSectionFloorBackground, this.validSectionBackground);

        // reset masks.
        this.sectionManager.ClearSectionMasks( LSSectionManager.MaskType.MoveTarget );

        // move back to original position (section) due to just before parent won't update the section
        this.MoveToCorrectPosition( 0f );

        // save game data
        if(commited)
        {
            // Save player data is not using current Scene context and cannot update player data of current scene.
            // So, wait 1 frames ( data is updated at 1 frame callback ).
            SE9UnityTools.CallAfterFrames(1, gameManager.SavePlayerData, this);
        }
    }

    PlayerBuilding[] IBuildingMoveModeTarget.GetPlayerBuildings()
    {
        // Only meaningful once placed; DecoBuildingData is null for a floor still being deployed.
        return new PlayerDecoBuilding[] { this.DecoBuildingData };
    }

    PlayerBuilding IBuildingReplaceModeTarget.PlayerBuilding
    {
        get { return this.DecoBuildingData; }
    }

    void IBuildingReplaceModeTarget.OnModeStarted(BuildingReplaceMode mode)
    {
        // move model .z position to first.
        SE9UnityTools.SetTransformLocalPositionZ( this.transform, SELECTION_Z_POSITION);

        // apply replace-floor tag.
        this.tag = TagUtil.ReplaceFloor;

        // show valid section background and arrow
        this.ShowValidSectionBackgroundAndArrow(ValidSectionBackgroundState.ValidSection);

        // Create Sections mask.
        this.sectionManager.SetSectionMasks(mode.GetTargetableSections(), LSSectionManager.MaskType.MoveTarget);
    }

    void IBuildingReplaceModeTarget.OnModeFinished(BuildingReplaceMode mode, bool commited, PlayerBuilding secondTarget)
    {
        // move back to original position (section) due to just before parent won't update the section
        if (commited)
        {
            // For deco, need some delay to wait loading finish.
            this.MoveToCorrectPosition( 0.5f );

            // this is for sia building
            BuildingObjectUtility.MoveObjectToCorrectSection(secondTarget, 0.5f);

            // Delayed one frame for the same reason as in move mode: scene data updates on the
            // next frame.
            SE9UnityTools.CallAfterFrames(1, LSGameManager.Instance.SavePlayerData, this);
        }

        // Clear masks
        this.sectionManager.ClearSectionMasks(LSSectionManager.MaskType.MoveTarget);

        // reset position
        SE9UnityTools.SetTransformLocalPositionZ( this.transform, -0.2f );

        // Remove valid section background.
        this.buildingManager.SavePoolObject(ObjectPoolType.validSectionFloorBackground, this.validSectionBackground);

        // reset tag.
        this.tag = BuildingManager.Instance.GetBuildingTag(this.DecoBuildingData);
    }

    bool IBuildingInsertModeTarget.CanMoveNow
    {
        // Blocks further insert moves until the previous slide animation's callback has run.
        get { return !this.insertMode_movingObject; }
    }

    bool insertMode_movingObject = false;

    void IBuildingInsertModeTarget.OnModeStarted(BuildingInsertMode mode)
    {
        // tag.
        this.tag = TagUtil.BuildingInsert;

        // move model .z position to first.
        SE9UnityTools.SetTransformLocalPositionZ(this.transform, SELECTION_Z_POSITION);

        // show valid section background and arrow
        this.ShowValidSectionBackgroundAndArrow(ValidSectionBackgroundState.ValidSection);

        // arrange sections
        this.sectionManager.SetSectionMasks(mode.GetTargetableSections(), LSSectionManager.MaskType.MoveTarget);

        // Create panel.
        LSInsertDecoPanel panel = SE9UIManager.CreateWindow<LSInsertDecoPanel>(string.Empty, true);
        panel.SetInsertMode(mode);
        SE9UIManager.ShowWindow(panel);
    }

    void IBuildingInsertModeTarget.OnPositionChanged(BuildingInsertMode mode)
    {
        // When only this floor changed it jumps at once; when others were shifted too, all slide
        // over half a second.
        float duration = (mode.LastChangedBuildings.Count == 1 ? 0f : 0.5f);

        // Cleared by the completion callback of the move below; if that callback never runs,
        // CanMoveNow stays false.
        this.insertMode_movingObject = true;
        BuildingObjectUtility.MoveObjectToSection(mode.LastChangedBuildings, duration, delegate
        {
            this.insertMode_movingObject = false;
        });

        // arrange sections
        this.sectionManager.SetSectionMasks(mode.GetTargetableSections(), LSSectionManager.MaskType.MoveTarget);
    }

    void IBuildingInsertModeTarget.OnModeFinished(BuildingInsertMode mode, bool commited)
    {
        if (commited)
        {
            SE9UnityTools.CallAfterFrames(1, LSGameManager.Instance.SavePlayerData, this);
        }

        // Clear masks.
        this.sectionManager.ClearSectionMasks(LSSectionManager.MaskType.MoveTarget);

        // move back to original position (section) due to just before parent won't update the section
        scenes_id sceneId = LSGameManager.CurrentScene;
        // Re-snaps every road-lane building in the scene, since an insert may have shifted several
        // of them.
        BuildingObjectUtility.MoveAllToCorrectSection(this.DecoBuildingData.Context, sceneId, this.LaneType, 0, null);

        // reset position
        SE9UnityTools.SetTransformLocalPositionZ(this.transform, -0.2f);

        // Remove valid section background.
        BuildingManager.Instance.SavePoolObject(ObjectPoolType.validSectionFloorBackground, this.validSectionBackground);

        // reset tag.
        this.tag = BuildingManager.Instance.GetBuildingTag(this.DecoBuildingData);

        // close insert panel.
        SE9UIManager.CloseWindow<LSInsertDecoPanel>();
    }

    PlayerBuilding[] IBuildingInsertModeTarget.GetPlayerBuildings()
    {
        // Empty array rather than a null element while no player record exists.
        if (this.DecoBuildingData == null) return new PlayerBuilding[0];
        return new PlayerDecoBuilding[] { this.DecoBuildingData };
    }

    /// <summary>
    /// Return true if the floor is a newly constructed floor.
    /// <para>This value is used before sending the finished message of construtting floor.</para>
    /// </summary>
    public bool IsDeployingNewFloor
    {
        // New and moved floors share the deployment tag; only the presence of a player record
        // tells them apart.
        get { return (this.tag == TagUtil.UnderDeploymentFloor && this.decoBuildingData == null); }
    }

    /// <summary>
    /// Return true if the floor is being moved.
    /// <para>This value is used before sending the finished message of constructing floor.</para>
    /// </summary>
    public bool IsMovingFloor
    {
        get { return (this.tag == TagUtil.UnderDeploymentFloor && this.decoBuildingData != null); }
    }

    /// <summary>
    /// The mall player deco data to control.
    /// </summary>
    /// <remarks>
    /// Changing this value might change building asset in current city.
    /// In case null, default building sprite will be used.
    /// </remarks>
    public PlayerDecoBuilding DecoBuildingData
    {
        get { return this.decoBuildingData; }
        set
        {
            this.decoBuildingData = value;
            // Validity depends on both data fields, so it is recomputed whenever either changes.
            this.UpdateValidity();
        }
    }

    /// <summary>
    /// Building Data for master reference.
    /// </summary>
    public Building BuildingData
    {
        get { return this.buildingData; }
        set
        {
            this.buildingData = value;
            this.UpdateValidity();
        }
    }

    /// <summary>
    /// Building Lane Type.
    /// </summary>
    public BuildingLaneType LaneType
    {
        get { return BuildingLaneType.Road; }
    }

    /// <summary>
    /// Size Width.
    /// </summary>
    public int SectionWidth
    {
        get
        {
            // A floor without a player record, such as the tutorial default floor, has width 0.
            if (this.PlayerBuilding == null) return 0; // This is due to default floor of tutorial.
            return this.PlayerBuilding.Width;
        }
    }

    /// <summary>
    /// Player Building by interface request.
    /// </summary>
    public PlayerBuilding PlayerBuilding
    {
        get { return this.DecoBuildingData; }
    }

    /// <summary>
    /// MonoBehaviour which called StartCoroutine of the object.
    /// </summary>
    public MonoBehaviour Behaviour
    {
        get { return this; }
    }

    #region Object Initialization

    private void Awake()
    {
        this.gameManager = LSGameManager.Instance;
        this.buildingManager = BuildingManager.Instance;
        this.sectionManager = LSSectionManager.Instance;
        this.scrollManager = LSScrollManager.Instance;
    }

    private void UpdateValidity()
    {
        this.isValid = true;

        // A player record whose master data is missing marks the floor invalid, and no highlight
        // is then shown.
        if (this.decoBuildingData != null && this.decoBuildingData.BuildingData == null)
        { // BuildingData is null (data is wrong)
            this.isValid = false;
            return;
        }

        if (this.buildingData != null && !this.isValid)
        {
            this.isValid = false;
            return;
        }
    }

    #endregion

    public void UpdateSprite()
    {
        SceneCompositionData scene = LSGameManager.Instance.SceneConfig;
        this.BuildingData.LoadDecoSpriteTo(this.floorSprite, scene);
        var spriteSize = this.floorSprite.transform.localScale;
        // 190 units per section: a width-2 floor is 380 by 250.
        this.floorSprite.transform.localScale = new Vector3(190 * this.BuildingData.Width, 250, spriteSize.z);
        // The collider is resized after the scale change so it matches the new sprite size.
        FixedSizeBuildingCollider(this.floorSprite);
    }

    public void UnloadSprite()
    {
        // A null atlas means nothing is loaded, so there is no asset bundle to release.
        if (this.floorSprite.atlas == null)
        {
            return;
        }

        this.floorSprite.atlas = null;
        this.floorSprite.spriteName = null;

        // Called only after the references are cleared, so this sprite no longer counts as a user
        // of the bundle.
        this.BuildingData.UnloadDecoAssetBundleIfNoReferences();
    }

    private enum ValidSectionBackgroundState
    {
        ValidSection,
        InvalidSection,
    }

    private void ChangeBuildingBackgroundColor(ValidSectionBackgroundState isValid)
    {
        // for case of color change to shader rendering, SColor#tint changes the value of UISprite
        if (this.validSectionBackground == null)
        {
            return;
        }
        UISprite backgroundSprite = this.validSectionBackground.transform.Find(VALID_SECTION_BACKGROUND_NAME).GetComponent<UISprite>();
        switch (isValid)
        {
            case ValidSectionBackgroundState.ValidSection:
                backgroundSprite.spriteName = VALID_SECTION_BACKGROUND_SPRITE_NAME;
                break;
            case ValidSectionBackgroundState.InvalidSection:
                backgroundSprite.spriteName = INVALID_SECTION_BACKGROUND_SPRITE_NAME;
                break;
        }
    }

    /// <summary>
    /// Change the collider size to be fixed.
    /// Collider that has no rigidbody will recreate collider size every time when the transform changed by NGUI.
    ///  - Test code for fixed collider.
    /// </summary>
    /// <param name="uiSprite">Collider target.</param>
    public void FixedSizeBuildingCollider(UISprite uiSprite)
    {
        BoxCollider bCollider = GetComponent<BoxCollider>();
        // Collider size equals the sprite scale, centred on the object.
        bCollider.size = uiSprite.transform.localScale;
        bCollider.center = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Move sia object to correct position regarded to the current section.
    /// </summary>
    /// <param name="duration">Duration of regression animation. In case value <= 0, no animation will be played.</param>
    /// <param name="callback">Callback.</param>
    public void MoveToCorrectPosition(float duration, System.Action callback = null)
    {
        BuildingObjectUtility.MoveToCorrectSection(this, duration, callback);
    }

    /// <summary>
    /// show valid section background and arrow
    /// </summary>
    private void ShowValidSectionBackgroundAndArrow(ValidSectionBackgroundState isValid)
    {
        // With invalid data no background is taken from the pool, and none is returned to it.
        if (!this.isValid)
        {
            this.validSectionBackground = null;
            return;
        }

        // Set background object
        this.validSectionBackground = BuildingManager.Instance.GetPoolObject(ObjectPoolType.validSectionFloorBackground);
        this.validSectionBackground.transform.parent = this.transform;
        this.validSectionBackground.transform.localScale = Vector3.one;
        this.validSectionBackground.transform.localRotation = Quaternion.Euler(Vector3.zero);
        // Placed 130 units below the floor and 0.1 behind it, so the highlight sits under the
        // decoration.
        this.validSectionBackground.transform.localPosition = new Vector3(0f, -130f, 0.1f);

        // Change background shader not to fade in background by stencil culling
        // Change background seize not to pierce decoration
        UISprite backgroundSprite = this.validSectionBackground.transform.Find(VALID_SECTION_BACKGROUND_NAME).GetComponent<UISprite>();
        UIAtlas atlas = backgroundSprite.atlas;
        Material material = atlas.spriteMaterial;
        // This edits the atlas's shared material, so every sprite using that atlas changes shader
        // too.
        material.shader = Shader.Find("Unlit/Texture");
        atlas.spriteMaterial = material;
        backgroundSprite.atlas = atlas;
        ((UISprite)backgroundSprite).transform.localScale = new Vector3(190.0f * this.BuildingData.Width + 40f, 260, 0);

        this.ChangeBuildingBackgroundColor(isValid);
    }

    public virtual void OnSidePanelShow()
    {
    }

    public virtual void OnSidePanelHide()
    {
    }

    GameObject IBuildingController.gameObject
    {
        get { return gameObject; }
    }

    Transform IBuildingController.transform
    {
        get { return transform; }
    }

    Transform IDeploymentTarget.transform
    {
        get { return transform; }
    }
}
