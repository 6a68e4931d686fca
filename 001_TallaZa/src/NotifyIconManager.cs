/*
 * Keeps the objects the player should head to for available missions, and each frame shows the
 * left or right notify icon when any of them is off-screen on that side. The objects are doors of
 * other scenes, each marked with a pooled gate arrow, plus residents whose Quest icon is on.
 * SetWaitingMissionObjects rebuilds this list; Initialize hooks it to scene switches and to
 * MissionPopUpManager.OnPopUpUpdated. Update then calls SetTargets to split the list by the
 * camera's x. Start must run first, since it creates the lists, the dictionary and the pool.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NotifyIconManager : SE9Singleton<NotifyIconManager>
{
	/// <summary>
	/// Stays null until the first SetWaitingMissionObjects. isActiveIcon only becomes true after
	/// this list is assigned, so Update never reads it before then.
	/// </summary>
	private List<GameObject> waitingMissionObjects;

    /// <summary>
    /// 通知アイコンを表示しているか否かのフラグ
    /// </summary>
	private bool isActiveIcon = false;
    
    /// <summary>
    /// One arrow per scene id, so several missions in the same scene share one arrow.
    /// </summary>
    private Dictionary<scenes_id, GameObject> arrowObject;

	public List<GameObject> LeftTargets { get; private set; }
	public List<GameObject> RightTargets { get; private set; }
	public bool ActiveLeftIcon { get; private set; }
	public bool ActiveRightIcon { get; private set; }

	GameObject leftIcon;
	GameObject rightIcon;
	public enum WaitingMissionDirection
	{
		Left,
		Right,
	}

    SE9GenericObjectPool<GameObject> gateIconPool;

	void Start ()
	{
        this.arrowObject = new Dictionary<scenes_id, GameObject>();
		this.LeftTargets = new List<GameObject>();
		this.RightTargets = new List<GameObject>();
		this.ActiveLeftIcon = false;
		this.ActiveRightIcon = false;
		this.SetIcon();

        this.gateIconPool = new SE9GenericObjectPool<GameObject>();
        // Instantiates the GateArrow prefab under the object tagged IconsContainer. When saved,
        // pooled arrows are moved under this manager.
        this.gateIconPool.CreateLogic = () => {
            GameObject iconController = GameObject.FindWithTag("IconsContainer");
            GameObject res = Resources.Load("UI/MissionNotifyIcon/GateArrow") as GameObject;
            var result = NGUITools.AddChild(iconController, res);
            return result;
        };
        this.gateIconPool.DestroyLogic = (GameObject go) => 
        {
            Destroy(go);
        };
    }

    private void OnDestroy()
    {
        // Unsubscribing is skipped while the application quits or a level loads.
        if (!LSGameManager.applicationQuit && !Application.isLoadingLevel)
        {
            if (LSGameManager.Instance != null)
            {
                LSGameManager.Instance.OnSceneSwitched -= this.SetWaitingMissionObjects;
            }
            SE9Singleton<MissionPopUpManager>.Instance.OnPopUpUpdated -= this.OnPopUpUpdated;
        }
    }

    private void HideArrow()
    {
		foreach (GameObject obj in this.arrowObject.Values) 
		{
			this.SavePoolObject (obj);
		}
		
        this.arrowObject.Clear();
    }

    public GameObject GetPoolObject()
    {
        var result = this.gateIconPool.Get(false);
        result.SetActive(true);
        return result;
    }

    public void SavePoolObject(GameObject obj)
    {
        obj.SetActive(false);
        obj.transform.parent = this.transform;
        this.gateIconPool.Save(obj);
    }

    /// <summary>
    /// 移動を案内する対象のオブジェクトを設定する
    /// </summary>
    public void SetWaitingMissionObjects()
    {
		// The first call creates the list. Later calls clear it and return every arrow to the pool
		// before rebuilding.
		if (this.waitingMissionObjects == null)
		{
			this.waitingMissionObjects = new List<GameObject>();
		}
		else
		{
			this.waitingMissionObjects.Clear();
            this.HideArrow();
		}
		// Outside player data or during the opening, the icons are hidden and Update stops doing
		// work.
		if (LSGameManager.CurrentData != DataType.Player || LSGameManager.GameState == LSGameState.Opening)
		{
            this.HideIcons();
            this.isActiveIcon = false;
			return;
		}

		var missionPopUpManager = SE9Singleton<MissionPopUpManager>.Instance;
        var activePopUps = missionPopUpManager.ActivePopUps;
        this.isActiveIcon = activePopUps.Count > 0;
		if (this.isActiveIcon == false)
		{
			this.HideIcons();
			return;
		}

        foreach (var popUp in missionPopUpManager.ActivePopUps)
        {
			var mission = popUp.Mission;
			var sceneId = mission.SceneId;
			// Missions in MY_STREET get no arrow. A scene that already has an arrow is skipped
			// because its door is already in the list.
			if (sceneId == scenes_id.MY_STREET || this.arrowObject.ContainsKey(sceneId))
			{
				continue;
			}
			
			var targetMission = BuildingManager.Instance.GetDoorObject(sceneId) ;
			if (targetMission != null)
			{
                GameObject go = this.GetPoolObject();
				var iconController = go.GetComponent(typeof(GateArrowController)) as GateArrowController;
                iconController.Initialize(targetMission, 420f);
                iconController.SetArrow(true);
                this.arrowObject.Add(sceneId, iconController.gameObject);
                
				this.waitingMissionObjects.Add(targetMission);
			}
        }

        // Residents are added whatever their scene. Their Quest icons were already switched on by
        // PopUpUpdate before it raised OnPopUpUpdated.
        var residentIconControllers = FindObjectsOfType(typeof(ResidentIconController)) as ResidentIconController[];
		var missionResidents = residentIconControllers
			.Where(i => i.IconIsActive(ResidentIconType.Quest) == true)
			.ToList();
		foreach (var controller in missionResidents)
		{
			this.waitingMissionObjects.Add(controller.gameObject);
		}
	}
	
	/// <summary>
	/// アイコンのセット
	/// </summary>
	private void SetIcon()
	{
		// Each icon is looked up by tag once and hidden. Update calls this every frame, so a lost
		// reference is looked up again.
		if (this.leftIcon == null)
		{
			this.leftIcon = GameObject.FindWithTag("NotifyIconLeft");
			this.leftIcon.SetActive(false);
		}
		if (this.rightIcon == null)
		{
			this.rightIcon = GameObject.FindWithTag("NotifyIconRight");
			this.rightIcon.SetActive(false);
		}
	}

	/// <summary>
	/// 案内アイコンを表示するか判定する
	/// </summary>
	private void Update()
	{
		if (isActiveIcon == false)
            return;

		this.SetIcon();
        this.SetTargets();

		if (this.LeftTargets.Count > 0)
		{
			this.ActiveLeftIcon = true;
			if (this.leftIcon != null)
			{
				this.leftIcon.SetActive(true);
			}
		}
		else
		{
			this.ActiveLeftIcon = false;
			if (this.leftIcon != null)
			{
				this.leftIcon.SetActive(false);
			}
		}
		
		// The right icon is also hidden while the main menu is open; the left icon has no such
		// check.
		if (this.RightTargets.Count > 0 && MainMenuController.Instance.IsMenuOpen() == false)
		{
			this.ActiveRightIcon = true;
			if (this.rightIcon != null)
			{
				this.rightIcon.SetActive(true);
			}
		}
		else
		{
			this.ActiveRightIcon = false;
			if (this.rightIcon != null)
			{
				this.rightIcon.SetActive(false);
			}
		}
	}

    /// <summary>
    /// Stops scrolling and cancels any running camera move before yielding on the move in front of
    /// t.
    /// </summary>
    public IEnumerator MoveCamera(Transform t)
    {
        LSScrollManager scrollManager = SE9Singleton<LSScrollManager>.Instance;
        scrollManager.StopScroll();
        scrollManager.CancelMoveCameraCoroutine();
        yield return SE9Singleton<LSScrollManager>.Instance.MoveCameraInFrontOf(t, true);
    }

    /// <summary>
    /// 初期化する
    /// </summary>
    public void Initialize()
    {
        // Set anew after a scene switch: the pop-ups' own update, which sets them first, would otherwise be hidden.
        LSGameManager.Instance.OnSceneSwitched += this.SetWaitingMissionObjects;
        SE9Singleton<MissionPopUpManager>.Instance.OnPopUpUpdated += this.OnPopUpUpdated;
    }

    /// <summary>
    /// 表示するアイコンを作成する
    /// </summary>
	public void SetTargets()
	{
		// The camera's local x is the line that divides left targets from right ones.
		Vector3 tapPosition = LSGameManager.Instance.main3dCamera.transform.localPosition;
		float tapPositionX = tapPosition.x;
        
		this.LeftTargets.Clear();
		this.RightTargets.Clear();
        
		foreach (var target in this.waitingMissionObjects)
		{
			// Destroyed objects compare equal to null in Unity and are skipped.
			if (target == null)
                continue;

			float targetPositionX = target.transform.localPosition.x;
			
            // Visible targets are excluded, so the icons only point at off-screen objects. An
            // off-screen target at exactly the camera's x falls into neither list.
            bool isVisibleObject = SE9Singleton<LSScrollManager>.Instance.IsVisibleOnMainCamera(target.transform, 0f, true);
			if (isVisibleObject)
                continue;
			
			if (targetPositionX < tapPositionX)
				this.LeftTargets.Add(target);
			else if (targetPositionX > tapPositionX)
				this.RightTargets.Add(target);
		}
	}

	/// <summary>
	/// アイコンを非表示
	/// </summary>
	private void HideIcons()
	{
		if (this.leftIcon != null)
		{
			this.leftIcon.SetActive(false);
		}
		if (this.rightIcon != null)
		{
			this.rightIcon.SetActive(false);
		}
	}

    /// <summary>
    /// ミッションのポップアップ情報が更新された時に発生するイベント
    /// </summary>
    void OnPopUpUpdated(MissionPopUpManager sender)
    {
        this.SetWaitingMissionObjects();
    }
}
