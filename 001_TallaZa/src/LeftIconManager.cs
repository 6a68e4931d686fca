/*
 * Keeps the list of mission icons laid out by a UIGrid in the left panel. Awake must run before
 * any other member, because it creates the list and finds the grid. SetIcon adds icons, the
 * IsExist overloads and GetLeftIcon search them in order, ShowCompleteArrow forwards to one icon,
 * and RemoveIcon and Reset take icons away. SetIcon and RemoveIcon call Reposition so the grid
 * lays out the remaining children again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ミッションアイコン表示を管理するクラス
/// </summary>
public class LeftIconManager : MonoBehaviour
{
	// ============================================================
	// const
	// ============================================================
    private const string LEFT_ICON_PATH = "Prefab/LeftPanel/LeftIcon";

	// ============================================================
	// public / protected members
	// ============================================================

    /// <summary>
    /// 数を取得する
    /// </summary>
    public int IconCount
    {
        get
        {
            return this.iconList.Count;
        }
    }

    /// <summary>
    /// Awake イベント
    /// </summary>
    private void Awake()
    {
        // The UIGrid must sit on the same GameObject. Sorting is turned off so the grid keeps
        // icons in the order they were added.
        iconList = new List<GameObject>();
        this.uiGrid = this.gameObject.GetComponent<UIGrid>();
        this.uiGrid.sorted = false;
    }

    /// <summary>
    /// リセットする
    /// </summary>
    public void Reset()
    {
        foreach (var icon in iconList)
        {
            // Detaching before Destroy takes the icon out of the grid's children at once, because
            // Destroy only takes effect at the end of the frame.
            icon.transform.parent = null;
            Destroy(icon);
        }

        // Unlike SetIcon and RemoveIcon, Reset does not call Reposition.
        iconList = new List<GameObject>();
    }

    /// <summary>
    /// アイコンをセットする
    /// </summary>
    public void SetIcon(LeftIconType type, PlayerMission playerMission)
    {
        // The prefab is loaded from Resources on every call and cast to GameObject.
        var icon = Instantiate(Resources.Load(LEFT_ICON_PATH)) as GameObject;

        icon.transform.parent = gameObject.transform;

        // Each new icon starts 100 units below the previous one, e.g. with two icons already
        // listed the third starts at y = -200, before Reposition lays out the grid.
        icon.transform.localPosition = new Vector3(0, -100 * iconList.Count, 0f);
        icon.transform.localScale = new Vector3(1.2f, 1.2f, 1f);

        icon.GetComponent<LeftIcon>().SetLeftIcon(type,playerMission);

        iconList.Add(icon);

        this.uiGrid.Reposition();
    }

    /// <summary>
    /// あるアイコンが存在するか
    /// </summary>
    public bool IsExist(LeftIconType type)
    {
        foreach (var icon in iconList)
        {
            if (icon.GetComponent<LeftIcon>().Type == type)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 指定されたプレイヤーミッションが存在するか
    /// </summary>
    public bool IsExist(PlayerMission playerMission)
    {
        // Icons are matched by player mission id, not by reference.
        return GetLeftIcon(playerMission.Id) != null;
    }

    /// <summary>
    /// LeftIcon を取得する
    /// </summary>
    private LeftIcon GetLeftIcon(int player_missions_id)
    {
        foreach (var icon in iconList) {
            var leftIcon = icon.GetComponent<LeftIcon>();
            // The first icon whose stored mission has this id is returned.
            if(leftIcon.playerMissionsItem.Id == player_missions_id)
            {
                return leftIcon;
            }
        }
        return null;
    }

    /// <summary>
    /// completeアイコンをセットする
    /// </summary>
    public void ShowCompleteArrow(PlayerMission playerMission)
    {
        var leftIcon = GetLeftIcon(playerMission.Id);
        var sceneId = playerMission.Mission.GoalSceneId ;
        // Nothing happens if no icon matches or the mission has no goal scene.
        if (leftIcon != null && sceneId != null)
        {
            leftIcon.ShowCompleteArrow( sceneId.Value );
        }
    }

    /// <summary>
    /// アイコンを削除する
    /// </summary>
    public void RemoveIcon(int player_missions_id)
    {
        var leftIcon = GetLeftIcon(player_missions_id);
        if (leftIcon != null) {
            // Detached before Destroy for the same reason as in Reset, so the Reposition below
            // leaves it out.
            leftIcon.transform.parent = null;
            iconList.Remove(leftIcon.gameObject);
            Destroy(leftIcon.gameObject);
        }
        this.uiGrid.Reposition();
    }


	// ============================================================
	// protected / private members
	// ============================================================
    private List<GameObject> iconList;

    private UIGrid uiGrid;
}
