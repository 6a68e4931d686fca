/*
 * Loads and unloads list view items as a camera pans sideways, using only each item's local x
 * position against a window around the camera. Initialize finds the camera by tag, records its
 * position and computes the window. Callers then register items through AddTargetListViewItem.
 * Each LateUpdate compares the camera position with the last recorded one, and only on movement
 * does it recompute the window and walk the items. OnLoad or OnUnload fires only when an item's
 * state changes, so still frames call neither.
 */
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

public class LSInvisibleListViewItemsDisabler : MonoBehaviour
{
	public enum CameraType
	{
		DialogDraggable,
		Draggable,
	}

	public enum TargetState
	{
		None,
		Visible,
		Invisible,
	}

	public class TargetListViewItem
	{
		public SE9UIListViewItem targetItem;
		public TargetState targetState;
	}

	public enum ListViewItemType
	{
		GachaItems,
		StampShopItems,
		ShopMenuItems,

	}

	private const int PRE_VELOCITY_LENGTH_FOR_30_FPS = 1;
	private const int PRE_VELOCITY_LENGTH_FOR_60_FPS = 2;

	public ListViewItemType itemType;
	public CameraType cameraType;
	public List<TargetListViewItem> targetListViewItems;

	/// <summary>
	/// Distance the camera moved in the latest LateUpdate; zero when it stood still, and left
	/// unchanged while no items are registered.
	/// </summary>
	public float LastScrollDelta { get; private set; }
	public float LeftLocalBoundX { get; private set; }
	public float RightLocalBoundX { get; private set; }
	/// <summary>
	/// Subtracted from the camera x so the bounds land in the items' local coordinate space.
	/// </summary>
	public float InitialPositionX { get; set; }

	public bool Initialized { get; private set; }
	private Camera cam;
	private float[] preVelocity;
	private Vector3 lastCamPos;

	// Set up as soon as it exists: its list view registers items in the frame it is made.
	private void Awake()
	{
		Initialize();
	}

	public void Initialize()
	{
		// A second call returns here, so Awake plus an explicit call do not clear the item list or
		// search for the camera again.
		if (Initialized) {
			Debug.LogWarning("already initalized.");
			return;
		}
		Initialized = true;

		// The list is replaced here, so items must be added after Initialize has run.
		targetListViewItems = new List<TargetListViewItem>();

		// An object with the matching tag must exist at this point, since GetComponent is called
		// on the search result directly.
		switch (cameraType) {
		case CameraType.DialogDraggable:
			cam = GameObject.FindWithTag("DialogDraggableCamera").GetComponent<Camera>();
			break;
		case CameraType.Draggable:
			cam = GameObject.FindWithTag("DraggableCamera").GetComponent<Camera>();
			break;
		}

		if (Application.targetFrameRate == 60) {
			preVelocity = new float[PRE_VELOCITY_LENGTH_FOR_60_FPS];
		} else {
			preVelocity = new float[PRE_VELOCITY_LENGTH_FOR_30_FPS];
		}

		// Seeding the last position means the first LateUpdate sees no movement, so items stay in
		// None until the camera first moves.
		lastCamPos = cam.transform.position;
		RecalculateBounds();
	}

	//流石に子供にMonoBehaviour込のオブジェクトを乗っけたら処理が重くなりそうだったから、
	//対象のリストを作るのを呼び出し元に任せて、初期化の処理を外に切り出した。
	public void AddTargetListViewItem(SE9UIListViewItem item, TargetState state = TargetState.None)
	{
		targetListViewItems.Add(new TargetListViewItem
		{
			targetItem = item,
			targetState = state,
		});
	}

	private void LateUpdate()
	{
		if (!Initialized)
		{
			return;
		}
		if (targetListViewItems.Any())
		{
			Vector3 cacPos = cam.transform.position;
			Vector3 delta = cacPos - lastCamPos;
			float scrollDelta = delta.magnitude;
			if (scrollDelta > 0)
			{
				lastCamPos = cacPos;
				HandleOnCameraMoved(delta);
			}
			LastScrollDelta = scrollDelta;
		}
	}

	private void HandleOnCameraMoved(Vector3 delta)
	{
		RecalculateBounds();
		InvisibleListViewItems();
	}

	private void InvisibleListViewItems()
	{
		foreach (TargetListViewItem targetListViewItem in targetListViewItems)
		{
			if (IsVisibleOnMainCamera(targetListViewItem.targetItem.transform, 1000, true))
			{
				// None counts as either state, so an item's first evaluation always fires exactly
				// one of OnLoad or OnUnload.
				if (targetListViewItem.targetState == TargetState.None || targetListViewItem.targetState == TargetState.Invisible)
				{
					targetListViewItem.targetItem.OnLoad();
					targetListViewItem.targetState = TargetState.Visible;
				}
			}
			else
			{
				if (targetListViewItem.targetState == TargetState.None || targetListViewItem.targetState == TargetState.Visible)
				{
					targetListViewItem.targetItem.OnUnload();
					targetListViewItem.targetState = TargetState.Invisible;
				}
			}
		}
	}

	private void RecalculateBounds()
	{
		Vector3 localPosition = cam.transform.localPosition;
		// Integer division: with camera local x 500, width 1080 and InitialPositionX 100, left is
		// 500-540-100 = -140 and right is 940; an odd width 1081 also halves to 540.
		float winWidthHalf = Screen.width / 2;
		LeftLocalBoundX = localPosition.x - winWidthHalf - InitialPositionX;
		RightLocalBoundX = localPosition.x + winWidthHalf - InitialPositionX;
	}

	/// <summary>
	/// Both bounds are inclusive. With right bound 940 and margin 1000, x 1940 counts as visible
	/// and 1941 does not.
	/// </summary>
	public bool IsVisibleOnMainCamera(Transform trans, float margin = 0f, bool applyMarginInLocalSpace = true)
	{
		float targetLocalPositionX = trans.localPosition.x;
		float leftScreenBoundsLocalX = LeftLocalBoundX - margin;

		if (targetLocalPositionX < leftScreenBoundsLocalX)
		{
			return false;
		}
		float rightScreenBoundsLocalX = RightLocalBoundX + margin;
		if (targetLocalPositionX > rightScreenBoundsLocalX)
		{
			return false;
		}
		return true;
	}
}
