/*
 * Asset of per-scene layout settings: the scene id, floor atlas and sprite names, background
 * paths, camera zoom limits and 2D bounds, floor position, scroll prefabs with positions and
 * section counts, and preset buildings. FloorAtlas loads the floor atlas prefab from
 * LSInjectableResources or from Resources depending on useScheduledResource, and FloorSprite wraps
 * that atlas with floorSpriteName.
 */
using System;
using Object = UnityEngine.Object;
using UnityEngine;

/// <summary>
/// シーン作成の固有情報SO
/// SOはなんだよ、設定項目を見やすくするためにScriptableObjectを使ってんだよ
/// </summary>
public class SceneCompositionData : ScriptableObject
{
    /// <summary>
    /// カメラの固有情報と連動するために必要なシーンの種類
    /// </summary>
    public scenes_id sceneType;

    /// <summary>
    /// フロアのアトラス名
    /// </summary>
    public string floorAtlasPath;
    /// <summary>
    /// フロアのスプライトの名前
    /// </summary>
    public string floorSpriteName;

    /// <summary>
    /// 背景が格納されているオブジェクトのパス
    /// </summary>
    public string backgroundObjectPath;
    /// <summary>
    /// フロアのアトラスが収納されている
    /// スプライトたちがある場所
    /// </summary>
    public string floorRootPath;

    public string intrusionLeftObjectName;
    public string intrusionRightObjectName;

    /// <summary>
    /// 太陽月
    /// </summary>
    public bool noCelestialObject;

    /// <summary>
    /// シーンが追加されたらそのリソースを適応するか
    /// </summary>
    public bool useScheduledResource = true;

    #region CameraInfo

    /// <summary>
    /// カメラがうごけるアニメーション
    /// </summary>
    public float tweenAnimationDuration = 0.5f;
    /// <summary>
    /// カメラが左右にうごけるよう3D空間での補正
    /// </summary>
    public float cameraRegulation = 220f;
    /// <summary>
    /// ズームアウト時のズーム距離
    /// </summary>
    public float zoomOutLimit = -1140f;
    /// <summary>
    /// ズームイン時のズーム距離
    /// </summary>
    public float zoomInLimit = -600f;

    /// <summary>
    /// カメラの原初位置
    /// </summary>
    public float initialZoom = -1400f;
    /// <summary>
    /// 2D空間のTOP
    /// </summary>
    public float boundTop;

    /// <summary>
    /// 2D空間の左
    /// </summary>
    public float boundLeft = -200;
    /// <summary>
    /// 2D空間の右
    /// </summary>
    public float boundRight = 200;
    /// <summary>
    /// 2D空間の下
    /// </summary>
    public float boundBottom = -580;
    #endregion

    #region Floor

    public Vector3 floorPosition = new Vector3(0f, -330f, 0f);

    #endregion

    #region Makimono

    public Vector3 makimonoRightPosition = Vector3.zero;
    public Vector3 makimonoLeftPosition = Vector3.zero;

    public int leftSectionCount = 5;
    public int rightSectionCount = 5;

    public GameObject scrollLeftPrefab;
    public GameObject scrollRightPrefab;

    #endregion

    #region Buildings

    /// <summary>
    /// Inspector-editable pair of a building id and its land_x1 value, listed in presetBuildings.
    /// </summary>
    [Serializable]
    public class PresetBuilding
    {
        public buildings_id id;
        public int land_x1;
    }
    public PresetBuilding[] presetBuildings;

    #endregion

    #region NGUI

    /// <summary>
    /// Loads on every access, with no caching: from LSInjectableResources when useScheduledResource
    /// is true (the default), otherwise from Resources; returns null when nothing is found at
    /// floorAtlasPath, else the prefab's UIAtlas component.
    /// </summary>
    public UIAtlas FloorAtlas
    {
        get
        {
            GameObject atlasObject = null;
            if (useScheduledResource)
            {
                atlasObject = LSInjectableResources.Load<GameObject>(floorAtlasPath);
            }
            else
            {
                atlasObject = Resources.Load<GameObject>(floorAtlasPath);
            }
            if (atlasObject == null)
            {
                return null;
            }
            return atlasObject.GetComponent<UIAtlas>();
        }
    }

    /// <summary>
    /// Builds a new sprite wrapper on each call, so every access repeats the atlas load in
    /// FloorAtlas.
    /// </summary>
    public LSSpriteImage FloorSprite
    {
        get
        {
            return new LSSpriteImage(this.FloorAtlas, floorSpriteName);
        }
    }

    #endregion
}
