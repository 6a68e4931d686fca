/*
 * A UI window component that moves through the states Ready, Opening, Opened and Closing. Show
 * without byManager hands the window to SE9UIManager, and Show(true) starts OnShow. OnShow
 * disables UI input, moves the parent anchor, plays the open animation, builds an optional
 * full-screen background, shows related windows and the list view, then re-enables input and fires
 * OnShowFinished. Close closes related windows first and plays the reverse animation when one is
 * set. It then tells the manager, fires OnClose and calls Reset, which returns the window to
 * Ready. Settings may carry a Title that GetTitle returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

[RequireComponent(typeof(UIAnchor))]
[RequireComponent(typeof(UIPanel))]
public class SE9UIWindow : MonoBehaviour
{
    public bool useBackground = false;
    [Header("バックグラウンドクリック時にウィンドウをクローズ")]
    public bool isBackgroundClickable = false;
    [Header("バックグラウンド使用時に徐々に色を変更")]
    public bool useBackgroundColorAnim = false;

    public bool keepFingerGesturesState = false;

    public GameObject background;
    public Action OnClose;
    public Action OnShowFinished;

    private Hashtable settings;
    protected SE9UIListView relationalListView = null;

    /// <summary>
    /// trueならstack内に表示。
    /// falseならstack外に表示
    /// 他ウィンドウによる表示制限などをうけない、他ウィンドウの表示を制限しない
    /// </summary>
    [Tooltip("trueならstack内に表示。\nfalseならstack外に表示\n他ウィンドウによる表示制限などをうけない、他ウィンドウの表示を制限しない")]
	public bool showInStack = true;

    public bool forceClose = true;
    [Header("アプリが中断された場合にwindowを閉じるか")]
    public bool closesWindowOnPaused = true;
    public Color bgColorBegin = new Color(0f, 0f, 0f, 0f);
    public Color bgColor = new Color(0f, 0f, 0f, 0f);
    public SE9AnimationManager.AnimationType animationType = SE9AnimationManager.AnimationType.None;
    public bool allowCaching = true;

    public SE9UIWindowState State { get; private set; }

    protected List<SE9UIWindow> relationalWindows = new List<SE9UIWindow>();

    public UIAnchor.Side side = UIAnchor.Side.Center;
    /// <summary>
    /// Local position given to the parent anchor each time the window opens.
    /// </summary>
    private readonly Vector3 ANCHOR_POSITION = new Vector3(100000, 0, 10);

    public List<SE9UIWindow> RelationalWindows
    {
        get
        {
            return this.relationalWindows;
        }
    }

    public SE9UIListView RelationalListView
    {
        get
        {
            return this.relationalListView;
        }
    }

    public SE9UIWindow ParentWindow
    {
        get;
        set;
    }

    protected UIAnchor anchor { get; private set; }

    protected UIPanel panel { get; private set; }

    protected string title { get; private set; }

    public bool Shown
    {
        get
        {
            return SE9UIManager.WindowIsShown(this);
        }
    }

    public bool IsStocked
    {
        get
        {
            return SE9UIManager.WindowIsStocked(this);
        }
    }

    public virtual bool AllowsDuplicates
    {
        get
        {
            return true;
        }
    }

    public virtual string GetWindowType()
    {
        return "Window";
    }

    public virtual SE9UILayer GetLayer()
    {
        return null;
    }

    public virtual string GetTitle()
    {
        // Null and empty titles both come back as string.Empty.
        return !string.IsNullOrEmpty(this.title) ? this.title : string.Empty;
    }

    public Hashtable Settings
    {
        get
        {
            // Created on first read, so a window with no settings assigned returns an empty table.
            if (this.settings == null)
            {
                this.settings = new Hashtable();
            }
            return this.settings;
        }
        set
        {
            this.settings = value;
            // Title is copied only when the key is present, so a table without it keeps the
            // previous title; a non-string value gives null, which GetTitle turns into an empty
            // string.
            if (this.settings.ContainsKey("Title"))
            {
                this.title = this.settings["Title"] as string;
            }
        }
    }

    protected virtual void Awake()
    {
        this.State = SE9UIWindowState.Ready;
    }

    protected virtual void Update()
    {
    }

    public virtual void Close()
    {
        // A window still Ready but held in the manager's stock is only removed from the stock, and
        // no close sequence runs.
        if (this.State == SE9UIWindowState.Ready && this.IsStocked)
        {
            SE9UIManager.RemoveFromStockWindows(this);
            return;
        }

        // Only Opening or Opened windows can close; a second Close while Closing is logged and
        // ignored.
        if (this.State != SE9UIWindowState.Opened && this.State != SE9UIWindowState.Opening)
        {
            Debug.Log("SE9UIWindow invalid state: " + this.State);
            return;
        }

        this.State = SE9UIWindowState.Closing;

        // Related windows start closing before this window's own animation or close.
        this.CloseRelational();
        // With an animation, the real close happens after the reverse animation, and that
        // coroutine starts only while the object is active in the hierarchy; otherwise the
        // window closes at once.
        if (this.animationType != SE9AnimationManager.AnimationType.None)
        {
            if (this.gameObject.activeInHierarchy)
            {
                StartCoroutine(FinishAnimation());
            }
            else
            {
                this.Close(false);
            }
        }
        else
        {
            this.Close(false);
        }
    }

    /// <summary>
    /// Final step for both close paths. The manager is told first, then OnClose runs, then Reset
    /// clears the callbacks, so a handler set for one show does not fire on a later close.
    /// </summary>
    protected void Close(bool withTopperWindow, bool afterDeactive = false)
    {
        SE9UIManager.CloseWindow(this, withTopperWindow, afterDeactive);
        if (this.OnClose != null)
        {
            this.OnClose();
        }
        this.Reset();
        // Turns gestures back on through the hook, which does nothing in this class.
        this.SetGestureActive(true);
    }

    public virtual void Reset()
    {
        // Callbacks are dropped so handlers from one show do not carry over to the next.
        this.OnClose = null;
        this.OnShowFinished = null;
        this.State = SE9UIWindowState.Ready;
        if (this.background != null)
        {
            this.background.SetActive(false);
        }
    }

    private IEnumerator FinishAnimation()
    {
        Animation animationComponent = SE9UnityTools.GetOrAddComponent<Animation>(this.gameObject);
        yield return StartCoroutine(SE9AnimationManager.Instance.ReverseAnimation(animationComponent, this.animationType));
        // afterDeactive is true only on this animated path.
        this.Close(false, true);

        // ウィンドウがUIManager内で管理されていない時のみ非アクティブにする
        if (SE9UIManager.CurrentWindow != this)
        {
            this.gameObject.SetActive(false);
        }
    }

    protected virtual void SetGestureActive(bool isActive)
    {
    }

    protected virtual IEnumerator OnShow()
    {
        this.State = SE9UIWindowState.Opening;
        // UI input stays disabled through the whole opening, animation included, and is re-enabled
        // just before the state becomes Opened.
        SE9UIManager.Instance.DisableAllUI();

        // The window's parent must carry a UIAnchor; it is moved and given this window's side on
        // every show.
        UIAnchor parentAnchor = this.gameObject.transform.parent.GetComponent<UIAnchor>();
        parentAnchor.transform.localPosition = this.ANCHOR_POSITION;
        parentAnchor.side = this.side;

        Animation animationComponent = SE9UnityTools.GetOrAddComponent<Animation>(this.gameObject);
        if (this.animationType != SE9AnimationManager.AnimationType.None)
        {
            yield return StartCoroutine(SE9AnimationManager.Instance.StartAnimation(animationComponent, this.animationType));
        }

        // Position and scale are reset after the animation, so the window ends at its anchor's
        // origin at full size.
        this.gameObject.transform.localPosition = Vector3.zero;
        this.gameObject.transform.localScale = Vector3.one;

        this.panel = this.gameObject.GetComponent<UIPanel>();
        if (this.panel == null)
        {
            this.panel = this.gameObject.AddComponent<UIPanel>();
        }

        if (this.useBackground)
        {
            // The background object is created once and reused on later shows; Reset only
            // deactivates it.
            if (this.background == null)
            {
                this.background = new GameObject("_BACKGROUND");
                this.background.layer = this.gameObject.layer;
            }

            UITexture bgTex = this.background.GetComponent<UITexture>();
            if (bgTex == null)
            {
                bgTex = this.background.AddComponent<UITexture>();
            }
            BoxCollider collider = this.background.GetComponent<BoxCollider>();
            if (collider == null)
            {
                collider = this.background.AddComponent<BoxCollider>();
            }

            if (bgTex.material == null)
            {
                // The material is instantiated, so setting its color does not change the loaded
                // asset.
                bgTex.material = Instantiate(Resources.Load("Materials/SolidColor")) as Material;
            }
            bgTex.material.color = this.bgColor;

            this.background.transform.parent = this.transform;
            this.background.transform.localPosition = new Vector3(0, 0, 10);
            collider.isTrigger = true;

            // Fallback height used only when the manager object has no UIRoot.
            int guiHeight = 999999;
            UIRoot root = SE9UIManager.Instance.GetComponent<UIRoot>();
            if (root != null)
            {
                guiHeight = root.activeHeight;
            }
            float aspect = (float)Screen.width / Screen.height;
            // Scales the background to twice the GUI width and five times the GUI height. Example:
            // activeHeight 640 on a 1.5 aspect screen gives 1920 by 3200.
            this.background.transform.localScale = new Vector3(guiHeight * aspect * 2, (float)guiHeight * 5, 1);

            if (this.isBackgroundClickable)
            {
                UIButtonMessage messager = this.background.GetComponent<UIButtonMessage>();
                if (messager == null)
                {
                    messager = background.AddComponent<UIButtonMessage>();
                }
                // A click on the background sends Close to this window, which runs the normal
                // close checks.
                messager.target = this.gameObject;
                messager.functionName = "Close";
            }

            if (this.useBackgroundColorAnim)
            {
                // Runs alongside the rest of OnShow; it sets bgColorBegin at once, replacing the
                // bgColor just assigned, then steps toward bgColor.
                StartCoroutine(this.BackgroundColorAnim(bgTex, this.bgColorBegin, this.bgColor));
            }

            this.background.SetActive(true);
        }

        this.ShowRelational();

        SE9UIManager.Instance.EnableAllUI();
        this.State = SE9UIWindowState.Opened;

        if (this.OnShowFinished != null)
        {
            this.OnShowFinished();
        }
    }

    public virtual void ShowRelational()
    {
        foreach (SE9UIWindow w in this.relationalWindows)
        {
            // Only Ready windows are shown, so related windows already open or closing are left
            // alone.
            if (w.State == SE9UIWindowState.Ready)
            {
                SE9UIManager.ShowChildWindow(w);
            }
        }

        // The list view is shown only while it is inactive.
        if (this.relationalListView != null && !this.relationalListView.gameObject.activeSelf)
        {
            SE9UIManager.ShowListView(this.relationalListView, false);
        }
    }

    public virtual void CloseRelational()
    {
        for (int i = 0; i < this.relationalWindows.Count; i++)
        {
            if (this.relationalWindows[i] != null)
            {
                // Each related window runs its own Close, which in turn closes its own related
                // windows.
                this.relationalWindows[i].Close();
            }
        }

        if (this.relationalListView != null)
        {
            SE9UIManager.DismissListview(this.relationalListView);
        }
    }

    private IEnumerator BackgroundColorAnim(UITexture tex, Color A, Color B, int iters = 50)
    {
        tex.material.color = A;
        // Each frame adds one step of B - A divided by iters; with 50 iterations each step is one
        // fiftieth of the difference.
        Color delta = (B - A) / iters;
        for (int i = 1; i < iters; i++)
        {
            tex.material.color += delta;
            // Any yielded value that is not a wait instruction resumes on the next frame.
            yield return 1;
        }
    }

    public bool Show(bool byManager = false)
    {
        // Without byManager, the manager's result is returned. With byManager, OnShow starts and
        // true comes back at once, before opening finishes.
        if (!byManager)
        {
            return SE9UIManager.ShowWindow(this, false);
        }
        else
        {
            StartCoroutine(this.OnShow());
            return true;
        }
    }

    /// <summary>
    /// Tears down related windows recursively and dismisses the list view; this GameObject itself
    /// is not destroyed here.
    /// </summary>
    public virtual void Destory()
    {
        foreach (SE9UIWindow w in this.relationalWindows)
        {
            w.Destory();
        }

        if (this.relationalListView != null)
        {
            SE9UIManager.DismissListview(relationalListView);
        }
    }

    protected virtual void OnDestroy()
    {
    }
}
