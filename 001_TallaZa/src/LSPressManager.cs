/*
 * Forwards a long press to the object under the finger, but only while a panel is in use: it
 * raycasts from the static UI 2D camera and sends the first object hit an OnPress message with
 * true.
 */
using EVVEVEX;
using EVVEVEX.Promise;
using UnityEngine;

/// <summary>
/// 長押しを管理するスクリプト。
/// 
/// NOTE: 通行人とサークル長押しのときは反応してほしくないので
/// 長押しが反応するカメラはその二つがあるカメラを外すこと。
/// </summary>
public class LSPressManager : SE9Singleton<LSPressManager> {
  const string ON_PRESS_MESSAGE = "OnPress";

  private void OnPress(LongPressGesture gesture) {
    if (LSPanelController.Instance.CurrentInUse != null) {
      RaycastHit hit;
      Ray ray = LSGameManager.Instance.StaticUI2dCamera.camera.ScreenPointToRay(gesture.Position);
      if (Physics.Raycast(ray, out hit)) {
        hit.collider.gameObject.SendMessage(ON_PRESS_MESSAGE, true, SendMessageOptions.DontRequireReceiver);
      }
    }
  }
}
