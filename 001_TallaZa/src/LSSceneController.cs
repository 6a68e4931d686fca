/*
 * Builds and tears down a game scene by calling the scene-related managers in a fixed order.
 * SwitchScene clears the current scene through FinalizeNowScene, waits one frame, records the new
 * scene and its config in LSGameManager, and then runs InitializeScene. InitializeScene positions
 * the scroll holders, spawns tiles, buildings, residents, passersby, background, pets and items,
 * and sets up input for each scene. The river field holds the Forest river panel until
 * FinalizeNowScene destroys it, which relies on CurrentScene still naming the scene being left.
 */
using System.Collections;
using MiniJSON;
using UnityEngine;
using TallaZa.Data;

public class LSSceneController : MonoBehaviour {

  /// <summary>
  /// Set in Awake to the most recently awakened instance.
  /// </summary>
  private static LSSceneController instance;
  public static LSSceneController Instance { get { return instance; } }

  void Awake () {
    instance = this;
  }
  
  /// <summary>
  /// River panel instantiated only for Forest; FinalizeNowScene destroys it when leaving Forest.
  /// </summary>
  GameObject river ;

  // シーンごとの初期化
  public void InitializeScene(scenes_id scene)
  {
    // These lookups expect the objects to exist; a missing scroll holder or light makes the later
    // member access throw NullReferenceException.
    GameObject panel = GameObject.Find("UI Root (3D)/Panel");
    
    GameObject scrollRight = GameObject.Find("RightScrollObject");
    GameObject scrollLeft = GameObject.Find("LeftScrollObject");

    var lightObject = GameObject.FindGameObjectWithTag ("SweetsSunLight");
    var sunLight = lightObject.GetComponent<SunLightController>();

    // Reads the config that SwitchScene stored for this scene, so it must be set before this
    // method runs.
    var sceneConfig = LSGameManager.Instance.SceneConfig;

    scrollRight.transform.localPosition = sceneConfig.makimonoRightPosition;
    scrollLeft.transform.localPosition = sceneConfig.makimonoLeftPosition;
    //-------
    // タイルマップ生成
    //-------
    SE9Singleton<LSTileGenerator>.Instance.ChangeTileOnScene(scene);
    
    BuildingManager.Instance.BuildObjectInScene();
    
    //-------
    // 住人
    //-------
    CharacterObjectManager.Instance.PutResidentsInScene();
    
    //-------
    // 通行人
    //-------
    PasserbyManager.Instance.OnSceneStart();
    
    //-------
    // 掲示板
    //-------
    // モデルに飾りPrefabが含まれている
    SE9Singleton<LSScrollManager>.Instance.OnSceneStart(sceneConfig);

    //-------
    // 背景
    //-------
    SE9Singleton<LSBackGroundManager>.Instance.Initialize();
    
    // イベントの人が置かれた後じゃないと
    // 正しく反映されない
    ComboManager.Instance.UpdateComboMap();

    SoundManager.Instance.StartOccasionalSeLoop(scene);

    //-------
    // ペット
    //-------
    PetManager.Instance.PutPets();

    //-------
    // スクロールバー
    //-------
    NGUITools.AddChild(scrollLeft, sceneConfig.scrollLeftPrefab);
    // Like the left one, the right scroll bar prefab becomes a child of its holder, which
    // FinalizeNowScene empties when the scene is left.
    NGUITools.AddChild(scrollRight, sceneConfig.scrollRightPrefab);

    // Missions are enabled here only for the player's own scenes other than Warehouse.
    if (LSGameManager.IsPlayerScene && LSGameManager.CurrentScene != scenes_id.Warehouse) {
      MissionManager.Instance.enabled = true;
      MissionManager.Instance.Initialize();
    }
    
    SoundManager.Instance.StartOccasionalSeLoop(LSGameManager.CurrentScene);

    LSGameManager gameManager = LSGameManager.Instance;
    // Loft and Warehouse give the tap manager their own camera sets, while Forest, Craft and
    // Sweets keep the current set; every scene except Loft switches its Honey objects off.
    switch(scene){
      case scenes_id.Loft:
        if (!LSGameManager.IsPlayerScene) {
          // フレンドスクエアのときは傍観者では使えない機能をディアクティベート
          SE9Singleton<FingerGesturesActivator>.Instance.ActivateTapManager(
            new Camera[] {
              gameManager.StaticUI2dCamera.camera,
              gameManager.Icon2dCamera.camera,
              gameManager.Foreground3dCamera.camera,
              gameManager.main3dCamera.camera
            }
          );
          
          MissionManager.Instance.enabled = false;
          LSHomePanel.Instance.Show();
          SE9Singleton<LSFriendHelpManager>.Instance.Init();
        } else {
          // Only the player's own Loft adds the MiniGame layer camera and the status bar and main
          // menu cameras.
          Camera miniGameCamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("MiniGame"));
          SE9Singleton<FingerGesturesActivator>.Instance.ActivateTapManager(
            new Camera[] {
              miniGameCamera,
              gameManager.StatusBar2dCamera.camera,
              gameManager.StaticUI2dCamera.camera,
              gameManager.MainMenu2dCamera.camera,
              gameManager.Foreground3dCamera.camera,
              gameManager.Icon2dCamera.camera,
              gameManager.main3dCamera.camera
            }
          );
          SE9Singleton<FingerGesturesActivator>.Instance.ActivateTapManager();
          if (LSGameManager.Instance.iconCamera != null) {
            LSGameManager.Instance.iconCamera.eventReceiverMask = SE9UnityTools.ChangeLayer(null);
          }
        }
      break;
      case scenes_id.Forest:
        // スクエア2で川を初期化
        GameObject prefab = Resources.Load ("Prefab/River/RiverPanelWithGame") as GameObject;
        GameObject instantiatedObj = Instantiate (prefab) as GameObject;
        instantiatedObj.transform.parent = panel.transform;
        instantiatedObj.transform.localPosition = new Vector3 (0.0f, -184.0f, -60.0f);
        instantiatedObj.transform.localScale = Vector3.one;
        river = instantiatedObj;
        DeActivateHoney();
        break;
      case scenes_id.Craft:
        DeActivateHoney();
        break;
      case scenes_id.Sweets:
        DeActivateHoney();
        break;
      case scenes_id.Warehouse:
        SE9Singleton<FingerGesturesActivator>.Instance.ActivateTapManager(
          new Camera[] {
            gameManager.StaticUI2dCamera.camera,
            gameManager.main3dCamera.camera,
            gameManager.Icon2dCamera.camera,
            gameManager.Foreground3dCamera.camera
          }
        );
        DeActivateHoney();
        MissionManager.Instance.enabled = false;
        break;
    }
    
    SE9Singleton<CanPopItemManager>.Instance.SpawnItems();
    sunLight.SetSunLight();
    
    LSShopMenuMainPanel.InitializeTabIndex(scene );

    LSGameManager.Instance.celestialObject.SetCelestialObject();
    
    //-------
    // オバケ
    //-------
    ObakeManager.Instance.SaveAll();
    // For both this manager and FireworkManager, SaveAll is called before the per-scene setup.
    ObakeManager.Instance.ChangeSceneInitialSetUp();
    
    //-------
    // 花火
    //-------
    FireworkManager.Instance.SaveAll();
    FireworkManager.Instance.ChangeSceneInitialSetUp();
    // 倉庫セットアップ
    LSWarehousePanel.SettingPanel();
  }

  // シーン切り替え: 今のシーンを片付けてから、次のフレームで新しいシーンを作る
  public IEnumerator SwitchScene(scenes_id scene)
  {
    // The old scene (none before the game is playing) is cleared while CurrentScene still names it;
    // Destroy takes effect at the end of the frame, so the new scene is built on the next frame.
    if (LSGameManager.GameState == LSGameState.Playing)
      FinalizeNowScene();
    yield return null;
    LSGameManager.CurrentScene = scene;
    LSGameManager.Instance.SceneConfig = LSGameManager.Instance.GetSceneConfig(scene);
    InitializeScene(scene);
  }

  // 各シーン終了時に行う処理
  public void FinalizeNowScene()
  {
    // Clears windows, panels and the carnival before destroying scene content; the scroll holders
    // themselves stay so InitializeScene can reuse them.
    SE9UIManager.DismissAllWindow(true);
    LSPanelController.Instance.IsBuildingUtilityPanelEnabled = false;
    LSPanelController.Instance.DismissCurrent();
    if (Carnival.Instance.IsCarnivalOpen) {
      Carnival.Instance.CloseCarnival();
    }
    GameObject leftScrollObj  = GameObject.Find("LeftScrollObject");
    if (leftScrollObj != null) {
      // Destroy takes effect at the end of the frame, so destroying children while iterating the
      // transform is allowed; SwitchScene's one-frame wait lets them disappear before new prefabs
      // are added.
      foreach(Transform child in leftScrollObj.transform) {
        Destroy(child.gameObject);
      }
    }
    GameObject rightScrollObj = GameObject.Find("RightScrollObject");
    if (rightScrollObj != null) {
      foreach (Transform child in rightScrollObj.transform) {
        Destroy(child.gameObject);
      }
    }
    
    SE9Singleton<CanPopItemManager>.Instance.DestroyAllItems();
    SE9Singleton<LSBackGroundManager>.Instance.Reset();
 
    // Uses CurrentScene, which still names the scene being left, so only leaving Forest destroys
    // the river.
    switch(LSGameManager.CurrentScene){
      case scenes_id.Loft:
      break;
    case scenes_id.Forest:
      if (river != null) {
          Destroy (river);
        }
      break;
    case scenes_id.Craft:
      break;
    case scenes_id.Sweets:
      break;
    }
    
    MissionManager.Instance.Reset();
    SE9Singleton<CelestialObjectController>.Instance.PutBackCelestialObjectAtOnce();
    SE9Singleton<PetManager>.Instance.ClearPets();
    BuildingManager.Instance.ResetBuildings();
  }

  /// <summary>
  /// FindObjectsOfType returns only active loaded objects, so Honey objects that are already
  /// inactive are not visited.
  /// </summary>
  private void DeActivateHoney() {
    var honeys = FindObjectsOfType(typeof(Honey)) as Honey[];
    foreach (var honey in honeys) {
      honey.DeActivate();
    }
  }

  /// <summary>
  /// Destroys each direct child of parent at the end of the frame, the same as the holder loops in
  /// FinalizeNowScene.
  /// </summary>
  private void DestroyChildren(Transform parent) {
    foreach (Transform item in parent) {
      Destroy(item.gameObject);
    }
  }
}
