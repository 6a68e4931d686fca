/// <summary>
/// タップしたオブジェクトに対して UI イベントを実行するクラス
/// </summary>
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Takes taps from the TapRecognizer on the same object, runs them through optional filters and
/// forwards them to the selection, then raycasts through tapReceiverCameras and sends OnClick and
/// OnTapDetected to the first collider hit.
/// </summary>
[ExecuteInEditMode]
public class TapManager : MonoBehaviour
{
    //==================================================
    // Constants
    //==================================================

    private const string SEND_MESSAGE_NAME_ON_TAP_DETECTED = "OnTapDetected";
    private const string SEND_MESSAGE_NAME_ON_CLICK = "OnClick";
    private const string SEND_MESSAGE_NAME_ON_MARKING = "OnMarking";

    //==================================================
    // Public properties
    //==================================================
    public static TapManager Instance { get; private set; }

    public bool filterTapGestures = true;
    public GestureRecognizer.SelectionType sendMessageToSelection;

    /// <summary>
    /// May hold several delegates; each is invoked separately, and any one returning false drops
    /// the whole tap.
    /// </summary>
    public System.Func<TapGesture, bool> CanReceiveGesture { get; set; }

    //==================================================
    // Private fields
    //==================================================

    /// <summary>
    /// このフレームですでに実行済みのイベントがあった場合と、さらにそのGameObjectがAffectedObjectsに含まれていたら、「タップ」処理を行わない。
    /// イベントを実行した後で、affectedObjectsを空にすること。
    /// </summary>
    private List<GameObject> affectedObjects;

    private TapRecognizer tapRecognizer;

    //==================================================
    // Public fields
    //==================================================

    public Camera[] tapReceiverCameras;

    //==================================================
    // MonoBehaviour methods
    //==================================================

    private void Awake()
    {
        // The most recently awakened TapManager becomes the shared instance.
        Instance = this;
    }

    private void Start()
    {
        tapRecognizer = GetComponent<TapRecognizer>();
        tapRecognizer.EventMessageTarget = gameObject;
        sendMessageToSelection = tapRecognizer.SendMessageToSelection;

        foreach(var camera in tapReceiverCameras)
        {
            if(camera == null) continue;
            var uiCamera = camera.GetComponent<UICamera>();
            if(uiCamera == null) continue;
            // Clears the camera's own layer bit from its UICamera receiver mask, for example layer
            // 8 clears 256, so NGUI does not dispatch to objects that this manager reaches by
            // raycast.
            uiCamera.eventReceiverMask = uiCamera.eventReceiverMask & ~(1 << camera.gameObject.layer);
        }
    }

    /// <summary>
    /// Runs in edit mode too, and forces the recognizer to message only this object. The selection
    /// mode is copied into sendMessageToSelection before being set to None, so OnTap can forward it
    /// after filtering.
    /// </summary>
    private void Update()
    {
        if(filterTapGestures)
        {
            if(!tapRecognizer.UseSendMessage) 
            {
                Debug.LogWarning("currently FilterOriginalSendMessage of TapManager is enabled, so SendMessage must be used.");
                tapRecognizer.UseSendMessage = true;
            }
            if(tapRecognizer.EventMessageTarget != gameObject)
            {
                Debug.LogWarning("currently FilterOriginalSendMessage of TapManager is enabled, so EventMessageTarget must be TapManager Game Object.");
                tapRecognizer.EventMessageTarget = gameObject;
            }
            if(tapRecognizer.SendMessageToSelection != GestureRecognizer.SelectionType.None)
            {
                Debug.LogWarning("currently FilterOriginalSendMessage of TapManager is enabled, so SendMessageSelection must be none.");
                sendMessageToSelection = tapRecognizer.SendMessageToSelection;
                tapRecognizer.SendMessageToSelection = GestureRecognizer.SelectionType.None;
            }
        }
    }

    //==================================================
    // Event handlers
    //==================================================

    private void OnTap(TapGesture gesture)
    {
        if(SE9Singleton<FingerGesturesActivator>.Instance.IsScrollManagerActive()) LSScrollManager.Instance.StopScroll();

        if(filterTapGestures)
        {
            if(CanReceiveGesture != null)
            {
                foreach(var filter in CanReceiveGesture.GetInvocationList())
                {
                    if(!((System.Func<TapGesture, bool>)filter)(gesture)) return;
                }
            }

            GameObject sendTarget = null;

            // Selection and Both forward to the object under the tap's end, StartSelection to the
            // object where it began; any other mode forwards nothing.
            switch(sendMessageToSelection)
            {
            case GestureRecognizer.SelectionType.Selection:
            case GestureRecognizer.SelectionType.Both:
                sendTarget = gesture.Selection;
                break;

            case GestureRecognizer.SelectionType.StartSelection:
                sendTarget = gesture.StartSelection;
                break;
            }

            // The forward never goes back to this manager's own object.
            if(sendTarget && sendTarget != this.gameObject)
            {
                sendTarget.SendMessage(tapRecognizer.EventMessageName, gesture, SendMessageOptions.DontRequireReceiver);
            }
        }

        // The tap sound plays for every tap that passes the filters, whether or not the raycast
        // hits anything.
        SoundManager.Instance.PlaySe(SoundManager.SeType.se40);

        affectedObjects = new List<GameObject>();

        int cullingMask = 0;

        int statusBarCullingMask = 0;
        // While the LSPanelItems window is shown, the raycast uses the mask returned for the
        // "StatusBar" layer instead of each camera's culling mask.
        if(SE9UIManager.WindowIsShown<LSPanelItems>(false)) 
        { 
            statusBarCullingMask = SE9UnityTools.ChangeLayer("StatusBar");
        }

        bool hitSomething = false;
        RaycastHit hit = new RaycastHit();
        // Cameras are tried in array order, and the first one whose ray hits something decides the
        // target.
        foreach(var camera in tapReceiverCameras)
        {
            if(camera == null) continue;
            Ray ray = camera.ScreenPointToRay(gesture.Position);

            var mask = 0;
            if(cullingMask != 0) mask = cullingMask;
            else if(statusBarCullingMask != 0) mask = statusBarCullingMask;
            else mask = camera.cullingMask;
            
            if(Physics.Raycast(ray,out hit,Mathf.Infinity, mask))
            {
                hitSomething = true;
                break;
            }
        }

        if(hitSomething)
        {
            GameObject hitGameObject = hit.collider.gameObject;
            Debug.Log("tapped object = " + hitGameObject.name);

            //If this affectedObject List already contains the GameObject, do not run function.
            foreach(GameObject affectedObject in affectedObjects)
            {
                if(hitGameObject == affectedObject) return;
            }

            // Outside the player scene, hits on the UICamera3D layer are delivered only to objects
            // with a building, floor, wallpaper or pin controller; hits on other layers are always
            // delivered.
            if(!LSGameManager.IsPlayerScene)
            {
                if(hitGameObject.layer != LayerMask.NameToLayer("UICamera3D") ||
                    hitGameObject.layer == LayerMask.NameToLayer("UICamera3D") &&
                    (hitGameObject.GetComponent<BuildingController>() != null || 
                        hitGameObject.GetComponent<FloorController>() != null || 
                        hitGameObject.GetComponent<WallpaperController>() != null || 
                        hitGameObject.GetComponent<PinController>() != null) 
                )
                {
                    // OnClick is sent before OnTapDetected, and neither needs a receiver.
                    hit.collider.SendMessage(SEND_MESSAGE_NAME_ON_CLICK, SendMessageOptions.DontRequireReceiver);
                    hit.collider.SendMessage(SEND_MESSAGE_NAME_ON_TAP_DETECTED, gesture, SendMessageOptions.DontRequireReceiver);
                }
            }
            else
            {
                hit.collider.SendMessage(SEND_MESSAGE_NAME_ON_CLICK, SendMessageOptions.DontRequireReceiver);
                hit.collider.SendMessage(SEND_MESSAGE_NAME_ON_TAP_DETECTED, gesture, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    //==================================================
    // Public methods
    //==================================================

    public static void TapYZFreezedPosition(GameObject selectedObject, Vector2 position)
    {
        // Moves the object along x only to the world x under the screen point, keeping its y and
        // z.
        var hit = DragManager.GetWorldPosition(position, selectedObject);
        var oldpos = selectedObject.transform.position;
        var pos = new Vector3(hit.x, oldpos.y, oldpos.z);
        selectedObject.transform.position = pos;
    }

    public void DenyNGUIMessageToNonNGUI()
    {
        // If no game manager exists, nothing changes; otherwise the UICamera on all three cameras
        // is switched off, and AllowNGUIMessageToNonNGUI switches them back on.
        LSGameManager gameManager = LSGameManager.Instance;
        if(gameManager != null)
        {
            gameManager.main3dCamera.GetComponent<UICamera>().enabled = false;
            gameManager.Icon2dCamera.GetComponent<UICamera>().enabled = false;
            gameManager.Foreground3dCamera.GetComponent<UICamera>().enabled = false;
        }
    }

    public void AllowNGUIMessageToNonNGUI()
    {
        LSGameManager gameManager = LSGameManager.Instance;
        if(gameManager != null)
        {
            gameManager.main3dCamera.GetComponent<UICamera>().enabled = true;
            gameManager.Icon2dCamera.GetComponent<UICamera>().enabled = true;
            gameManager.Foreground3dCamera.GetComponent<UICamera>().enabled = true;
        }
    }
}
