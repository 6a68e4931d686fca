/*
 * Moves the main 3D camera in response to drags, swipes and pinches. Each movement is clamped by
 * ConstrainCameraPosition to scene bounds that depend on the current zoom depth. Drags and swipes
 * do not move the camera directly: they set a spring target, and LateUpdate eases the camera
 * toward it each frame. Any camera movement then recomputes the visible horizontal bounds and
 * raises OnScrolled. A lock counter blocks gesture input, and separate coroutines slide the camera
 * so that a transform or an x position is in front of it.
 */
using UnityEngine;
using System.Collections;

public class LSScrollManager : SE9Singleton<LSScrollManager>
{
    //==================================================
    // Inner classes
    //==================================================
    
    private class DragStatus
    {
        public float DragStartTime { get; set; }
        public Vector3 DragStartCamPos { get; set; }
        public Vector2 DragStartScreenPos { get; set; }
    }

    //==================================================
    // Constants
    //==================================================

    public const float SECTION_WIDTH   = 190f;
    private const  float panelDissmissNum = 5f;
    private const string HASH_TRANSFORM_KEY = "transform";
    private const string HASH_BOOL_KEY = "bool";

    //==================================================
    // Public properties
    //==================================================

    /// <summary>
    /// Vector3 = camera movement since last frame
    /// </summary>
    public event System.Action<Vector3> OnScrolled;

    /// <summary>
    /// World-space distance the camera moved during the last LateUpdate; it is 0 when the camera
    /// did not move.
    /// </summary>
    public float LastScrollDelta { get; private set; }

    public float LeftBoundX  { get; private set; }
    public float RightBoundX { get; private set; }

    public float LeftLocalBoundX  { get; private set; }
    public float RightLocalBoundX { get; private set; }

    public bool Initialized { get; private set; }

    public float dragSpringStrength  = 5f;
    public float swipeSpringStrength = 1f;

    public float swipeScrollDistanceFactor = 0.00015f;
    public float swipeScrollMaxDistance = 7350f;

    public float regulation = -3f;

    //==================================================
    // Private fields
    //==================================================

    private Camera cam;
    private Transform camTransform;
    private LSGameManager gameManager;
    private float zoomOutMaxZ;
    private float zoomInMaxZ; 
    private float adjustmentCamera;

    public float absBoundLeft;
    public float absBoundRight;
    public float absBoundTop;
    public float absBoundBottom;

    private DragStatus currentDrag;

    /// <summary>
    /// Number of outstanding AcquireLock calls; while it is above zero, drag, swipe, pinch and
    /// MoveCamera input is ignored.
    /// </summary>
    private int lockCount;

    private Vector3 lastCamPos;

    /// <summary>
    /// Frame in which the last swipe started a scroll; a drag in that same frame is ignored so it
    /// does not overwrite the swipe's target.
    /// </summary>
    private int swipeScrollStartedAt;
    private bool isScrolling;
    private Vector3 scrollTarget;
    private float scrollStrength;
    /// <summary>
    /// Distance from the target at which the spring stops and snaps; it is 0.1% of the distance
    /// when the scroll began.
    /// </summary>
    private float scrollThreshold;
    private bool scrollSnapToFloor;

    //==================================================
    // MonoBehaviour methods
    //==================================================
    
    //--------------------------------------------------
    // Public methods
    //--------------------------------------------------

    public void Initialize()
    {
        // Must run before LateUpdate or ConstrainCameraPosition can work, because they need the
        // camera set here.
        if(Initialized) 
        {
            Debug.LogWarning("already initalized."); 
            return;
        }
        Initialized = true;

        gameManager = LSGameManager.Instance;
        cam = gameManager.main3dCamera.camera;
        camTransform = cam.transform;

        isScrolling = false;
        lastCamPos  = camTransform.position;

        RecalculateBounds();
    }

    public void OnSceneStart(SceneCompositionData sceneConfig)
    {
        zoomInMaxZ = sceneConfig.zoomInLimit;
        zoomOutMaxZ = sceneConfig.zoomOutLimit;
        adjustmentCamera  = sceneConfig.cameraRegulation;
        absBoundLeft = sceneConfig.boundLeft;
        absBoundRight = sceneConfig.boundRight;
        absBoundTop = sceneConfig.boundTop;
        absBoundBottom = sceneConfig.boundBottom;

        isScrolling = false;

        ResetCameraPosition();
    }

    private void LateUpdate()
    {
        if(Initialized)
        {
            if(isScrolling) 
            {
                // SpringLerp eases toward the target each frame, and every intermediate position
                // is clamped; for a drag that has ended, it is also pinned to the floor height.
                camTransform.localPosition = ConstrainCameraPosition(NGUIMath.SpringLerp(camTransform.localPosition, scrollTarget, scrollStrength, Time.deltaTime), scrollSnapToFloor);
                if(scrollThreshold >= (scrollTarget - camTransform.localPosition).magnitude)
                {
                    camTransform.localPosition = scrollTarget;
                    isScrolling = false;
                }
            }

            // Movement is measured in world space from the last recorded position, so scrolling,
            // zooming, coroutines and external moves all trigger bounds recalculation and
            // OnScrolled.
            var pos = camTransform.position;
            var delta = (pos - lastCamPos);
            var mag2 = delta.magnitude;
            if(mag2 > 0)
            {
                lastCamPos = pos;
                HandleOnCameraMoved(delta);
            }
            LastScrollDelta = mag2;
        }
    }

    private void ResetCameraPosition()
    {
        SceneCompositionData sceneData = LSGameManager.Instance.SceneConfig;
        Vector3 newPos = new Vector3(0, 0f, sceneData.initialZoom);
        SetCameraPosition(ConstrainCameraPosition(newPos));
    }

    private void MoveCamera(SwipeGesture gesture)
    {
        if(lockCount > 0) return;

        var localPos = camTransform.localPosition;
        localPos -= new Vector3(gesture.Move.x, gesture.Move.y, 0);
        SetCameraPosition(ConstrainCameraPosition(localPos, false));
    }

    public Vector3 ConstrainCameraPosition(Vector3 oldPos, bool snapToFloor = true)
    {
        Vector3 newPos = oldPos;

        // Clamps z into [zoomOutMaxZ, zoomInMaxZ]; the camera looks from negative z, so a larger z
        // is closer.
        newPos.z = newPos.z > zoomOutMaxZ ? newPos.z : zoomOutMaxZ;
        newPos.z = newPos.z < zoomInMaxZ ? newPos.z : zoomInMaxZ;

        var dist = -newPos.z;
        // Half the visible height and width at this depth; for example, z = -10 with a 60° FOV
        // gives 10 * tan(30°) ≈ 5.77, and with a 16:9 aspect about 10.26 wide.
        var halfHeight = dist * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
        var halfWidth = halfHeight * cam.aspect;

        var sceneLeft = adjustmentCamera + LSGameManager.TileGenerator.GetLeftEndX();
        var sceneRight = -adjustmentCamera + LSGameManager.TileGenerator.GetRightEndX();

        // Insetting by half the view keeps the visible edges, not the camera centre, inside the
        // scene ends plus the configured offsets.
        var upperLeft  = new Vector2(sceneLeft + halfWidth + absBoundLeft, absBoundTop - halfHeight);
        var bottomRight = new Vector2(sceneRight - halfWidth + absBoundRight, absBoundBottom + halfHeight);

        if(newPos.x < upperLeft.x) 
        {
            newPos.x = upperLeft.x;
        }
        if(newPos.y > upperLeft.y)
        {
            newPos.y = upperLeft.y;
        }
        // The right limit is applied after the left, so if the view is wider than the scene, the
        // camera ends at the right limit.
        if(newPos.x > bottomRight.x)
        {
            newPos.x = bottomRight.x;
        }

        // With snapToFloor, y is always set to the lowest allowed height; this runs last, so it
        // wins over the top limit.
        if(newPos.y < bottomRight.y || snapToFloor)
        {
            newPos.y = bottomRight.y;
        }

        return newPos;
    }

    public void SetCameraPosition(Vector3 newPos)
    {
        camTransform.localPosition = newPos;
    }

    public void SetCameraPositionX(float newPos)
    {
        SE9UnityTools.SetTransformLocalPositionX(camTransform, newPos);
    }

    //--------------------------------------------------
    // Event handlers
    //--------------------------------------------------
    private void OnDrag(DragGesture gesture)
    {
		if(!Initialized || LSGameManager.GameState != LSGameState.Playing) return;

        if(Time.frameCount == swipeScrollStartedAt) return;
        if(lockCount > 0) return;

        // A change in gesture start time marks a new drag, so the camera and screen positions are
        // captured once as the fixed reference for the whole drag.
        if(currentDrag == null || currentDrag.DragStartTime != gesture.StartTime)
        {
            currentDrag = new DragStatus() {
                DragStartTime = gesture.StartTime,
                DragStartCamPos = camTransform.localPosition,
                DragStartScreenPos = gesture.Position
            };
        }

        if(LSPanelController.Instance.CurrentInUse != null)
        {
			// While a panel is open, a drag in the left two-thirds that moves more than 5 pixels
			// on either axis in one step dismisses it; drags never scroll while a panel is in use.
			if(!IsFingerAtPanelArea(gesture))
			{
				var delta = gesture.DeltaMove;
				if(Mathf.Abs(delta.x) > panelDissmissNum || Mathf.Abs(delta.y) > panelDissmissNum)
				{
					LSPanelController.Instance.DismissCurrent();
				}
			}

            return;
        }
        
        // The target is computed from the total screen offset since the drag began rather than
        // per-frame deltas, so the camera follows the finger without accumulating error.
        var moveVec = ScreenVectorToCamMoveVector(gesture.Position - currentDrag.DragStartScreenPos);
        var target = currentDrag.DragStartCamPos - new Vector3(moveVec.x, moveVec.y, 0);

        StartSpringScrollTo(target, dragSpringStrength, gesture.Phase == ContinuousGesturePhase.Ended);
    }

	private bool IsFingerAtPanelArea(Gesture gesture)
	{
		return gesture.Position.x > Screen.width * 2f / 3f;
	}

    private void OnSwipe(SwipeGesture gesture)
    {
        if(!Initialized || LSGameManager.GameState != LSGameState.Playing) return;
        if(lockCount > 0) return;
        if(gesture.Velocity == 0 || gesture.Direction == FingerGestures.SwipeDirection.None) return;

        if(LSPanelController.Instance.CurrentInUse != null && IsFingerAtPanelArea(gesture))
        {
            return;
        }

        // calculate distance as a function of velocity (y = sign(x) * min(vx^2 * factor, maxdist))
        var swipeVelocityX = ScreenVectorToCamMoveVector((gesture.Position - gesture.StartPosition) / gesture.ElapsedTime).x;
        // Throw distance grows with the square of the x velocity, keeps its sign and is capped; a
        // velocity of 1000 gives 1000² * 0.00015 = 150 units.
        var scrollDist = Mathf.Sign(swipeVelocityX) * Mathf.Min(swipeVelocityX * swipeVelocityX * swipeScrollDistanceFactor, swipeScrollMaxDistance);

        var target = camTransform.localPosition - new Vector3(scrollDist, 0, 0);

        StartSpringScrollTo(target, swipeSpringStrength);

        swipeScrollStartedAt = Time.frameCount;
    }

    //--------------------------------------------------
    // Public methods
    //--------------------------------------------------

    public void StopScroll()
    {
        isScrolling = false;
    }

    public void CancelMoveCameraCoroutine()
    {
        // Stops the coroutine by name, which only works because MoveCameraInFrontOf starts it by
        // the same string.
        base.StopCoroutine("_MoveCameraInFrontOf");
    }

    private void OnPinch(PinchGesture gesture)
    {
        if(lockCount > 0) return; 
        Zoom(gesture.Delta);
        StopScroll();
    }

    public void Zoom(float delta)
    {        
		if(!Initialized || LSGameManager.GameState != LSGameState.Playing) return;

        Vector3 localPos = camTransform.localPosition;

        // With regulation -3, each unit of pinch delta moves the camera 3 units in z, and a
        // positive delta moves it closer; the result is also snapped to the floor height.
        Vector3 zoomPosition = localPos + new Vector3(0, 0, delta * -regulation);
        zoomPosition = ConstrainCameraPosition(zoomPosition);
        SetCameraPosition(zoomPosition);
    }

    /// <summary>
    /// Starts the coroutine by name with a Hashtable, because string-based StartCoroutine passes a
    /// single argument and only string-started coroutines can be stopped by name.
    /// </summary>
    public Coroutine MoveCameraInFrontOf(Transform trans, bool follow = false)
    {
        var setting = new Hashtable();
        setting.Add(HASH_TRANSFORM_KEY, trans);
        setting.Add(HASH_BOOL_KEY, follow);
        return base.StartCoroutine("_MoveCameraInFrontOf", setting);
    }

    private IEnumerator _MoveCameraInFrontOf(Hashtable setting)
    {
        var main3dCameraTransform = LSGameManager.Instance.main3dCamera.transform;
        var main3dCameraParent = main3dCameraTransform.parent;

        float velocity = 0;
        var delta = float.PositiveInfinity;
        var trans = (Transform)setting[HASH_TRANSFORM_KEY];
        var follow = (bool)setting[HASH_BOOL_KEY];

        // With follow set, the loop runs until it is cancelled; otherwise it ends on the first
        // frame in which the camera moved less than 0.02 world units.
        while(follow || delta >= 0.02f)
        {
            try
            {
                var oldX = main3dCameraTransform.position.x;

                // local position of targetTrans relative to main3dCamera's parent (same as main3dCamera)
                var targetLocalX = (trans.position.x - main3dCameraParent.position.x) / main3dCameraParent.lossyScale.x;

                // set new local position (X only)
                var xPosition = Mathf.SmoothDamp(main3dCameraTransform.localPosition.x, targetLocalX, ref velocity, 0.1f);
                Vector3 newLocalPos = new Vector3(xPosition, main3dCameraTransform.localPosition.y, main3dCameraTransform.localPosition.z);
                main3dCameraTransform.localPosition = ConstrainCameraPosition(newLocalPos);

                // calculate the distance actually moved from the previous frame
                var newX = main3dCameraTransform.position.x;
                delta = Mathf.Abs(newX - oldX);
            }
            catch(System.Exception e)
            {
                // Any exception in a step stops this coroutine and is logged as a warning instead
                // of breaking the frame.
                CancelMoveCameraCoroutine();
                Debug.LogWarning(e);
            }

            yield return null;
        }
    }

    /// <summary>
    /// Move the camera so that the specified position is in front of the camera.
    /// </summary>
    /// <param name="localPositionX">Position to move the camera in front of, in the x-coordinates of the local space of the main 3D camera.</param>
    /// <returns></returns>
    public IEnumerator MoveCameraPositionInFrontOf(float localPositionX)
    {
        var main3dCameraTransform = LSGameManager.Instance.main3dCamera.transform;

        float velocity = 0;
        var delta = float.PositiveInfinity;

        while(delta >= 0.02f)
        {
            var oldX = main3dCameraTransform.position.x;

            var xPosition = Mathf.SmoothDamp(main3dCameraTransform.localPosition.x, localPositionX, ref velocity, 0.1f);
            Vector3 newLocalPos = new Vector3(xPosition, main3dCameraTransform.localPosition.y, main3dCameraTransform.localPosition.z);
            main3dCameraTransform.localPosition = ConstrainCameraPosition(newLocalPos);

            var newX = main3dCameraTransform.position.x;
            delta = Mathf.Abs(newX - oldX);

            yield return null;
        }
    }

    //--------------------------------------------------
    // Event handlers
    //--------------------------------------------------
    
    private void OnFingerDown(FingerDownEvent e)
    {
        if(!Initialized) return;
        if(LSGameManager.GameState != LSGameState.Playing) return;

        // Any touch in play halts both a spring scroll and the transform-follow coroutine, so the
        // finger takes control immediately.
        StopScroll();
        CancelMoveCameraCoroutine();
    }
    
    //--------------------------------------------------
    // Private methods
    //--------------------------------------------------

    private void HandleOnCameraMoved(Vector3 delta)
    {
        RecalculateBounds();

        if(OnScrolled != null) OnScrolled(delta);
    }

    private void RecalculateBounds()
    {
        var localPos = camTransform.localPosition;
        var dist = -localPos.z;
        var halfHeight = dist * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
        var halfWidth = halfHeight * cam.aspect;

        // Local bounds are the camera x plus or minus half the visible width; the world bounds
        // scale them by the camera's lossy x scale. They are updated only here, on Initialize or
        // when the camera moves.
        LeftLocalBoundX  = localPos.x - halfWidth;
        RightLocalBoundX = localPos.x + halfWidth;

        var worldScale = camTransform.lossyScale.x;
        LeftBoundX  = LeftLocalBoundX * worldScale;
        RightBoundX = RightLocalBoundX * worldScale;
    }

    public void AcquireLock()
    {
        lockCount++;
        // Clearing the drag makes a drag that continues after the lock restart from fresh
        // reference positions.
        currentDrag = null;
    }

    public void ReleaseLock(bool forceAll = false)
    {
        // Extra releases cannot push the count below zero, and forceAll clears every outstanding
        // lock at once.
        if(forceAll) lockCount = 0;
        else lockCount = Mathf.Max(lockCount - 1, 0);
    }   

    /// <summary>
    /// Determines whether the given transform is visible on the Main camera.
    /// </summary>
    /// <returns><c>true</c> if is visible on main camera; otherwise, <c>false</c>.</returns>
    /// <param name="trans">World position of the object to consider.</param>
    /// <param name="margin">Additional left and right space in which the transform is considered "visible".</param>
    /// <param name="applyMarginInLocalSpace">If set to <c>true</c> applys margin in local space; otherwise, world space.</param>
    public bool IsVisibleOnMainCamera(Transform trans, float margin = 0f, bool applyMarginInLocalSpace = true)
    {
        var pos = trans.position;
        var x = pos.x;

        var space = 1f;
        // A local-space margin is scaled by the parent's x scale, so it is measured in the same
        // units as the transform's siblings.
        if(applyMarginInLocalSpace && trans.parent != null) space = trans.parent.lossyScale.x;

        var left = LeftBoundX - margin * space;
        if(x < left) return false;

        var right = RightBoundX + margin * space;
        if(x > right) return false;

        return true;
    }

    private void StartSpringScrollTo(Vector3 target, float strength, bool snapToFloor = false)
    {
        isScrolling         = true;

        scrollTarget        = target;
        scrollStrength      = strength;
        scrollThreshold     = (target - camTransform.localPosition).magnitude * 0.001f;
        scrollSnapToFloor   = snapToFloor;
    }

    private Vector2 ScreenVectorToCamMoveVector(Vector2 screenVector)
    {
        if(cam == null) return Vector2.zero;

        var dist = -camTransform.localPosition.z;
        var height = dist * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
        var width = height * cam.aspect;
        // A fraction of the screen maps to the same fraction of the full visible extent at the
        // camera's depth; dragging half the screen width with a half-width of 10.26 moves 10.26
        // units.
        var x = screenVector.x / Screen.width * width * 2;
        var y = screenVector.y / Screen.height * height * 2;

        return new Vector2(x, y);
    }
}
