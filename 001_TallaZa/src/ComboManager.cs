/*
 * Finds building combos in the current scene and keeps the backgrounds drawn behind them.
 * UpdateComboMap walks the scene's sections left to right, gathers runs of adjacent finished
 * buildings, and stores the combo for every building of a matched run in comboMapInCurrentScene,
 * keyed by the building's left section. That map feeds GetBonus and the counting methods. Through
 * a flag read once in LateUpdate, it also feeds UpdateBackgrounds, which returns old background
 * objects to two pools and places one per combo. Callers load and release the actual image or
 * animation on those pooled objects through UpdateComboBackground and UnloadComboBackground.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ComboManager : MonoBehaviour
{
    /// <summary>
    /// A run holds at least MIN and at most MAX buildings. A combo needing more than MAX buildings
    /// can never match, because a run is cut off at MAX.
    /// </summary>
    public const int MIN_NUM_COMBO_BUILDINGS = 3;
    public const int MAX_NUM_COMBO_BUILDINGS = 5;
    /// <summary>
    /// Local z of the background container under the buildings object. The Forest z and the y
    /// offset are applied per background, relative to this container, in CreateComboBackground.
    /// </summary>
    public const float BACKGROUNDS_CONTAINER_Z = 6f;
    public const float FOREST_BACKGROUNDS_CONTAINER_Z = 20f;
    public const float OTHER_STREET_BACKGROUNDS_CONTAINER_Y = 30f;

    private const string COMBO_UISPRITE_PREFAB_PATH = "Prefab/Combo/ComboBackgroundPrefabUISprite";
    private const string COMBO_SSSPRITE_PREFAB_PATH = "Prefab/Combo/ComboBackgroundPrefabSsSprite";

    /// <summary>
    /// Lazy accessor: it finds an existing component, or else creates a GameObject and adds one,
    /// whose Awake assigns instance before it is returned.
    /// </summary>
    public static ComboManager Instance
    {
        get
        {
            if(instance == null)
            {
                instance = FindObjectOfType(typeof(ComboManager)) as ComboManager;
            }

            if(instance == null)
            {
                GameObject obj = new GameObject(typeof(ComboManager).Name);
                obj.AddComponent<ComboManager>();
            }

            return instance;
        }
    }

    private static ComboManager instance;

    public bool debug = false;
    /// <summary>
    /// Scratch flags used by the inner ApplyComboIfPossible to mark candidate buildings already
    /// matched; they are cleared at the start of every match attempt.
    /// </summary>
    private bool[] workFlags = new bool[MAX_NUM_COMBO_BUILDINGS];
    /// <summary>
    /// Left section of each building in a matched run mapped to its combo; UpdateComboMap rebuilds
    /// it from empty.
    /// </summary>
    private Dictionary<int, Combo> comboMapInCurrentScene;
    private GameObject backgroundsContainer;

    // UISprite格納用
    private SE9GenericObjectPool<GameObject> backgroundsPoolUISprite;

    // ssSprite格納用
    private SE9GenericObjectPool<GameObject> backgroundsPoolSsSprite;

    /// <summary>
    /// Set by UpdateComboMap and cleared by LateUpdate, so several map rebuilds in one frame cause
    /// only one background rebuild.
    /// </summary>
    private bool comboMapUpdated = false;
    
    void Awake()
    {
        // A second ComboManager destroys only its own component and leaves the first as the
        // singleton.
        if (instance != null)
        {
            SE9Logger.LogError("ComboManager already instantiated.");
            Destroy(this);
            return;
        }

        instance = this;

        comboMapInCurrentScene = new Dictionary<int, Combo>();

        // All combo backgrounds are parented here, so UpdateBackgrounds can find them by walking
        // this transform's children.
        backgroundsContainer = NGUITools.AddChild(LSGameManager.Instance.buildings);
        backgroundsContainer.transform.localPosition = new Vector3(0, 0, BACKGROUNDS_CONTAINER_Z);
        backgroundsContainer.name = "BonusBackgrounds";

        // UISpriteを格納するためのプールを生成
        backgroundsPoolUISprite = new SE9GenericObjectPool<GameObject>();

        // オブジェクトの生成方法
        backgroundsPoolUISprite.CreateLogic = () =>
        {
            GameObject obj = GameObject.Instantiate(Resources.Load(COMBO_UISPRITE_PREFAB_PATH)) as GameObject;
            obj.transform.parent = backgroundsContainer.transform;
            obj.transform.localPosition = Vector3.zero;
            return obj;
        };

        // オブジェクトの保存方法
        backgroundsPoolUISprite.SaveLogic = (GameObject obj) =>
        {
            // Clearing the atlas and disabling the widget before deactivation leaves a pooled
            // object with no atlas until it is loaded again.
            UISprite uiSprite = obj.GetComponent(typeof(UISprite)) as UISprite;
            if (uiSprite != null)
            {
                uiSprite.atlas = null;
                uiSprite.enabled = false;
            }

            obj.SetActive(false);

            return obj;
        };

        // オブジェクトの取得方法
        backgroundsPoolUISprite.GetLogic = (GameObject obj) =>
        {
            // Scale is reset so a reused object starts at unit scale, whatever was done to it
            // while it was in use.
            obj.transform.localScale = Vector3.one;
            obj.SetActive(true);

            // 再度呼び出される前に、UpdateComboBackground()が呼ばれスプライト情報がセットされる
            return obj;
        };

        // オブジェクトの削除方法
        backgroundsPoolUISprite.DestroyLogic = (GameObject obj) =>
        {
            Destroy(obj);
        };

        // ssSpriteを格納するためのプールを生成
        backgroundsPoolSsSprite = new SE9GenericObjectPool<GameObject>();

        // オブジェクトの生成方法
        backgroundsPoolSsSprite.CreateLogic = () =>
        {
            GameObject obj = GameObject.Instantiate(Resources.Load(COMBO_SSSPRITE_PREFAB_PATH)) as GameObject;
            obj.transform.parent = backgroundsContainer.transform;
            obj.transform.localPosition = Vector3.zero;
            return obj;
        };

        // オブジェクトの保存方法
        backgroundsPoolSsSprite.SaveLogic = (GameObject obj) =>
        {
            SsSprite ssSprite = obj.GetComponent(typeof(SsSprite)) as SsSprite;
            if (ssSprite != null)
            {
                ssSprite.Animation = null;
                ssSprite.enabled = false;
            }
            // The renderer is switched off along with the component; UpdateComboBackground turns
            // both back on.
            Renderer r = obj.renderer;
            if (r != null)
            {
                r.enabled = false;
            }

            obj.SetActive(false);

            return obj;
        };

        // オブジェクトの取得方法
        backgroundsPoolSsSprite.GetLogic = (GameObject obj) =>
        {
            obj.transform.localScale = Vector3.one;
            obj.SetActive(true);

            // 再度呼び出される前に、UpdateComboBackground()が呼ばれスプライト情報がセットされる
            return obj;
        };

        // オブジェクトの削除方法
        backgroundsPoolSsSprite.DestroyLogic = (GameObject obj) =>
        {
            Destroy(obj);
        };

        // Building the first map here lets the first LateUpdate already place backgrounds.
        UpdateComboMap();
    }

    /// <summary>
    /// Only Loft buildings earn a bonus. Every building of a matched run has its own key, so each
    /// one gets the combo's bonus: a BonusPercent of 25 returns 0.25, and a building outside any
    /// combo returns 0.
    /// </summary>
    public float GetBonus(PlayerBuilding bldg)
    {
        if(bldg.SceneId != scenes_id.Loft)
        {
            return 0;
        }
        Combo combo;
        comboMapInCurrentScene.TryGetValue(bldg.LeftSection, out combo);

        if(combo == null)
        {
            return 0;
        }
        return combo.BonusPercent / 100.0f;
    }

    void LateUpdate()
    {
        // 移動後にフレームあたま1回コールする
        if (comboMapUpdated)
        {
            UpdateBackgrounds();
            comboMapUpdated = false;
        }
    }
    
    public void UpdateComboMap()
    {
        comboMapInCurrentScene.Clear();

        // Clearing the map and still raising the flag makes the next LateUpdate put away every
        // background without placing new ones.
        if (LSGameManager.CurrentScene == scenes_id.Warehouse)
        {
            // 倉庫シーンは背面に建物がないため処理だけ通す
            comboMapUpdated = true;
            return;
        }

        PlayerBuildingSet.SearchResult<PlayerBuilding> playerBuildings
            = LSGameManager.GameContext.ActiveStreet.PlayerBuildings
            .GetAllInScene(LSGameManager.CurrentScene, false, true, false);

        // ComboSet はコンテクスト固有のデータではないので友達街でも使う
        ComboSet combos = LSGameManager.GameContext.Combos;

        List<KeyValuePair<Combo, Building[]>> combosToRequiredBuildings
            = new List<KeyValuePair<Combo, Building[]>>();

        // Largest combos come first, so the per-run search tries the combo needing the most
        // buildings before smaller ones and stops at the first match.
        foreach (Combo combo in combos.OrderByDescending(x => x.NumComboBuildings))
        {
            // 組み合わせに必要な建物の一覧。
            // 省略できるが、何度も最終リストが参照され得るので配列に変換した方が効率がよい
            combosToRequiredBuildings.Add(
                new KeyValuePair<Combo, Building[]>(combo, combo.GetRequiredBuildings().ToArray()));
        }

        // 座標をキーに建物を引くためのテーブルを作る
        Dictionary<int, PlayerBuilding> leftSectionToBuildings = new Dictionary<int, PlayerBuilding>();
        foreach (PlayerBuilding bldg in playerBuildings)
        {
            // Sleeping buildings are left out of the table, so they break any run they sit in;
            // when viewing a friend's data they count like any other building.
            if (bldg.IsSleepBuilding && LSGameManager.CurrentData != DataType.Friend)
            {
                // スリープ中の建物の場合は表示しない
                continue;
            }

            leftSectionToBuildings[bldg.LeftSection] = bldg;
        }

        LSSectionManager sm = SE9Singleton<LSSectionManager>.Instance;

        // 組み合わせの可能性を考慮しながら幅を走査し、可能な建物に組み合わせを適用する
        int minimumSection = sm.GetSceneMinimumSection(LSGameManager.CurrentScene);
        int maximumSection = sm.GetSceneMaxSection(LSGameManager.CurrentScene);
        // A run is tried at every section, with the upper bound exclusive. Sections that aren't a
        // building's left edge, or whose building already belongs to a combo, return at once, so
        // each building joins at most one combo and runs further left are matched first.
        for (int section = minimumSection; section < maximumSection; section++)
        {
            ApplyComboIfPossible(section, combosToRequiredBuildings, leftSectionToBuildings);
        }

        // 取得した「comboMapInCurrentScene」をコンソールに出力
        if (debug)
        {
            foreach (KeyValuePair<int, Combo> map in comboMapInCurrentScene)
            {
                SE9Logger.LogDebug("combo: section" + map.Key + " => " + map.Value);
            }
        }

        comboMapUpdated = true;
    }

    /// <summary>
    /// Rebuilds the full count on every call. Returns 0 when no combo is mapped, when the id is
    /// unknown, or when that combo isn't present.
    /// </summary>
    public int GetComboNum(int combo_id)
    {
        Dictionary<Combo, int> d = this.ComboCountDictionary();
        Combo combo = LSGameManager.GameContext.Combos.Get(combo_id);

        if (d != null && combo != null && d.ContainsKey(combo))
        {
            return d[combo];
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Sums the per-combo counts from ComboCountDictionary, so a combo found twice in the scene
    /// adds 2. Returns 0 when the map is empty.
    /// </summary>
    public int GetAllComboCount()
    {
        Dictionary<Combo, int> d = this.ComboCountDictionary();

        int rt = 0;
        if (d != null)
        {
            foreach (int nn in d.Values)
            {
                rt += nn;
            }
        }

        return rt;
    }

    /// <summary>
    /// Collects a run of up to MAX adjacent buildings starting exactly at leftSectionOfCombo. A
    /// building that is missing, under construction, deploying or already combined ends the run.
    /// With fewer than MIN collected, nothing is applied; otherwise the run stops there. Example:
    /// buildings of widths 2, 1 and 3 at sections 10, 12 and 13, with nothing at 16, give a run of
    /// three.
    /// </summary>
    private void ApplyComboIfPossible(int leftSectionOfCombo,
        List<KeyValuePair<Combo, Building[]>> combosToRequiredBuildings,
        Dictionary<int, PlayerBuilding> leftSectionToBuildings)
    {
        // 青天井やめ
        List<PlayerBuilding> playerBldgs = new List<PlayerBuilding>();

        int currentSection = leftSectionOfCombo;
        int i;
        for (i = 0; i < MAX_NUM_COMBO_BUILDINGS; i++)
        {
            if (!leftSectionToBuildings.ContainsKey(currentSection))
            {
                // 必要な建物はもう建っていない
                if (i >= MIN_NUM_COMBO_BUILDINGS)
                {
                    break;
                }

                // 組み合わせの条件を満たす建物の一覧内に欠損
                return;
            }

            PlayerBuilding playerBldg = leftSectionToBuildings[currentSection];
            if (playerBldg.Status == player_buildings_status.UnderConstructing
                || playerBldg.Status == player_buildings_status.Deploying)
            {
                // 工事中 or 配置中の場合、ビルド中のフラグが落ちたらもう１度チェックがかかるので飛ばす
                if (i >= MIN_NUM_COMBO_BUILDINGS)
                {
                    break;
                }

                // 組み合わせの条件を満たす建物の一覧内に欠損
                return;
            }

            // 既に別のコンボが当たっている
            if (comboMapInCurrentScene.ContainsKey(playerBldg.LeftSection))
            {
                if (i < MIN_NUM_COMBO_BUILDINGS)
                {
                    return;
                }
                else
                {
                    break;
                }
            }

            // The next building must start right after this one: a width-2 building at section 10
            // makes the next lookup section 12.
            playerBldgs.Add(playerBldg);

            // 走査を進める
            currentSection += playerBldg.Width;
        }

        // ＤＰの量のコンボが多い順にチェック
        {
            // 必要な建物を満たせるか調べる
            foreach (KeyValuePair<Combo, Building[]> comboAndRequiredBuildings in combosToRequiredBuildings)
            {
                // 要求している建物数と、実際に見つかった建物数を比較し、条件を満たしているかチェック
                if (comboAndRequiredBuildings.Key.NumComboBuildings > playerBldgs.Count)
                {
                    continue;
                }

                // The first combo that matches wins. Because the list is sorted by size, a run
                // that fits a five-building combo never gets a smaller one instead.
                if (ApplyComboIfPossible(comboAndRequiredBuildings, playerBldgs, leftSectionToBuildings))
                {
                    // フィーバーが見つかったときはすでに全体に適用されているので検索を中断する
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Checks whether the first NumComboBuildings buildings of the run hold exactly the combo's
    /// required buildings, in any order, using each candidate once, so a combo requiring the same
    /// building twice needs two copies. On success, each of those buildings is mapped to the combo
    /// and true is returned. Buildings past that count stay unmapped and can start a later run.
    /// Example: required {C, A, B} matches the run A, B, C, D, but fails against A, A, C because B
    /// is missing.
    /// </summary>
    private bool ApplyComboIfPossible(
        KeyValuePair<Combo, Building[]> comboAndRequiredBuildings,
        List<PlayerBuilding> playerBldgs,
        Dictionary<int, PlayerBuilding> leftSectionToBuildings)
    {
        // 古いフラグの残滓を掃除
        bool[] requireFlagsMet = workFlags;
        // All MAX flags are reset, because the array is shared across calls and a previous attempt
        // may have left some set.
        for (int i = 0; i < MAX_NUM_COMBO_BUILDINGS; i++)
        {
            requireFlagsMet[i] = false;
        }

        int requireCount = comboAndRequiredBuildings.Key.NumComboBuildings;

        // 要求される建物を、見つかった候補から探す
        for (int i = 0; i < requireCount; i++)
        {
            Building required = comboAndRequiredBuildings.Value[i];
            bool found = false;

            for (int j = 0; j < requireCount; j++)
            {
                // 他の要求と重複の無いようにする
                // 同じIDで2体以上配置された時は条件となる建物数も複数にすること
                if (!requireFlagsMet[j] && playerBldgs[j].BuildingData.Equals(required))
                {
                    found = requireFlagsMet[j] = true;
                    break;
                }
            }

            if (!found)
            {
                return false;
            }
        }

        int count = 0;
        foreach (PlayerBuilding bldg in playerBldgs)
        {
            if (requireCount > count)
            {
                // ★仕様：　同じ行内に重複して建物がある場合は重複させない
                comboMapInCurrentScene[bldg.LeftSection] = comboAndRequiredBuildings.Key;
            }

            count++;
        }

        return true;
    }

    /// <summary>
    /// Puts every active background back into the pool matching its sprite component. It then walks
    /// the sections and creates one background at each mapped section, jumping ahead by the combo's
    /// Width, so later keys within that width get none.
    /// </summary>
    private void UpdateBackgrounds()
    {
        // poolに登録するのみで削除はしない
        // 背景画像をコンボの条件を満たさないレイアウトに設置してそいつに対してフィーバーを実行して、レイアウトを戻す。
        // そうすると背景画像が一つ消えずに残るので対処。
        foreach (Transform t in backgroundsContainer.transform)
        {
            // Inactive children are already in a pool, so only active ones are saved.
            if (!t.gameObject.activeSelf)
            {
                continue;
            }
            if (t.gameObject.GetComponent<UISprite>() != null)
            {
                backgroundsPoolUISprite.Save(t.gameObject);
            }
            else if (t.gameObject.GetComponent<SsSprite>() != null)
            {
                backgroundsPoolSsSprite.Save(t.gameObject);
            }
        }

        LSSectionManager sm = SE9Singleton<LSSectionManager>.Instance;
        for (int section = sm.GetSceneMinimumSection(LSGameManager.CurrentScene);
                section < sm.GetSceneMaxSection(LSGameManager.CurrentScene); )
        {
            if (!comboMapInCurrentScene.ContainsKey(section))
            {
                section++;
                continue;
            }

            Combo combo = comboMapInCurrentScene[section];

            // 背景画像を生成
            CreateComboBackground(combo, section);

            section += combo.Width;
        }
    }

    // 背景画像を生成
    private void CreateComboBackground(Combo combo, int section)
    {
        // 背景用オブジェクトを取得
        GameObject obj = null;
        // A still image takes precedence: the animation pool is used only when no positive image
        // id is set, and with neither id set no background is made.
        if (combo.BackgroundImageSpriteId != null && combo.BackgroundImageSpriteId > 0)
        {
            // 静止画背景
            obj = backgroundsPoolUISprite.Get();
            // Old sprite data is dropped here; the image or animation itself is loaded by
            // UpdateComboBackground.
            obj.GetComponent<UISprite>().atlas = null;
        }
        else if (combo.BackgroundAnimationAssetBundleId != null && combo.BackgroundAnimationAssetBundleId > 0)
        {
            // アニメ背景
            obj = backgroundsPoolSsSprite.Get();
            obj.GetComponent<SsSprite>().Animation = null;
        }

        if (obj == null)
        {
            return;
        }

        // 背景の yとｚ軸位置を設定
        float y = 0;
        float z = 0;
        // Positions are local to the container, which already sits at z 6. Forest backgrounds get
        // y 30 and z 20; Craft and Sweets get y 30 and z 0; every other scene gets 0 and 0.
        switch (LSGameManager.CurrentScene)
        {
        case scenes_id.Forest:
            // Y軸オフセット
            y = OTHER_STREET_BACKGROUNDS_CONTAINER_Y;
            z = FOREST_BACKGROUNDS_CONTAINER_Z;
            break;
        case scenes_id.Craft:
        case scenes_id.Sweets:
            y = OTHER_STREET_BACKGROUNDS_CONTAINER_Y;
            break;
        }

        // 背景の位置を設定
        obj.transform.localPosition = new Vector3(LSMoveObjectUtil.ConvertSectionNumberToXPosition(section), y, z);

        // 他の背景から操作できるようにコンボデータをセットしておく
        LSInvisibleSprite invisibleSprite = obj.GetComponent<LSInvisibleSprite>();
        if (invisibleSprite != null)
        {
            invisibleSprite.isCombo = true;
            invisibleSprite.combosTableItem = combo;
            invisibleSprite.OnSpriteChanged();
        }
    }

    /// <summary>
    /// Loads the combo's background into the component matching its type and makes it visible. The
    /// image branch wins when both ids are positive, and neither component is touched when both are
    /// unset.
    /// </summary>
    public void UpdateComboBackground(Combo combo, UISprite uiSprite, SsSprite ssSprite)
    {
        if (combo.BackgroundImageSpriteId != null && combo.BackgroundImageSpriteId > 0)
        {
            // 静止画背景
            combo.LoadBackgroundSpriteTo(uiSprite);
            uiSprite.enabled = true;
            // A BottomLeft pivot anchors the image's corner at the position set by
            // CreateComboBackground; MakePixelPerfect then sizes the widget to the sprite.
            uiSprite.pivot = UIWidget.Pivot.BottomLeft;
            uiSprite.MakePixelPerfect();
            uiSprite.alpha = 1f;
        }
        else if (combo.BackgroundAnimationAssetBundleId != null && combo.BackgroundAnimationAssetBundleId > 0)
        {
            // アニメ背景
            combo.LoadBackgroundAnimationTo(ssSprite);
            ssSprite.enabled = true;
            ssSprite.transform.localScale = Vector3.one;
            Renderer r = ssSprite.renderer;
            if (r != null)
            {
                r.enabled = true;
            }
        }
    }

    /// <summary>
    /// Releases only what is actually loaded. The reference release runs only when the sprite still
    /// held an atlas or animation, so calling this twice on the same object releases once.
    /// </summary>
    public void UnloadComboBackground(Combo combo, UISprite uiSprite, SsSprite ssSprite)
    {
        bool doDeferenceCount = false;

        if (combo.BackgroundImageSpriteId != null && combo.BackgroundImageSpriteId > 0)
        {
            // 静止画
            if (uiSprite != null && uiSprite.atlas != null)
            {
                uiSprite.spriteName = null;
                uiSprite.atlas = null;

                doDeferenceCount = true;
            }
        }
        else if (combo.BackgroundAnimationAssetBundleId != null && combo.BackgroundAnimationAssetBundleId > 0)
        {
            // アニメ
            if (ssSprite != null && ssSprite.Animation != null)
            {
                ssSprite.Animation = null;

                doDeferenceCount = true;
            }
        }

        if (doDeferenceCount)
        {
            // 参照カウントを減算
            combo.UnloadBackgroundsIfNoReferences();
        }
    }

    // コンボの建物配置情報を作る。計算コストが割とシャレにならないので注意
    public Dictionary<Combo, int> ComboCountDictionary()
    {
        // Combos are counted by entity id rather than by reference, so map entries with the same
        // combo id add to one count.
        Dictionary<Combo, int> ddd = new Dictionary<Combo, int>(new TallaZa.Data.EntityIdEqualityComparer<Combo>());
        Combo com = new Combo();

        // Returns null, not an empty dictionary, when no combo is mapped; both callers treat that
        // as zero.
        if (comboMapInCurrentScene.Count() > 0)
        {
            LSSectionManager sm = SE9Singleton<LSSectionManager>.Instance;
            // Each mapped section counts one occurrence and skips the combo's Width, so a combo
            // whose Width covers its other keyed sections is counted once. Unmapped sections
            // advance by one, and the upper bound is inclusive here.
            for (int section = sm.GetSceneMinimumSection(LSGameManager.CurrentScene);
                    section <= sm.GetSceneMaxSection(LSGameManager.CurrentScene); )
            {
                if (comboMapInCurrentScene.ContainsKey(section))
                {
                    com = comboMapInCurrentScene[section];
                    section += com.Width;

                    if (ddd.ContainsKey(com))
                    {
                        ddd[com]++;
                    }
                    else
                    {
                        ddd.Add(com, 1);
                    }
                }
                else
                {
                    section++;
                }
            }
        }
        else
        {
            ddd = null;
        }

        return ddd;
    }
}
