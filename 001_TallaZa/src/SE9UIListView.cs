using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// Scrolling list of SE9UIListViewItem entries; each entry is instantiated under the grid (or this
/// transform) and wired to the shared draggable camera so dragging any entry scrolls the list.
/// </summary>
public class SE9UIListView : MonoBehaviour
{
	public enum DraggableType
	{
		Draggable,
		DialogDraggable
	}
	
	public enum ScrollDirection
	{
		None 		= 0,
		Horizonal	= 1,
		Vertical	= 2,
		/// <summary>
		/// Both combines the Horizonal and Vertical bits, so CheckCanDrag treats it like any other
		/// value outside those two and always keeps dragging enabled.
		/// </summary>
		Both		= 1 | 2
	}
	
	public const string LIST_VIEW_ITEM_PREFAB_DIR = "UI/ListViewItem/";
	
	private const float BUFFER_FOR_DISTINGUISH_DRAGGABLE = 0.1f;
	
    public GameObject itemPrefab;
	[Tooltip("Root object that will be used for drag-limiting bounds. If this field is null, use root transform of listview.")]
    public Transform rootForScrollBounds;
    public Transform TopLeft;
    public Transform BottomRight;
    public UIGrid grid;
	
	
	public ScrollDirection scrollDirection = ScrollDirection.Both;
	
	public UIDragObject.DragEffect dragEffect = UIDragObject.DragEffect.MomentumAndSpring;
	
	private List<SE9UIListViewItem> cachedItems;
	
    protected Transform itemContainer;
	[NonSerialized]
    public UIDraggableCamera draggableCamera;
	
	public bool closesListViewOnPaused = true;
	
	private SE9UIListViewVisibilityNotifier visivilityNotifier;
	
	private Camera cam;
	private SE9MoveEventListener listener;
	
	public bool	checkedCanDrag;
	private Vector2		originDraggableCameraScale;
	
	#region --- Event Handling ---
	
	public delegate void OnSelectDelegate(SE9UIListViewItem item, Hashtable settings);
	private OnSelectDelegate onSelectImpl;
	public event OnSelectDelegate onSelect
	{
		add { onSelectImpl += value; }
		remove { onSelectImpl -= value; }
	}
	
	#endregion
	
	public SE9UIWindow ParentWindow { get; set; }
	
	protected virtual void Awake()
	{
		draggableCamera = GetDraggableLayer().GetDraggableCamera();
		
		cam = draggableCamera.gameObject.camera;
		listener = SE9MoveEventListener.Get(draggableCamera.gameObject);
		if(listener != null)
		{
			listener.onMoved += OnCameraMoved;
		}
		
		if(grid == null)
		{
			grid = GetComponent<UIGrid>();
		}
		
		if(grid == null)
		{
			itemContainer = transform;
		}
		else
		{
			itemContainer = grid.transform;
		}
		
		visivilityNotifier = gameObject.GetComponent<SE9UIListViewVisibilityNotifier>();
		
	}
	
	protected virtual void Start ()
	{
		if (draggableCamera != null)
		{		
			if (rootForScrollBounds == null)
			{
				rootForScrollBounds = transform;
			}
			draggableCamera.rootForBounds = rootForScrollBounds;
			draggableCamera.dragEffect = dragEffect;
		}
	}
	
	protected virtual void Update()
	{
		if (!checkedCanDrag)
		{
			// The camera's scale is captured once on the first frame, before CheckCanDrag may zero
			// it; every later check restores this value when dragging is needed again.
			originDraggableCameraScale = draggableCamera.scale;
			 
			CheckCanDrag();
			checkedCanDrag = true;
		}		
	}
	
	/// <summary>
	/// If view area size is larger than all items which contained in list view, 
	/// view cannot be drag for list not needing drag at all.
	/// </summary>

	public void CheckCanDrag()
	{
		if (scrollDirection == ScrollDirection.None)
		{
			return;
		}
		
		if (this is LSPremiumGachaSeriesListView || this is LSPremiumGachaListView)
		{
			//premium gach list setting has been changed by button.
			//So it is not needed to check.
			return;
		}
		
		var targetTransform = draggableCamera.rootForBounds;
		
		if (targetTransform == null)
		{
			return;
		}
		
		bool set0 = false;
		// Content size comes from all widgets under rootForBounds, compared against the camera's
		// full visible extent (orthographic size is half the height, so it is doubled).
		var b = NGUIMath.CalculateAbsoluteWidgetBounds(targetTransform);
		switch(scrollDirection)
		{
		case ScrollDirection.Vertical:
			float h = cam.orthographicSize * 2;
			if (h < b.size.y) //higher
			{
				set0 = true;
			}
			break;
		case ScrollDirection.Horizonal:
			// Width is height times aspect, e.g. orthographic size 1 at aspect 1.5 gives a visible
			// width of 3.
			float w = cam.orthographicSize * 2 * cam.aspect;
			if (w < b.size.x) //wider
			{
				set0 = true;
			}
			break;
		default:
			set0 = true;
			break;
		}
		if (set0)
		{
			draggableCamera.scale = originDraggableCameraScale;
		}
		else
		{
			// A zero drag scale stops the camera from moving while the content fits on screen.
			draggableCamera.scale.x = 0;
			draggableCamera.scale.y = 0;
		}			
	}
	
	private void OnCameraMoved(GameObject sender, Vector3 delta)
	{
		OnListViewScroll(CalcCameraRectInWorld(), delta);
	}
	
	public virtual DraggableType GetDraggableType()
    {
	    return DraggableType.Draggable;			
    }

	public virtual void Select(SE9UIListViewItem item, Hashtable settings)
	{
		if(onSelectImpl != null) onSelectImpl(item, settings);
	}
	
	public void LoadListViewItem(String prefabName)
	{
        itemPrefab = Resources.Load(LIST_VIEW_ITEM_PREFAB_DIR + prefabName) as GameObject;
	}
	
	/// <summary>
	/// listViewItems in ListView.
	/// </summary>
	public List<SE9UIListViewItem> Items
	{
		get 
		{ 
			if (cachedItems == null)
			{
				cachedItems = new List<SE9UIListViewItem>();
			}
			return cachedItems; 
		}
		protected set{ cachedItems = value;}
	}
	
	/// <summary>
	/// return specified index item in List.
	/// </summary>
	public SE9UIListViewItem this[int index]
	{
		get
		{
			if(Items.Count == 0) return null;
			if (index < 0)
			{
				// Negative indices count from the end, so -1 is the last item; anything further
				// back clamps to 0 and indices past the end clamp to the last item.
				index = (Items.Count + index >= 0) ? Items.Count + index : 0;
			}
			else if (index >= Items.Count)
			{
				index = (Items.Count - 1);
			}
			return Items[index];
		}
	}

	public Hashtable DeleteItem(int index, bool autoReposition = true)
	{
    	return DeleteItem(this[index], autoReposition);
	}

	public Hashtable DeleteItem(Func<SE9UIListViewItem, bool> cond, bool autoReposition = true)
	{
		foreach(SE9UIListViewItem item in Items)
		{
			if(cond(item))
				return DeleteItem(item, autoReposition);
		}
		return null;
	}
	
	
	protected virtual string formatedIndex(int idx)
	{
		return String.Format("{0:0000000}", idx);
	}
	
	public virtual void DeleteAllItems()
	{
		if (Items != null)
		{
            // Walks backwards because each DeleteItem removes from Items; repositioning is skipped
            // per item and done once afterwards.
            for(int i = Items.Count - 1 ; i >= 0 ; --i)
             {
                DeleteItem(Items[i], false);
             }			
		}
		
		Reposition();
	}

	public virtual Hashtable DeleteItem(SE9UIListViewItem item, bool autoReposition = true)
	{	
		if(item == null || item.gameObject == null)
			return null;
		
		Hashtable hashtable = item.Settings;
		
		Items.Remove(item);
		// Destroy is deferred to the end of the frame, so the removed entry still exists until
		// then; repositioning is delayed by Invoke so the grid does not lay out the dying entry.
		Destroy(item.gameObject);
		item = null;
	    draggableCamera.Press(true);
		
		if(autoReposition)
			Invoke("RepositionWithCheckCanDrag", 0.01f);
		
		return hashtable;
	}
	
	/// <summary>
	/// Rearrangement added by calling Reposition() , and check bounds of camera
	/// </summary>

	private void RepositionWithCheckCanDrag()
	{
		Reposition();
		draggableCamera.ConstrainToBounds(true);
		// CheckCanDrag runs later again so the bounds it measures reflect the new layout after
		// repositioning and camera constraining.
		Invoke("CheckCanDrag", 0.30f) ;
	}
	
	/// <summary>
	/// add ListViewItem to the position which was specified to index value.
	/// </summary>
	public void InsertItem(int index, Hashtable settings, bool autoReposition = true)
	{
		SE9UIListViewItem item = AddItem(settings, true);
		// AddItem has already appended the item, so it is taken off the end before being placed
		// at the requested index.
		Items.RemoveAt(Items.Count - 1);
		Items.Insert(index, item);
		
		//reset objectName by position
		for (int i = 0 ; i < Items.Count ; ++i)
		{
			// Names are zero-padded indices, e.g. 12 becomes "0000012", so the sorted grid orders
			// entries by their list position.
			Items[i].transform.name = formatedIndex(i);
		}
		
		if(autoReposition)
			Reposition();
	}

	/// <summary>
	/// Add items which made from hashtable specified.
	/// </summary>
	public virtual void AddItems(List<Hashtable> settings, bool autoReposition = true)
	{
		foreach(Hashtable setting in settings)
			AddItem(setting, false, itemPrefab);
		
		if(autoReposition)
			Reposition();
	}

	/// <summary>
	/// Instantiate specified prefab and  added to list view with settings.
	/// </summary>
	public virtual SE9UIListViewItem AddItemWithSpecifiedPrefab(string itemPrefabName, Hashtable settings = null, bool autoReposition = true)
	{
		GameObject itemPrefab = null;
		if(!string.IsNullOrEmpty(itemPrefabName))
		itemPrefab = Resources.Load(LIST_VIEW_ITEM_PREFAB_DIR + itemPrefabName) as GameObject;
		
		return AddItemWithSpecifiedPrefab(itemPrefab, settings, autoReposition);
	}

	public virtual SE9UIListViewItem AddItemWithSpecifiedPrefab(GameObject itemPrefab, Hashtable settings = null, bool autoReposition = true)
	{
		return AddItem(settings, true, itemPrefab);
	}

	public virtual SE9UIListViewItem AddItem(Hashtable settings = null, bool autoReposition = true, GameObject itemPrefab = null)
	{
		if(itemPrefab == null)
			itemPrefab = this.itemPrefab;
		GameObject item = Instantiate(itemPrefab) as GameObject;
		// The new item is named after the current count, placing it last when the grid sorts by
		// name.
		item.transform.name = formatedIndex(Items.Count);
		
		item.transform.parent = itemContainer;
		// The z of -1 places the entry in front of the container; the grid overwrites x and y on
		// Reposition.
		item.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
		item.transform.localScale = Vector3.one;
		
		SE9UIListViewItem listViewItem = item.GetComponent<SE9UIListViewItem>();
		listViewItem.listView = this;
		listViewItem.Settings = settings;

		UIDragCamera dragCamera = item.GetComponent<UIDragCamera>();
		if (dragCamera == null)
		{
			dragCamera = item.AddComponent<UIDragCamera>();
		}
		
		dragCamera.draggableCamera = draggableCamera;
		
		Items.Add(listViewItem);
		
		if(autoReposition)
			Reposition();

		return listViewItem;
	}
	
	public virtual void Reposition()
	{
		Reposition(true);
	}
	
	public virtual void Reposition(bool forceSort)
	{
        if (grid != null)
        {
            if (forceSort)
			{
				// Setting sorted makes the grid order children by name, which follows the padded
				// index names.
				grid.sorted = true;
			}
			
			// Update item visibility
			if (visivilityNotifier != null)
			{
				// Visibility is updated before the grid lays out, so it is based on indices rather
				// than the new positions.
				visivilityNotifier.NotifyItemsToComeIntoView();
			}
			// Re-position items
            grid.Reposition();
        }
	}
	
	/// <summary>
	/// When use this function, not to make list size bigger by setting 
	/// 10 for first argument,for example.
	/// </summary>
	/// <param name="item">Item.</param>
	/// <param name="numOfItemsShowedInView">Number of items showed in view.</param>
	public void RepositionCameraIfNeed(SE9UIListViewItem item, int numOfItemsShowedInView = 4)
	{
		if (item == null || item.gameObject == null)
		{
			return;
		}
		
		int index = Items.FindIndex(
			delegate(SE9UIListViewItem obj)
			{
				// Items are matched by object name, which is their padded index, so two entries
				// with the same name resolve to the first one.
				return obj.gameObject.name == item.gameObject.name;
			});

		
		// The camera only steps forward by one cell when the list has at least as many items as
		// fit in view and the item lies among the last numOfItemsShowedInView entries.
		if (numOfItemsShowedInView - 1 < Items.Count && Items.Count - numOfItemsShowedInView < index + 1)
		{
			switch (scrollDirection)
			{
			case ScrollDirection.Vertical:
				draggableCamera.transform.localPosition += new Vector3(0, grid.cellHeight, 0);
				break;
			case ScrollDirection.Horizonal:
				draggableCamera.transform.localPosition += new Vector3(-grid.cellWidth, 0, 0);
				break;
			default: return;
			}					
		}	                
	}
	
	/// <summary>
	/// Get a SE9UILayer of draggable view that contains list view.
	/// </summary>
	/// <returns>The draggable layer.</returns>
	public SE9UILayer GetDraggableLayer()
    {
	    SE9UILayer draggableLayer;
	    switch(GetDraggableType())
	    {
		    case DraggableType.DialogDraggable:
			    draggableLayer = SE9UIManager.Instance.DialogDraggableLayer;
			    break;
		    case DraggableType.Draggable:
		    default:
			    draggableLayer = SE9UIManager.Instance.DraggableLayer;
			    break;
	    }		
	    return draggableLayer;
    }
	
	/// <summary>
	/// Raises the list view scroll event. Override this function to receive list view scroll event.
	/// </summary>
	/// <param name='viewRectInWorld'>
	/// View rect in the world coordinate.
	/// </param>
	/// <param name='delta'>
	/// Delta of the camera position.
	/// </param>
	protected virtual void OnListViewScroll(Rect viewRectInWorld, Vector3 delta)
	{
		//override me
	}
	
	public Rect CalcCameraRectInWorld()
	{
		Camera rootCam = draggableCamera.camera;

		float viewHeight = rootCam.orthographicSize;
		float viewWidth = viewHeight * rootCam.aspect;
		float centerX, centerY;
		Vector3 _v3 =rootCam.transform.position;{
		centerX = _v3.x;
		centerY = rootCam.transform.position.y;}

		// The rect spans twice the half-extents around the camera centre, e.g. size 1, aspect 1.5,
		// centre (0,0) gives x -1.5 to 1.5 and y -1 to 1.
		return new Rect(centerX - viewWidth, centerY - viewHeight, viewWidth * 2, viewHeight * 2);
	}
	
	protected virtual void OnDestroy()
	{
		if(listener != null)
		{
			// Unsubscribing stops the camera's listener from calling back into a destroyed list.
			listener.onMoved -= OnCameraMoved;
		}
	}
}
