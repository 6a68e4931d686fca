/*
 * Tracks which list items fall inside the draggable camera's view along the grid's single axis and
 * sends each item OnItemCameIntoView or OnItemWentOutOfView when that changes. Awake finds the
 * list view and grid on the same object and subscribes to the camera's move event. Start converts
 * the grid origin and cell size to world space. After that, every camera move or list reposition
 * recomputes the visible index range. The previous range is kept so that only items whose state
 * changed get a message, and items outside the range can also be deactivated.
 */
using UnityEngine;

public class SE9UIListViewVisibilityNotifier : MonoBehaviour 
{
	protected SE9UIListView listView;
	protected UIGrid grid;

	protected float viewBeginPos; // In world space
	protected float cellWidth;
	
	public int numLookAhead = 3;
	public bool inactivateInvisibleItems = false;
	
	protected int visibleMinIdx;
	/// <summary>
	/// Starting at -1 makes the first previous range empty, so the first pass notifies every
	/// visible item as coming into view.
	/// </summary>
	protected int visibleMaxIdx = -1;
	
	protected bool started = false;
	
	private SE9MoveEventListener listener;
	
	protected virtual void Awake ()
	{
		listView = GetComponent<SE9UIListView>();
		grid = GetComponent<UIGrid>();
		
		CheckConfigDependencies();
		
		SE9UILayer draggableLayer = listView.GetDraggableLayer();
		UIDraggableCamera draggableCam = draggableLayer.GetDraggableCamera();
		
		listener = SE9MoveEventListener.Get(draggableCam.gameObject);
		if(listener != null)
		{
			listener.onMoved += OnCameraMoved;
		}
		
	}
	
	protected virtual void Start ()
	{
		started = true;
		
		float gridPosBase;
		if(grid.arrangement == UIGrid.Arrangement.Horizontal)
		{
			gridPosBase = transform.localPosition.x + grid.offsetX;
		}
		else
		{
			gridPosBase = transform.localPosition.y + grid.offsetY;
		}
		// Position in World Space
		if(grid.arrangement == UIGrid.Arrangement.Horizontal)
		{
			// gridPosBase is local, so it is scaled by lossyScale and shifted by the world
			// position to get the world coordinate where the first cell begins.
			viewBeginPos = gridPosBase * transform.lossyScale.x + transform.position.x;
		}
		else
		{
			viewBeginPos = gridPosBase * transform.lossyScale.y + transform.position.y;
		}
		
		if(grid.arrangement == UIGrid.Arrangement.Horizontal)
		{
			cellWidth = grid.cellWidth * transform.lossyScale.x;
		}
		else
		{
			cellWidth = grid.cellHeight * transform.lossyScale.y;
		}
		NotifyItemsToComeIntoView();
	}
	
	protected virtual void CheckConfigDependencies()
	{
		if(transform.rotation != Quaternion.identity)
		{
			// The index math works along one axis only, so rotation and multi-line grids are reset
			// instead of supported.
			SE9Logger.LogWarning("\"NotifyItemsToComeIntoView\" does not support rotated view.", null);
			transform.rotation = Quaternion.identity;
		}
		else if (grid.maxPerLine > 0)
		{
			SE9Logger.LogWarning("\"NotifyItemsToComeIntoView\" does not support multi-line grid.", null);
			grid.maxPerLine = 0;
		}
		
		// Deactivating items keeps cell positions only if the grid lays out inactive cells, so the
		// option is turned off otherwise.
		if(inactivateInvisibleItems && grid.hideInactive)
		{
			SE9Logger.LogWarning("\"InactivateInvisibleItems\" requres UIGrid to show inactive cells.", null);
			inactivateInvisibleItems = false;
		}
	}
	
	private void OnCameraMoved(GameObject sender, Vector3 delta)
	{
		NotifyItemsToComeIntoView();
	}
	
	/// <summary>
	/// Calculate visibility, and notify items to visible or invisible.
	/// </summary>
	public virtual void NotifyItemsToComeIntoView()
	{
		NotifyItemsToComeIntoView(listView.CalcCameraRectInWorld());
	}

	/// <summary>
	/// Calculate visibility, and notify items to visible or invisible.
	/// Override me if you prepare a custom UIGrid.
	/// </summary>
	protected virtual void NotifyItemsToComeIntoView(Rect viewRectInWorld)
	{
		// Calculate visible items
		float itembegin, itemend;
		
		if(grid.arrangement == UIGrid.Arrangement.Horizontal)
		{
			itembegin = viewRectInWorld.xMin - viewBeginPos;
			itemend = viewRectInWorld.xMax - viewBeginPos;
		}
		else
		{
			// Vertical grids grow downward, so offsets are measured from viewBeginPos down to the
			// view's top and bottom edges.
			itembegin = viewBeginPos - viewRectInWorld.yMax;
			itemend = viewBeginPos - viewRectInWorld.yMin;
		}
		
		// Example: with cellWidth 100, itembegin 250 and itemend 420, the indices are 2 to 4; with
		// numLookAhead 3 this becomes 0 (clamped from -1) to 7.
		int viewIdxBegin = Mathf.FloorToInt(itembegin / cellWidth);
		int viewIdxEnd = Mathf.FloorToInt(itemend / cellWidth);
		
		if(grid.arrangement == UIGrid.Arrangement.Horizontal)
		{
			viewIdxEnd += numLookAhead;
			viewIdxBegin -= numLookAhead;
		}
		else
		{
			viewIdxEnd += numLookAhead;
			viewIdxBegin -= numLookAhead;
		}
		
		// Calculate range
		viewIdxBegin = Mathf.Max(0, viewIdxBegin);
		// With an empty list the end becomes -1, so no item is notified as coming into view.
		viewIdxEnd = Mathf.Min(listView.Items.Count - 1, viewIdxEnd);	
		
		if(inactivateInvisibleItems)
		{
			// Out of visible item always set inactive
			for(int i=0; i<listView.Items.Count; i++)
			{
				if(listView.Items[i] != null)
				{
					bool shouldBeActive = viewIdxBegin <= i && !(i > viewIdxEnd);
					listView.Items[i].gameObject.SetActive(shouldBeActive);
				}
			}
		}
		
		// Detect changed state
		for(int i=visibleMinIdx; i<=visibleMaxIdx; i++)
		{
			if(i < viewIdxBegin || i > viewIdxEnd)
			{
				// Items may have been deleted since the previous range was stored, so indices past
				// the current count are skipped.
				if(i < listView.Items.Count && listView.Items[i] != null)
				{
					listView.Items[i].SendMessage("OnItemWentOutOfView",SendMessageOptions.DontRequireReceiver);
				}
			}
 		}
		
		for(int i=viewIdxBegin; i<=viewIdxEnd; i++)
		{
			if(i < visibleMinIdx || i > visibleMaxIdx)
			{
				if(listView.Items[i] != null)
				{
					listView.Items[i].SendMessage("OnItemCameIntoView",SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		
		// The saved range is the baseline for the next call's change detection.
		visibleMinIdx = viewIdxBegin;
		visibleMaxIdx = viewIdxEnd;
	}
	
	protected virtual void OnDestroy()
	{
		if(listener != null)
		{
			listener.onMoved -= OnCameraMoved;
		}	
	}
}
