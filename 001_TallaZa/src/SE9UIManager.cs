/*
 * Coordinates the UI for one scene: it stacks layer cameras by depth and tracks which windows are
 * shown, queued or cached, plus the open list views. Windows marked showInStack go on a stack
 * whose top decides whether a new window may appear. Other shown windows go in a side list. A
 * window that cannot appear yet is queued as stock and retried whenever the top window closes. All
 * tracking is static and shared, while layer lookups go through the instance set in Awake, so that
 * must run before any call that reaches Instance.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SE9UIManager : MonoBehaviour {
	public const string LAYER_NAME_BACKGROUND = "Background";
	public const string LAYER_NAME_PANEL = "Panel";
	public const string LAYER_NAME_DRAGGABLE = "Draggable";
	public const string LAYER_NAME_DIALOG = "Dialog";
	public const string LAYER_NAME_DIALOG_DRAGGABLE = "DialogDraggable";
	public const string LAYER_NAME_OVERLAP = "Overlap";

	/// <summary>
	/// Camera depth offset: the layer at index i in Layers gets depth 10 + i + 1, so later layers
	/// draw over earlier ones.
	/// </summary>
	private const int BASE_CAMERA_DEPTH_ID = 10;

	private static SE9UIManager instance = null;

	public SE9UILayer[] Layers = null;
	public SE9UILayer BackgroundLayer { get; protected set; }
	public SE9UILayer PanelLayer { get; protected set; }
	public SE9UILayer DraggableLayer { get; protected set; }
	public SE9UILayer DialogLayer { get; protected set; }
	public SE9UILayer DialogDraggableLayer { get; protected set; }
	public SE9UILayer OverlapLayer { get; protected set; }

	private static Stack<SE9UIWindow> windowsStack = new Stack<SE9UIWindow>();
	private static List<SE9UIWindow> windowsOutOfStack = new List<SE9UIWindow>();
	/// <summary>
	/// Windows that were refused when shown; ShowStockWindow retries them in first-in, first-out
	/// order after the current window closes.
	/// </summary>
	private static Queue<SE9UIWindow> stockWindows = new Queue<SE9UIWindow>();
	private static List<SE9UIListView> listviewList = new List<SE9UIListView>();
	private static SE9UIListView currentListview = null;

	/// <summary>
	/// Windows kept alive after closing so CreateWindow can reuse them; HideWindow destroys only
	/// windows that are not in this list.
	/// </summary>
	private static List<UnityEngine.Object> cachedObject = new List<UnityEngine.Object>();
	/// <summary>
	/// Cache cap; with 0 or less, AddCachedObject never evicts and the cache grows without limit.
	/// </summary>
	public int MaxCachedObjectCount = 50;

	public static int StackWindowSCount { get { return windowsStack.Count; } }
	public static IEnumerable<SE9UIWindow> AllWindows { get { return windowsStack.Concat(windowsOutOfStack); } }

	public static SE9UIManager Instance {
		get { return instance; }
	}

	public static SE9UIWindow CurrentWindow {
		get { return 0 >= StackWindowSCount ? null : windowsStack.Peek(); }
	}
	/// <summary>
	/// Takes the top window off the stack without hiding it, changing its layer count or raising
	/// any event.
	/// </summary>
	public static SE9UIWindow CurrentWindowWithPop {
		get { return 0 >= StackWindowSCount ? null : windowsStack.Pop(); }
	}

	public static SE9UIListView CurrentListview {
		get { return currentListview; }
	}

	public static Vector3 DraggableCameraPosition {
		get { return Instance.DraggableLayer.camera.transform.localPosition; }
		set { Instance.DraggableLayer.camera.transform.localPosition = value; }
	}

	public static bool AreAnyWindowsShown { get { return AllWindows.Any(); } }

	/// <summary>
	/// Clears subscribers and replaces every collection, but destroys or hides no window objects
	/// and leaves currentListview and layer counts as they are.
	/// </summary>
	public static void Reset()
	{
		OnWindowOpened = null;
		OnWindowCreated = null;
		OnWindowClosed = null;
		OnListViewOpened = null;
		OnListViewClosed = null;
		windowsStack = new Stack<SE9UIWindow>();
		windowsOutOfStack = new List<SE9UIWindow>();
		stockWindows = new Queue<SE9UIWindow>();
		listviewList = new List<SE9UIListView>();
		cachedObject = new List<UnityEngine.Object>();
	}

	public delegate void OnWindowCreatedDelegate(SE9UIWindow windo, bool cachedWindowUsed);
	public static event Action<SE9UIWindow> OnWindowOpened;
	public static event OnWindowCreatedDelegate OnWindowCreated;
	public static event Action<SE9UIWindow> OnWindowClosed;
	public static event Action<SE9UIListView> OnListViewOpened;
	public static event Action<SE9UIListView> OnListViewClosed;

	/// <summary>
	/// Filter installed before Awake; it is chained in front of this class's filter and put back in
	/// OnDestroy.
	/// </summary>
	private FingerGestures.GlobalTouchFilterDelegate originalGlobalTouchFilter;

	private void Awake()
	{
		instance = this;
		BackgroundLayer = GetLayerByName(LAYER_NAME_BACKGROUND);
		PanelLayer = GetLayerByName(LAYER_NAME_PANEL);
		DraggableLayer = GetLayerByName(LAYER_NAME_DRAGGABLE);
		DialogLayer = GetLayerByName(LAYER_NAME_DIALOG);
		DialogDraggableLayer = GetLayerByName(LAYER_NAME_DIALOG_DRAGGABLE);
		OverlapLayer = GetLayerByName(LAYER_NAME_OVERLAP);

		originalGlobalTouchFilter = FingerGestures.GlobalTouchFilter;
		// A touch passes only if the earlier filter (when present) accepts it and
		// FilterFingerGestureEvents does too; a rejection by the earlier filter skips the second
		// check.
		FingerGestures.GlobalTouchFilter = (fingerIndex, position) => {
			return ((originalGlobalTouchFilter == null || originalGlobalTouchFilter(fingerIndex, position)) ? FilterFingerGestureEvents(fingerIndex, position) : false);
		};
	}

	private void OnDestroy ()
	{
		if(FingerGestures.Instance != null)
		{
			FingerGestures.GlobalTouchFilter = originalGlobalTouchFilter;
		}
	}

	private void OnApplicationPause(bool paused)
	{
		// On pause in a player scene outside a purchase, queued windows are reset and dropped,
		// then flagged windows and list views are closed.
		if(paused && LSGameManager.IsPlayerScene && ! LSPurchaseManager.isPurchasing)
		{
			foreach(var window in stockWindows) {
				window.Reset();
			}
			stockWindows.Clear();

			// Iterates a snapshot, because AllWindows is a lazy concatenation of the live
			// collections.
			foreach(var window in AllWindows.ToArray()) {
				if(window.closesWindowOnPaused){
					window.Close();
				}
			}

			// Walks a copy because DismissListview removes the entry from listviewList.
			foreach(var listview in listviewList.ToArray())
			{
				if(listview.closesListViewOnPaused)
				{
					DismissListview(listview);
				}
			}
		}
	}

	/// <summary>
	/// The list order fixes each layer's depth and z offset; names matching no constant stay in
	/// Layers without a property, and a repeated name leaves the later layer in the property.
	/// </summary>
	public void SetLayers(List<SE9UILayer> layers)
	{
		Layers = layers.ToArray();
		
		for(int i = 0; i < Layers.Length; i++)
		{
			switch(Layers[i].name)
			{
			case LAYER_NAME_BACKGROUND:
				BackgroundLayer = Layers[i];
				break;
			case LAYER_NAME_PANEL:
				PanelLayer = Layers[i];
				break;
			case LAYER_NAME_DRAGGABLE:
				DraggableLayer = Layers[i];
				break;
			case LAYER_NAME_DIALOG:
				DialogLayer = Layers[i];
				break;
			case LAYER_NAME_DIALOG_DRAGGABLE:
				DialogDraggableLayer = Layers[i];
				break;
			case LAYER_NAME_OVERLAP:
				OverlapLayer = Layers[i];
				break;
			}
		}

		RepositionLayers();
	}

	public void RepositionLayers()
	{
		foreach(var layer in Layers) {
			RepositionLayers(layer);
		}
	}

	/// <summary>
	/// Depth comes from the layer's index, and z offset from the sizes summed up to and including
	/// it; e.g. sizes 10, 20, 5 give the second layer camera depth 12, layer z -30, camera z -20
	/// and far clip 20.
	/// </summary>
	public void RepositionLayers(SE9UILayer layer)
	{
		// Turned off so the spring does not pull the layer away from the position set below.
		if(layer.GetSpringPosition() != null) {
			layer.GetSpringPosition().enabled = false;
		}

		var depthDirectionID = 1;
		var positionID = 0;
		for(int i = 0; i < Layers.Length; i++)
		{
			positionID += Layers[i].size;
			if(Layers[i] == layer){
				depthDirectionID = i + 1;
				break;
			}
		}

		layer.camera.orthographicSize = 1f;
		layer.camera.orthographic = true;
		layer.camera.nearClipPlane = -1f;
		layer.camera.farClipPlane = layer.size;
		// Clearing only depth keeps lower layers' pixels visible beneath this one.
		layer.camera.clearFlags = CameraClearFlags.Depth;
		layer.camera.depth = BASE_CAMERA_DEPTH_ID + depthDirectionID;
		layer.camera.transform.localPosition = new Vector3(0, 0, -layer.size);
		layer.gameObject.transform.localPosition = new Vector3(0, 0, -positionID);

		// The camera renders, and later receives events for, only this layer's Unity layer.
		layer.camera.gameObject.layer = layer.gameObject.layer;
		layer.camera.cullingMask = 1 << layer.gameObject.layer;
	}

	/// <summary>
	/// An empty title adds no "Title" key to the settings.
	/// </summary>
	public static T CreateWindow<T>(string title = "", bool useCacheIfPossible = true) where T : SE9UIWindow
	{
		Hashtable settings = new Hashtable();
		if(title != string.Empty)
		{
			settings.Add("Title", title);
		}

		return CreateWindow <T>(settings, useCacheIfPossible);
	}
	
	/// <summary>
	/// A top window is hidden and stock is retried; a stacked window below the top has the top
	/// closed repeatedly until it becomes the top; anything else is hidden directly with no stock
	/// retry. The recursion ends only when each top's Close takes it off the stack. OnWindowClosed
	/// fires once per call, recursive calls included.
	/// </summary>
	public static void CloseWindow(SE9UIWindow window, bool withTopperWindow = true, bool afterDeactive = false)
	{
		if(window == CurrentWindow)
		{
			HideWindow(window, afterDeactive);
			ShowStockWindow();
		}
		else if(windowsStack.Contains(window) && withTopperWindow != false)
		{
			windowsStack.Peek().Close();
			CloseWindow(window, withTopperWindow, false);
		}
		else
		{
			HideWindow(window);
		}

		if(OnWindowClosed != null) {
			OnWindowClosed(window);
		}
	}
	
	/// <summary>
	/// Matches subclasses of T too, and closes from a snapshot.
	/// </summary>
	public static void CloseWindow<T>() where T : SE9UIWindow
	{
		foreach(var window in AllWindows.ToArray())
		{
			if(window is T) {
				window.Close();
			}
		}
	}

	/// <summary>
	/// Puts the window at the head of the queue so it is retried first; a window already queued
	/// ends up there twice.
	/// </summary>
	public static void InterruptStockWindow(SE9UIWindow window)
	{
		var stock = new Queue<SE9UIWindow>();
		stock.Enqueue(window);
		while(stockWindows.Count > 0) {
			stock.Enqueue(stockWindows.Dequeue());
		}
		stockWindows = stock;
	}

	public static void RemoveFromStockWindows<T>() where T : SE9UIWindow
	{
		foreach(var window in stockWindows.ToArray())
		{
			if(window is T) {
				RemoveFromStockWindows(window);
			}
		}
	}

	/// <summary>
	/// Rebuilds the queue without the window, then resets the window even if it was not queued.
	/// </summary>
	public static void RemoveFromStockWindows(SE9UIWindow window)
	{
		stockWindows = new Queue<SE9UIWindow>(from w in stockWindows where w != window select w);
		window.Reset();
	}

	/// <summary>
	/// One pass through the queue. A window whose layer order does not exceed the current top's is
	/// kept; others are tried with stocking off, which stops ShowWindow from putting them back into
	/// the queue being drained. CurrentWindow is re-read each turn, so a window shown here raises
	/// the bar for the rest. Kept windows retain their order.
	/// </summary>
	private static void ShowStockWindow()
	{
		var interuptedStockWindows = new Queue<SE9UIWindow>();
		while(0 < stockWindows.Count)
		{
			var currentWindow = CurrentWindow;
			var window = stockWindows.Dequeue();
			if(currentWindow != null)
			{
				var currentLayer = currentWindow.GetLayer();
				var stockLayer = window.GetLayer();
				if(stockLayer.order <= currentLayer.order) {
					interuptedStockWindows.Enqueue(window);
					continue;
				}
			}
			if(! ShowWindow(window, false, false)) {
				interuptedStockWindows.Enqueue(window);
			}
		}
		stockWindows = interuptedStockWindows;
	}

	/// <summary>
	/// Removes the window from any stack position and keeps the others in order: ToArray lists top
	/// first, so pushing from the end rebuilds it, e.g. top C,B,A minus B gives A then C pushed, C
	/// on top.
	/// </summary>
	private static SE9UIWindow WindowPopOrGet(SE9UIWindow window)
	{
		SE9UIWindow res = null;
		if(window == CurrentWindow)
		{
			res = windowsStack.Pop();
		}
		else
		{
			var tmp = windowsStack.ToArray();
			windowsStack.Clear();
			for(int i = tmp.Length-1; 0 <= i; i--) {
				if(tmp[i] != window) {
					windowsStack.Push(tmp[i]);
				}
			}
			res = window;
		}
		return res;
	}

	/// <summary>
	/// Removes the window from whichever collection holds it and lowers its layer count, not below
	/// zero. With afterDeactive the caller handles deactivation. Uncached windows are destroyed
	/// with their parent, the anchor CreateWindow gave them.
	/// </summary>
	private static void HideWindow(SE9UIWindow window, bool afterDeactive = false)
	{
		if(window == null) return;

		if(windowsStack.Contains(window)) {
			window = WindowPopOrGet(window);
		} else {
			windowsOutOfStack.Remove(window);
		}

		var layer = window.GetLayer();
		if(0 < layer.count) {
			layer.count--;
		}

		if(! afterDeactive) {
			window.gameObject.SetActive(false);
		}
	
		if(! cachedObject.Contains(window)) {
			if(window.transform.parent != null) {
				Destroy(window.transform.parent.gameObject);
			}
			Destroy(window.gameObject);
		}
	}

	/// <summary>
	/// With an empty stack the window is null, which equals CurrentWindow, so HideWindow returns
	/// early, stock is still retried and OnWindowClosed gets null.
	/// </summary>
	public static void CloseCurrentWindow()
	{
		var window = CurrentWindow;
		CloseWindow(window, true, false);
	}

	/// <summary>
	/// Clearing stock first leaves no queued window waiting to be shown by the closes that follow.
	/// </summary>
	public static void DismissAllWindow(bool removeStockWindows = false)
	{
		if(removeStockWindows)
		{
			foreach(var window in stockWindows) {
				window.Reset();
			}
			stockWindows.Clear();
		}

		foreach(var window in AllWindows.ToArray()) {
			window.Close();
		}
	}

	/// <summary>
	/// The count is read once and index 0 is taken each time, since every DismissListview call
	/// removes that entry.
	/// </summary>
	public static void DismissAllListView() {
		for(int i = 0, size = listviewList.Count; i < size; i++)
		{
			var listview = listviewList[0];
			DismissListview(listview);
		}
	}

	/// <summary>
	/// First layer with that name, or null; needs Instance and its Layers already set.
	/// </summary>
	public static SE9UILayer GetLayerByName(string name)
	{
		foreach(var layer in Instance.Layers)
		{
			if(layer.name == name) {
				return layer;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns false when the layer is full or a duplicate type is found, and true both when shown
	/// and when queued as stock. The duplicate check uses the exact runtime type and covers the
	/// stack and stock, not the side list. If the top window is marked forceClose, the check runs
	/// as if it were gone, and it is closed only when that check passes.
	/// </summary>
	public static bool ShowWindow(SE9UIWindow window, bool cancelIfSameTypeWindowShown = false, bool allowStock = true)
	{
		var layer = window.GetLayer();
		if(! window.Shown && layer.size <= layer.count) {
			return false;
		}

		// 同じタイプのウィンドウが表示されている場合は出さない
		if(cancelIfSameTypeWindowShown || ! window.AllowsDuplicates) {
			var windowType = window.GetType();
			foreach(var w in windowsStack.Concat(stockWindows)) {
				if(w.GetType().Equals(windowType)) {
					return false;
				}
			}
		}

		var currentWindow = CurrentWindow;
		var canShowWindow = true;
		if(window.showInStack && currentWindow != null)
		{
			if(currentWindow.forceClose)
			{
				canShowWindow = CanShowWindowIfCurrentWindowClosed(window);
				if(canShowWindow) {
					currentWindow.Close();
				}
			}
			else
			{
				canShowWindow = CanShowWindow(window);
			}
		}

		// Queued once; true here means accepted, not shown.
		if(! canShowWindow) {
			if(allowStock)
			{
				if(! stockWindows.Contains(window)) {
					stockWindows.Enqueue(window);
				}
				return true;
			}
			else
			{
				return false;
			}
		}

		// Placement reads the count before the increment, so on a layer of size 5 the first window
		// sits at z 4 and the second at z 3, nearer the camera.
		ShowWindowCommon(window);
		if(window.showInStack) {
			windowsStack.Push(window);
		} else {
			windowsOutOfStack.Add(window);
		}
		layer.count++;	
		if(OnWindowOpened != null) {
			OnWindowOpened(window);
		}
		return true;
	}

	/// <summary>
	/// Places and activates the window without tracking it, changing the count or raising
	/// OnWindowOpened, so it takes the layer's next free z slot.
	/// </summary>
	public static void ShowChildWindow(SE9UIWindow window)
	{
		ShowWindowCommon(window);
	}

	private static void ShowWindowCommon(SE9UIWindow window)
	{
		var layer = window.GetLayer();
		var gameObj = window.gameObject;
		var prevPos = gameObj.transform.localPosition;
		// Divides by the layer's z scale so the slot spacing is one world unit.
		var scale = 1f / layer.transform.localScale.z;
		gameObj.transform.localPosition = new Vector3(prevPos.x, prevPos.y, (layer.size - layer.count - 1) * scale);
		gameObj.layer = layer.gameObject.layer;
		gameObj.SetActive(true);
		window.Show(true);
	}


	/// <summary>
	/// Limits dragging to the list's scroll axes, with Both or any other value enabling both. Then
	/// it fits the viewport, recentres the drag camera and list, registers the list once and makes
	/// it current. The result is always true.
	/// </summary>
	public static bool ShowListView(SE9UIListView listview, bool forceReposition = false)
	{
		var draggableLayer = listview.GetDraggableLayer();
		var listviewCamera = draggableLayer.camera;
		var draggableCamera = draggableLayer.GetDraggableCamera();		

		switch(listview.scrollDirection) 
		{
		case SE9UIListView.ScrollDirection.Horizonal:
			draggableCamera.scale.x = 1f;
			draggableCamera.scale.y = 0f;
			break;
		case SE9UIListView.ScrollDirection.Vertical:
			draggableCamera.scale.x = 0f;
			draggableCamera.scale.y = 1f;
			break;
		case SE9UIListView.ScrollDirection.None:
			draggableCamera.scale.x = 0f;
			draggableCamera.scale.y = 0f;
			break;
		case SE9UIListView.ScrollDirection.Both:
		default:
			draggableCamera.scale.x = 1f;
			draggableCamera.scale.y = 1f;
			break;
		}
		
		var viewPort = listviewCamera.GetComponent<UIViewport>();
		viewPort.topLeft = listview.TopLeft;
		viewPort.bottomRight = listview.BottomRight;
		
		draggableCamera.transform.localPosition = new Vector3(0f, 0f, draggableCamera.transform.localPosition.z);
		listview.gameObject.transform.localPosition = Vector3.zero;
		listview.gameObject.transform.localScale = Vector3.one;
		listview.gameObject.SetActive(true);

		if(forceReposition)
		{
			var grid = listview.GetComponent<UIGrid>();
			if(grid != null) {
				grid.Reposition();
			}
		}

		if(! listviewList.Contains(listview)) {
			listviewList.Add(listview);
		}

		currentListview = listview;

		instance.RepositionLayers(draggableLayer);

		if(OnListViewOpened != null) {
			OnListViewOpened(listview);
		}

		return true;
	}
	
	/// <summary>
	/// A list view not in the tracked list is left undestroyed, yet OnListViewClosed still fires;
	/// currentListview is not cleared.
	/// </summary>
	public static void DismissListview(SE9UIListView listview)
	{
		var index = listviewList.IndexOf(listview);
		if( -1 < index )
		{
			listview = listviewList[index];
			listviewList.Remove(listview);
			// Receivers get OnDismiss while the object still exists, and any leftover drag
			// momentum is zeroed before destruction.
			listview.SendMessage("OnDismiss", SendMessageOptions.DontRequireReceiver);
			if(listview.draggableCamera != null) {
				listview.draggableCamera.currentMomentum = Vector2.zero;
			}
			Destroy(listview.gameObject);
		}

		if(OnListViewClosed != null) {
			OnListViewClosed(listview);
		}
	}
	
	/// <summary>
	/// Loads the prefab named after the type from UI/ListView and parents it under its draggable
	/// layer, inactive until ShowListView.
	/// </summary>
	public static T CreateListView<T>() where T : SE9UIListView
	{
		GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("UI/ListView/" + typeof(T).Name));
		obj.name = typeof(T).Name;
		if(null == obj) {
			return null;
		}

		SE9UIListView component = (SE9UIListView)obj.GetComponent<T>();
		if(null == component) {
			return null;
		}

		obj.transform.parent = component.GetDraggableLayer().gameObject.transform;
		obj.SetActive(false);

		return component as T;
	}

	/// <summary>
	/// First live cached window whose exact type is T, is not waiting in stock and is in the Ready
	/// state; null if none.
	/// </summary>
	protected static UnityEngine.Object GetCachedObject<T>() where T : SE9UIWindow
	{
		UnityEngine.Object res = null;
		if(0 <= Instance.MaxCachedObjectCount && 0 <= cachedObject.Count)
		{
			res = cachedObject
					.Where(x => x != null)
					.Where(x => x.GetType() == typeof(T))
					.Except(stockWindows.Cast<UnityEngine.Object>())
					.Cast<T>()
					.Where(x => x.State == SE9UIWindowState.Ready)
					.FirstOrDefault()
				;
		}
		return res;
	}

	/// <summary>
	/// Prunes destroyed entries first. At the cap, the first inactive entry is torn down and
	/// replaced. When every entry is active the new object is not cached, so HideWindow will later
	/// destroy it.
	/// </summary>
	protected static void AddCachedObject(UnityEngine.Object obj)
	{
		for(var i = cachedObject.Count - 1; 0 <= i; i--) {
			if(cachedObject[i] == null) {
				cachedObject.RemoveAt(i);
			}
		}

		if(0 < Instance.MaxCachedObjectCount && Instance.MaxCachedObjectCount <= cachedObject.Count)
		{
			var index = -1;
			for(var i = 0; i < cachedObject.Count; i++) {
				var monoBehav = cachedObject[i] as MonoBehaviour;
				if(monoBehav != null && ! monoBehav.gameObject.activeSelf) {
					index = i;
					break;
				}
			}
			if(-1 < index)
			{
				var window = cachedObject[index] as SE9UIWindow;
				window.Destory();
				Destroy(window.transform.parent.gameObject);
				cachedObject.RemoveAt(index);
			}
			else
			{
				return;
			}
		}

		cachedObject.Add(obj);
	}

	/// <summary>
	/// A reusable cached window is returned as it is, without the given settings.
	/// </summary>
	public static T CreateWindow<T>(Hashtable settings, bool useCacheIfPossible = true) where T : SE9UIWindow
	{
		T window = null;
		if( useCacheIfPossible ) {
			window = GetCachedObject<T>() as T;
		}
		T component = null;	
		string windowName = typeof(T).Name;

		if(null != window)
		{
			if(OnWindowCreated != null) {
				OnWindowCreated(window, true);
			}
			return window;
		}

		string layerName = string.Empty;
		GameObject root = null;
		// Checked in this order, so a type matching several takes the first; drag panels load from
		// UI/DragPanel but sit under the panel layer.
		if(typeof(SE9UIDragPanel).IsAssignableFrom(typeof(T)))
		{
			layerName = "DragPanel";
			root = Instance.PanelLayer.gameObject;
		}
		else if(typeof(SE9UIPanel).IsAssignableFrom(typeof(T)))
		{
			layerName = LAYER_NAME_PANEL;
			root = Instance.PanelLayer.gameObject;
		}
		else if(typeof(SE9UIDialog).IsAssignableFrom(typeof(T)))
		{
			layerName = LAYER_NAME_DIALOG;
			root = Instance.DialogLayer.gameObject;
		}
		else if(typeof(SE9UIOverlap).IsAssignableFrom(typeof(T)))
		{
			layerName = LAYER_NAME_OVERLAP;
			root = Instance.OverlapLayer.gameObject;
		}
		else
		{
			return null;
		}
		
		// E.g. a dialog type named FooDialog loads from UI/Dialog/FooDialog.
		string path = "UI/" + layerName + "/" + windowName;
		GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load(path));
		if(null == obj) {
			return null;
		}
		obj.name = windowName + "[UIWindow]";

		// The anchor is added as a child, so the root never carries one itself, and each newly
		// built window gets its own Anchor that HideWindow later destroys as its parent.
		UIAnchor anchor = root.GetComponent<UIAnchor>();
		if(anchor == null)
		{
			anchor = NGUITools.AddChild<UIAnchor>(root);
			anchor.name = "Anchor";
			anchor.transform.parent = root.transform;
			
			root = anchor.gameObject;
		}

		obj.transform.parent = root.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		obj.SetActive(false);
		
		component = obj.GetComponent(typeof(T)) as T;
		if(component != null && component.allowCaching) {
			AddCachedObject (component);
		}

		if(null == component) {
			return null;
		}
		
		component.Settings = settings;
		if(OnWindowCreated != null) {
			OnWindowCreated(component, false);
		}
		
		return component;
	}
	
	/// <summary>
	/// Counts stacked and side-list windows only, not stock.
	/// </summary>
	public static bool WindowIsShown(SE9UIWindow window)
	{
		return AllWindows.Contains(window);
	}

	public static bool WindowIsStocked(SE9UIWindow window)
	{
		return stockWindows.Contains(window);
	}

	public static bool WindowIsShown<T>(bool includeStockWindow = false) where T : SE9UIWindow
	{
		return GetShownWindow<T>(includeStockWindow) != null;
	}

	public static T GetShownWindow<T>(bool includeStockWindow = false) where T : SE9UIWindow
	{
		return GetShownWindows<T>(includeStockWindow).FirstOrDefault();
	}

	/// <summary>
	/// Lazy sequence ordered stack top first, then the side list, then optionally the stock.
	/// </summary>
	public static IEnumerable<T> GetShownWindows<T>(bool includeStockWindow = false) where T : SE9UIWindow
	{
		IEnumerable<T> shownWindow = AllWindows.OfType<T>();
		if(includeStockWindow)
		{
			shownWindow = shownWindow.Concat(stockWindows.OfType<T>());
		}
		return shownWindow;
	}

	/// <summary>
	/// Searches the stack from the top, each window before its relational windows; the side list is
	/// not searched.
	/// </summary>
	public static T GetShownWindowContainsRelational<T>() where T : SE9UIWindow
	{
		foreach(var window in windowsStack)
		{
			if(window is T) {
				return window as T;
			}
			if(window.RelationalWindows != null) {
				foreach(var relational in window.RelationalWindows) {
					if(relational is T) {
						return relational as T;
					}
				}
			}
		}

		return null;
	}
	
	/// <summary>
	/// Only the current list view is checked.
	/// </summary>
	public static T GetShownListView<T>() where T : SE9UIListView
	{
		if(currentListview is T) {
			return currentListview as T;
		}
		
		return null;
	}

	/// <summary>
	/// Touches are rejected while any shown window lacks keepFingerGesturesState, and allowed when
	/// none are shown.
	/// </summary>
	public bool FilterFingerGestureEvents(int fingerIndex, Vector2 position)
	{
		foreach(var window in AllWindows)
		{
			if(! window.keepFingerGesturesState) {
				return false;
			}
		}
		return true;
	}

	public void DisableAllUI()
	{
		foreach(var layer in Layers) {
			layer.uiCamera.eventReceiverMask = 0;
		}
	}
	
	/// <summary>
	/// Restores each camera to its own layer bit, not to any mask it had before DisableAllUI.
	/// </summary>
	public void EnableAllUI()
	{
		foreach(var layer in Layers) {
			layer.uiCamera.eventReceiverMask = 1 << layer.gameObject.layer;
		}
	}

	/// <summary>
	/// Pops the top temporarily to judge as if it were closed, then pushes it back, so the stack is
	/// unchanged.
	/// </summary>
	private static bool CanShowWindowIfCurrentWindowClosed(SE9UIWindow window)
	{
		var currentWindow = CurrentWindow;
		if(currentWindow == null) {
			return true;
		}

		var removedWindow = windowsStack.Pop();
		var res = CanShowWindow(window);
		windowsStack.Push(removedWindow);

		return res;
	}

	/// <summary>
	/// Allowed with no top window, a higher layer order, or a top that is neither Opened nor
	/// Opening; e.g. an opened top at order 3 blocks a new window at order 1.
	/// </summary>
	private static bool CanShowWindow(SE9UIWindow window)
	{
		var currentWindow = CurrentWindow;
		if(currentWindow == null) {
			return true;
		}

		if(currentWindow.GetLayer().order < window.GetLayer().order) {
			return true;
		}

		if(currentWindow.State == SE9UIWindowState.Opened || currentWindow.State == SE9UIWindowState.Opening) {
			return false;
		}

		return true;
	}
}
