/*
 * Switches the drag, scroll and tap input managers on and off, as a group or one at a time. Drag
 * and tap are toggled by activating their GameObjects. Scroll is locked or unlocked instead, and
 * is initialized on its first unlock during play. DeActivateAll blocks taps by attaching a handler
 * to TapManager.CanReceiveGesture that returns false for every gesture, and ActivateAll() detaches
 * it. SetRaycaster assigns the cameras the screen raycaster hits against.
 */
using UnityEngine;
using TallaZa;

public class FingerGesturesActivator : SE9Singleton<FingerGesturesActivator> {
  const float TAP_MANAGER_DELAY_TIME = 0.1f;
  [SerializeField]
  DragManager dragManager;
  [SerializeField]
  LSScrollManager scrollManager;
  [SerializeField]
  TapManager tapManager;

  ScreenRaycaster rayCaster;

  protected override void Awake() {
    base.Awake();

    rayCaster = GetComponent(typeof(ScreenRaycaster)) as ScreenRaycaster;
  }

  public void ActivateDragManager() {
    dragManager.gameObject.SetActive(true);
  }

  public void DeActivateDragManager() {
    dragManager.gameObject.SetActive(false);
  }

  public void ActivateScrollManager() {
    scrollManager.ReleaseLock();
    // Initialization waits for the Playing state and happens at most once, guarded by Initialized.
    if (LSGameManager.GameState == LSGameState.Playing && !scrollManager.Initialized) {
      scrollManager.Initialize();
    }
  }

  public void DeActivateScrollManager() {
    scrollManager.StopScroll();
    scrollManager.CancelMoveCameraCoroutine();
    scrollManager.AcquireLock();
  }

  // tapReceiverは必ず渡してね
  public void ActivateTapManager(Camera[] tapReceiverCameras) {
    tapManager.gameObject.SetActive(true);
    tapManager.tapReceiverCameras = tapReceiverCameras;
  }

  // 既に取得済みのカメラ配列を再利用したいときに使ってね
  public void ActivateTapManager() {
    tapManager.gameObject.SetActive(true);
  }

  // TapManagerがDeActivateになると
  // Arrowの矢印タップとMaterialPaintingManager.UniTapに
  // 依存しているAccessManagerのOrangeTapがとれなくなるので
  // 必要ならDenyTapGestureを使うこと
  public void DeActivateTapManager() {
    tapManager.gameObject.SetActive(false);
  }

  public void ActivateAll(Camera[] tapReceiverCameras) {
    ActivateDragManager();
    ActivateScrollManager();
    ActivateTapManager(tapReceiverCameras);
  }

  public void ActivateAll() {
    ActivateScrollManager();
    ActivateDragManager();

    // Unlike the camera overload, this does not activate the TapManager GameObject; it only
    // removes the deny handler.
    TapManager.Instance.CanReceiveGesture -= DenyAllTapGestureAndCheckTarget;
  }

  // tapは通したいとき
  public void DeActivateAll() {
    TapManager.Instance.CanReceiveGesture -= DenyAllTapGestureAndCheckTarget;
    // Removing first keeps a single copy of the handler attached, even when DeActivateAll runs
    // several times in a row.
    TapManager.Instance.CanReceiveGesture += DenyAllTapGestureAndCheckTarget;

    DeActivateScrollManager();
    DeActivateDragManager();
  }

  public void SetRaycaster(params Camera[] camera) {
    // The component is fetched again here so cameras can still be set when Awake has not run yet
    // or found no raycaster.
    if (rayCaster == null) {
      rayCaster = GetComponent(typeof(ScreenRaycaster)) as ScreenRaycaster;
    }

    rayCaster.Cameras = camera;
  }

  public bool IsScrollManagerActive() {
	return scrollManager.gameObject.activeInHierarchy;
  }

  bool DenyAllTapGestureAndCheckTarget(TapGesture gesture) {
    return false;
  }
}
