/*
 * Keeps three arrow icons (center, left and right) over a building in the scrolling 3D view, drawn
 * through the 2D icon camera. Awake finds the object tagged "IconsContainer", so it must run
 * before Initialize, which reparents this object under it and stores the building and its size.
 * Each LateUpdate projects three points of the building through the main 3D camera into the icon
 * camera's world space. SetArrow chooses which arrows are shown.
 */
using UnityEngine;

/// <summary>
/// 自身を中央 左右三点の有効矢印アイコンを表示するスクリプト
/// </summary>
public class ValidSectionArrowController : MonoBehaviour {
	/// <summary> 対象となる建物 </summary>
	private GameObject targetBuilding;
	/// <summary>建物のBoxCollider </summary>
	private BoxCollider targetBuildingCollider;
	/// <summary> 親となるオブジェクト </summary>
	private GameObject parent;
	/// <summary> 建物の幅 </summary>
	private float buildingWidth;
	/// <summary> 建物の高さ </summary>
	private float buildingHeight;
	
	/// <summary> 中央矢印 </summary>
	[SerializeField]
	private GameObject centerArrow;
	/// <summary> 左矢印 </summary>
	[SerializeField]
	private GameObject leftArrow;
	/// <summary> 右矢印 </summary>
	[SerializeField]
	private GameObject rightArrow;

	private void Awake()
	{
		// Initialize reparents under this object; if no object has the tag, parent stays null.
		parent = GameObject.FindGameObjectWithTag("IconsContainer");
	}
	/// <summary>
	/// 対象となる建物とその大きさを設定する初期化処理
	/// </summary>
	/// <param name="targetBuilding">対象となる建物</param>
	/// <param name="width">建物の幅</param>
	/// <param name="height">建物の高さ</param>
	public void Initialize(GameObject targetBuilding, float width, float height)
	{
		this.targetBuilding = targetBuilding;
		// The cast yields null when the building's collider is not a BoxCollider, and LateUpdate
		// then positions nothing.
		targetBuildingCollider = targetBuilding.collider as BoxCollider;
		gameObject.transform.parent = parent.transform;
		buildingWidth = width;
		buildingHeight = height;
	}

	/// <summary>
	/// 三枚の矢印の表示を変更する
	/// </summary>
	/// <param name="showCenterArrow">中央矢印の表示</param>
	/// <param name="showLeftAndRight">左右矢印の表示</param>
	public void SetArrow(bool showCenterArrow = true, bool showLeftAndRight = true)
	{
		centerArrow.SetActive(showCenterArrow);
		leftArrow.SetActive(showLeftAndRight);
		rightArrow.SetActive(showLeftAndRight);
	}

	private void LateUpdate()
	{
		// Running in LateUpdate lets the arrows follow the building after this frame's Update
		// movement.
		if (targetBuilding != null && targetBuildingCollider != null)
		{
			// 中央オブジェクトは建物の横中央, 高さの位置に配置する
			Vector3 positionCenterArrow = ConvertMain3dCameraLocalPositionTo2DPosition(new Vector3(targetBuilding.transform.localPosition.x, buildingHeight, transform.localPosition.z));
			// Only x and y come from the projection; z keeps this object's own world depth.
			centerArrow.transform.position = new Vector3(positionCenterArrow.x, positionCenterArrow.y, transform.position.z);
			// 左オブジェクトは建物座標から建物の幅の半分だけ左へずらし, 高さの半分の位置に配置する
			Vector3 positionLeftArrow = ConvertMain3dCameraLocalPositionTo2DPosition(new Vector3(targetBuilding.transform.localPosition.x - (buildingWidth * 0.5f), (buildingHeight * 0.5f), transform.localPosition.z));
			leftArrow.transform.position = new Vector3(positionLeftArrow.x, positionLeftArrow.y, transform.position.z);
			// 右オブジェクトは建物座標から建物の幅の半分だけ右へずらし, 高さの半分の位置に配置する
			Vector3 positionRightArrow = ConvertMain3dCameraLocalPositionTo2DPosition(new Vector3(targetBuilding.transform.localPosition.x + (buildingWidth * 0.5f), (buildingHeight * 0.5f), transform.localPosition.z));
			rightArrow.transform.position = new Vector3(positionRightArrow.x, positionRightArrow.y, transform.position.z);
		}
	}

	/// <summary>
	/// メインスクロールの3dCameraの位置から2D(Icon2dCamera)の位置に変換する
	/// </summary>
	/// <param name="main3dCameralocalPosition">メインカメラのローカルポジション</param>
	/// <returns>2D(Icon2dCamera)の位置</returns>
	private Vector3 ConvertMain3dCameraLocalPositionTo2DPosition(Vector3 main3dCameralocalPosition)
	{
		// Parent-local point to world, world to screen pixels via main3dCamera, then screen to
		// world via Icon2dCamera; the screen z, the distance from the 3D camera, is passed on as
		// the depth for the icon camera.
		Vector3 mapWorldPosition = targetBuilding.transform.parent.TransformPoint(main3dCameralocalPosition);
		Vector3 scroolCameraScreenPosition = LSGameManager.Instance.main3dCamera.camera.WorldToScreenPoint(mapWorldPosition);
		Vector3 icon2DCameraPosition = LSGameManager.Instance.Icon2dCamera.camera.ScreenToWorldPoint(scroolCameraScreenPosition);
		return icon2DCameraPosition;
	}
}
