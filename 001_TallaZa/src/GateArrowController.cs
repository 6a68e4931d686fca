using UnityEngine;

/// <summary>
/// Display the icon on the top of buildings.
/// <para>The icon is managed as sprites of UI-Root2D (EventSystem)
/// and the icon is placed at the same position as buildings.</para>
/// 
/// <para>Two types of arrows have been adopted</para>
/// <list type="bullet">
/// <item><description>The one pointing left or right when the building is no on the screen</description></item>
/// <item><description>The one in the center of the screen when the building is on the screen</description></item>
/// </list>
/// </summary>
public class GateArrowController : MonoBehaviour
{
    /// <summary>
    /// Building that has icon
    /// </summary>
    private GameObject targetBuilding = null;

    /// <summary>
    /// A container of icon that is a parent object of the controller
    /// </summary>
    private GameObject parent = null;

    /// <summary>
    /// The chage amount of icon position on the Y axis
    /// </summary>
    private float buildingHeight = 0.0f;

    /// <summary>
    /// Whether icon is used
    /// </summary>
    private UIPanel panel = null;

    /// <summary>
    /// Arrow in the center of the screen
    /// </summary>
    [SerializeField]
    private GameObject centerArrow = null;

    /// <summary>
    /// Building manager
    /// </summary>
    private BuildingManager buildingManager;

    /// <summary>
    /// Initialization of the arrow
    /// </summary>
    private void Awake()
    {
        this.parent      = GameObject.FindGameObjectWithTag(TagUtil.IconsContainer);
        this.panel       = this.GetComponent<UIPanel>();
        this.buildingManager = BuildingManager.Instance;
    }

    /// <summary>
    /// Initialize the arrow
    /// </summary>
    public void Initialize(GameObject targetBuilding, float height)
    {
        this.targetBuilding = targetBuilding;
        // Awake must have found the icons container; a null container throws here.
        this.transform.parent = this.parent.transform;
        this.buildingHeight = height;
    }

    /// <summary>
    /// Display of the arrow
    /// </summary>
    /// <param name="showCenterArrow">Whether to display arrows in the center of the screen</param>
    public void SetArrow(bool showCenterArrow = true)
    {
        this.centerArrow.SetActive(showCenterArrow);
    }

    /// <summary>
    /// Positioning the arrow of the icon
    /// </summary>
    private void LateUpdate()
    {
        // A missing or inactive target hides the arrow through panel alpha and leaves it in place.
        if (this.targetBuilding != null && this.targetBuilding.activeInHierarchy)
        {
            this.panel.alpha = 1.0f;

            // Uses the target's local x at the given height, keeping this arrow's own z.
            var target = this.ConvertMain3dCameraLocalPositionTo2DPosition(new Vector3 (this.targetBuilding.transform.localPosition.x, this.buildingHeight, this.transform.localPosition.z));
            // Keeps the arrow's own world z so its depth on the 2D layer does not change.
            this.centerArrow.transform.position = new Vector3(target.x, target.y, this.transform.position.z);
        }
        else
        {
            this.panel.alpha = 0.0f;
        }
    }

    /// <summary>
    /// Convert 3D coordinates to 2D coordinates
    /// Convert the specified 3D coordinates (World position standard) into 2D coordinates (World position standard)
    /// </summary>
    /// <param name="main3dCameralocalPosition">3D coordinates</param>
    /// <returns>2D coordinates</returns>
    private Vector3 ConvertMain3dCameraLocalPositionTo2DPosition(Vector3 main3dCameralocalPosition)
    {
        // The position is read in the target parent's space, so the target must have a parent.
        Vector3 local3DPosition = this.targetBuilding.transform.parent.TransformPoint(main3dCameralocalPosition);

        // Convert local3d world position to screen position
        Vector3 screenPosition = LSGameManager.Instance.main3dCamera.camera.WorldToScreenPoint(local3DPosition);

        // Convert screen position to the world 2d position
        Vector3 world2DPosition = LSGameManager.Instance.Icon2dCamera.camera.ScreenToWorldPoint(screenPosition);

        return world2DPosition;
    }

    /// <summary>
    /// Process when you touch the icon
    /// </summary>
    private void OnIconClicked()
    {
        if (null != this.targetBuilding)
        {
            // The click is forwarded as a message, so the target must handle OnTapDetected.
            this.targetBuilding.SendMessage("OnTapDetected");
        }
    }
}
