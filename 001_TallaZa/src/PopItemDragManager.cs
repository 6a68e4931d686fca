/*
 * Lets a pop item be collected by touch while the collection panel is in pop-item-get mode. A
 * touch that ends or moves over this object's collider in the 3D camera, and over neither the
 * StaticUI nor the MainMenu layer, starts a delay; when it ends, functionName is sent to target. A
 * 0.4 s after-delay follows, and touches are ignored during both delays. The panel's shared
 * waitNum staggers items hit together. Scrolling is switched off on a hit and back on when the
 * touch ends or no spawned item remains.
 */
using System.Linq;
using TallaZa.Data;
using UnityEngine;

public class PopItemDragManager : MonoBehaviour {
	private const float beforeDelayTime = 0.12f;
	private const float afterDelayTime = 0.4f;

	public GameObject target;
	public string functionName;

	private Ray ray;
	private Ray ray2dp;
	private Ray ray2dm;
	private RaycastHit hit;
	private Camera camera3D;
	private Camera camera2DPanel;
	private Camera camera2DMenu;
	private bool isBeforeDelay;
	private bool isAfterDelay;
	private float timer;
	private float waitTime;
	private LSPopItemCollectionPanel popItemCollection;

	private int layerMask3D;
	private int layerMask2DPanel;
	private int layerMask2DMenu;
	private Touch touch;

	void Start() {
		camera3D = LSGameManager.Instance.main3dCamera.camera;
		camera2DPanel = LSGameManager.Instance.Icon2dCamera.camera;
		camera2DMenu = LSGameManager.Instance.MainMenu2dCamera.camera;
		popItemCollection = LSPopItemCollectionPanel.Instance;
		// Each mask holds the single bit of one named layer for Physics.Raycast.
		layerMask3D = (1 << LayerMask.NameToLayer("UICamera3D"));
		layerMask2DPanel = (1 << LayerMask.NameToLayer("StaticUI"));
		layerMask2DMenu = (1 << LayerMask.NameToLayer("MainMenu"));
	}

	void Update() {
		if (isBeforeDelay) {
			timer += Time.deltaTime;
			// Sends once per hit, then gives up this item's place in the panel's wait count.
			if (timer > waitTime) {
				timer = 0f;
				isAfterDelay = true;
				target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
				popItemCollection.AddWaitNum(-1);

				ActivateScrollLastItem();

				isBeforeDelay = false;
			}
		}
		else
			if (isAfterDelay) {
				timer += Time.deltaTime;
				if (timer > afterDelayTime) {
					timer = 0f;
					isAfterDelay = false;
				}
			}

		if (popItemCollection.isPopItemGetMode && !isBeforeDelay && !isAfterDelay) {
      // 第１条件：EVVEVEX(UIManager)表示中ではないか
      // 第２条件：EVVEVEX(UIManager)表示ウィンドウ数が1、且つLSPanelTopMessageか
      if (!SE9UIManager.AreAnyWindowsShown ||
          (SE9UIManager.AllWindows.Count() == 1 && SE9UIManager.WindowIsShown<LSPanelTopMessage>())) {
        if (Input.touchCount > 0) {
          touch = Input.touches[0];
          if (ChkOtherHit()) {
            ray = camera3D.ScreenPointToRay(Input.touches[0].position);
            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Moved) {
              if (Physics.Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, layerMask3D)) {
                if (hit.collider == gameObject.collider) {
                  HitItem();
                }
              }
            }
          }
        }
      }
		}

		if (popItemCollection.isPopItemGetMode) {
			// Reads the stored touch, so scrolling is re-enabled once the last touch read here has
			// ended or been canceled.
			if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
				ActivateScroll(true);
			}
		}
	}

	private void HitItem() {
		ActivateScroll(false);
		isBeforeDelay = true;
		popItemCollection.AddWaitNum(1);
		// The wait grows with the count: with two items still waiting, waitNum becomes 3 and the
		// wait 0.36 s, so items hit together fire 0.12 s apart.
		waitTime = beforeDelayTime * popItemCollection.waitNum;
	}

	/// <summary>
	/// Returns false when an ending or moving touch also hits the StaticUI or MainMenu layer, so
	/// taps on those layers never reach items; any other phase returns true.
	/// </summary>
	private bool ChkOtherHit() {
		ray2dp = camera2DPanel.ScreenPointToRay(Input.touches[0].position);
		if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Moved) {
			if (Physics.Raycast(ray2dp.origin, ray2dp.direction, Mathf.Infinity, layerMask2DPanel)) {
				return false;
			}
		}

		ray2dm = camera2DMenu.ScreenPointToRay(Input.touches[0].position);
		if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Moved) {
			if (Physics.Raycast(ray2dm.origin, ray2dm.direction, Mathf.Infinity, layerMask2DMenu)) {
				return false;
			}
		}
		return true;
	}

	private void ActivateScroll(bool isActive) {
		if (isActive) {
			FingerGesturesActivator.Instance.ActivateScrollManager();
		}
		else {
			FingerGesturesActivator.Instance.DeActivateScrollManager();
		}
	}

	/// <summary>
	/// アイテム生成中の場合はスクロールを停止しつづける
	/// アイテムが一つも画面上にない場合はスクロールをアクティベート
	/// </summary>
	public void ActivateScrollLastItem()
	{
		var gameContext = LSGameManager.GameContext;
		StreetContext streetContext = gameContext.Street;
    System.Collections.Generic.IEnumerable<PlayerCanPopItem> items = streetContext.PlayerCanPopItems;

    foreach(var item in items)
    {
      // One item spawned in the current scene is enough to keep scrolling off.
      if (item.SceneId == LSGameManager.CurrentScene && item.IsSpawned)
        return;
    }
    FingerGesturesActivator.Instance.ActivateScrollManager();
	}

}
