/*
 * Tracks a one-finger drag of a selected object through the FingerGestures phases. It also offers
 * static helpers that turn a screen point into a world point at the object's depth from the main
 * 3D camera. OnDrag routes each phase. Started records the selected object and the finger index.
 * Updated and Ended ignore any other finger, and Ended resets the drag through DragEndProcess,
 * which also clears BuildingManager's moving flag. The helpers compute positions with one or two
 * axes held fixed, and the Z-frozen variant keeps Y at or above -1.1.
 */
using System;
using UnityEngine;

public class DragManager : MonoBehaviour {
  /// <summary>
  /// Set in Awake to the most recently awakened instance, with no check for duplicates.
  /// </summary>
  public static DragManager Instance { get; private set; }
  const float UNDER_WORLD_POSION_Y = -1.1f;
  const float PALETTE_INSERT_POSION_Y = 0.45f;
  GameObject draggingObject;
  /// <summary>
  /// -1 means no drag is in progress; only the finger whose index is stored here can update or end
  /// the drag.
  /// </summary>
  int dragStartedFinger = -1;

  void Awake() {
    Instance = this;
  }

  public void OnDrag(DragGesture gesture) {
    switch (gesture.Phase) {
    case ContinuousGesturePhase.Started:
      OnDragStarted(gesture);
      break;
    case ContinuousGesturePhase.Updated:
      OnDragUpdated(gesture);
      break;
    case ContinuousGesturePhase.Ended:
      OnDragEnded(gesture);
      break;
    }
  }

  void OnDragStarted(DragGesture gesture) {

    FingerGestures.Finger finger = gesture.Fingers[0];

    // A drag already in progress keeps its object; only the stored finger index moves to the new
    // finger.
    if (draggingObject == null) {

      // find the target game object being dragged
      if (gesture.Selection == null) {
        return;
      }

      draggingObject = gesture.Selection.gameObject;
    }

    dragStartedFinger = finger.Index;
  }

  void OnDragUpdated(DragGesture gesture) {

    FingerGestures.Finger finger = gesture.Fingers[0];

    if (draggingObject == null) {
      return;
    }

    if (finger.Index != dragStartedFinger) {
      return;
    }
  }

  void OnDragEnded(DragGesture gesture) {

    FingerGestures.Finger finger = gesture.Fingers[0];

    if(draggingObject == null){
      return;
    }

    if (finger.Index != dragStartedFinger) {
      return;
    }

    DragEndProcess();
  }

  // 大道具のみ高さを維持したまま移動可能
  public static void DragYZFreezedPosition(GameObject selectedObject, DragGesture gesture){
    Vector3 worldPos = GetWorldPosition(gesture.Position, selectedObject);
    Vector3 nowObjPos = selectedObject.transform.position;
    Vector3 newObjPos = new Vector3(worldPos.x , nowObjPos.y , nowObjPos.z);
    selectedObject.transform.position = newObjPos;
  }

  /// <summary>
  /// Snaps local X toward zero to a multiple of 190 instead of to the nearest one: 250 gives 190,
  /// -250 gives -190, and anything from -189 to 189 gives 0.
  /// </summary>
  int GetSectionRoundedXPosition(GameObject targetObject) {
    Vector3 objectPosition = targetObject.transform.localPosition;
    int sectionWidth = 190;
    //四捨五入だと中央座標がセクションの中心に来てしまう。
    int sign = System.Math.Sign(objectPosition.x);
    int roundedPosition = sectionWidth * (int)System.Math.Abs(objectPosition.x / sectionWidth) * sign;
    return roundedPosition;
  }

  // Vector2のscreenPositionを第3次元で切断したときのworldOrigin.zとの交点
  public static Vector3 GetWorldPosition(Vector2 screenPosition, GameObject targetObject){
    // The Z part of the camera-to-object offset becomes the depth passed to ScreenToWorldPoint, so
    // the screen point is projected that far in front of the camera.
    Vector3 originDistance = targetObject.transform.position - LSGameManager.Instance.main3dCamera.transform.position;
    Vector3 setScreenPosition = new Vector3(screenPosition.x , screenPosition.y , originDistance.z);
    Vector3 worldPosition = LSGameManager.Instance.main3dCamera.camera.ScreenToWorldPoint(setScreenPosition);
    return worldPosition;
  }

  //マウスポインターワールド座標で大道具のZ位置を追跡
  public static Vector3 DragZFreezedPosition(GameObject selectedObject, Vector2 position){
    Vector3 worldPos = GetWorldPosition(position, selectedObject);
    Vector3 nowObjPos = selectedObject.transform.position;
    // Y follows the pointer but never goes below -1.1, and Z stays the object's own; unlike
    // DragYZFreezedPosition, this only returns the position and the caller must assign it.
    float newPositionY = UNDER_WORLD_POSION_Y;
    if (worldPos.y >= UNDER_WORLD_POSION_Y) {
      newPositionY = worldPos.y;
    }
    Vector3 newObjPos = new Vector3(worldPos.x , newPositionY, nowObjPos.z);
    return newObjPos;
  }

  void DragEndProcess() {
    BuildingManager building = BuildingManager.Instance;
    if (building != null) {
        building.IsMovingBuilding = false;
    }
    // Resetting both fields lets the next Started phase take a fresh selection and finger.
    draggingObject = null;
    dragStartedFinger = -1;
  }
}
