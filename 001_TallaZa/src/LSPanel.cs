/*
 * Base for UI panels that appear and vanish through a UIPanelAlpha and report each change through
 * the OnPanelOpened and OnPanelClosed events. Show makes the panel fully opaque at once and,
 * outside the warehouse scene, puts a full-screen tap catcher behind it. Hide clears both the
 * alpha and the active flag. IsShown is true only when this panel is the controller's current
 * panel and the active flag is set.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UIPanelAlpha))]
public abstract class LSPanel : MonoBehaviour, TallaZaInterface.IPanel {

  public event Action<LSPanel> OnPanelOpened;
  public event Action<LSPanel> OnPanelClosed;

  protected PanelType type;
  protected string id;
  protected UIPanelAlpha uiPanelAlpha;
  protected bool isActive = false;
  protected LSGameManager gameManager;

  public bool IsShown { get { return LSPanelController.Instance.CurrentInUse == this && isActive; } }

  public string ID { get { return id; } }

  public abstract void Start();

  protected virtual void Awake() {
    gameManager = LSGameManager.Instance;
  }

  /// <summary>
  /// uiPanelAlpha is dereferenced here and in Hide, so it must be assigned before either is called.
  /// </summary>
  public virtual void Show(GameObject go = null) {
    isActive = true;

    uiPanelAlpha.alpha = 1.0f;
    uiPanelAlpha.UpdateImmediately();

    // 倉庫の中にいる時は暗転レイヤを出さない
    if (LSGameManager.CurrentScene != scenes_id.Warehouse) {
      AddBackgroundLayer();
    }
    else {
      HideBackgroundLayer();
    }

    if (OnPanelOpened != null) OnPanelOpened(this);
  }

  public virtual void Hide() {
    uiPanelAlpha.alpha = 0.0f;
    uiPanelAlpha.UpdateImmediately();

    isActive = false;
    if (OnPanelClosed != null) OnPanelClosed(this);
	}

  private void HideBackgroundLayer()
  {
    var background = this.transform.Find("background");
    if (background != null)
      background.gameObject.SetActive(false);
  }

  /// <summary>
  /// The layer is found by its child name, so it is built once and only reactivated after that.
  /// Example: on a 1280×720 screen it sits at (-640, -360, 0.1) with a 1280×720 trigger collider.
  /// </summary>
  public virtual void AddBackgroundLayer() {
    // もうあればスルー
    var background = transform.Find("background");
    if (background == null) {
      var go = new GameObject("background");
      go.transform.parent   = transform;
      go.layer              = this.gameObject.layer;
      go.transform.localScale = Vector3.one;
      go.transform.localPosition = new Vector3(-Screen.width / 2.0f, -Screen.height / 2.0f, 0.1f);
      var col = go.AddComponent<BoxCollider>();
      col.isTrigger = true;
      col.size = new Vector3(Screen.width, Screen.height, 1.0f);

      // tap でパネルを閉じるスクリプトをつける
      go.GetOrAddComponent<LSPanelTapCloser>();
    }
    else {
      background.gameObject.SetActive(true);
    }
  }

  public virtual LSPanel GetPanelComponent() {
    return this;
  }

  protected void PanelLog(string message, bool isWarning = false) {
    string log = String.Format("{0} : {1}", this.GetPanelComponent().ToString(), message);

    if (isWarning) {
      SE9Logger.LogWarning(log);
    } else {
      SE9Logger.LogDebug(log);
    }
  }
}
