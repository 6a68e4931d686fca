/*
 * Drives one mission icon in the left panel: a sprite chosen by character type, an optional extra
 * icon and an arrow pointing to the mission's goal scene. LeftIconManager instantiates the prefab
 * and calls SetLeftIcon right away. Awake hides the arrow and the extra icon first, so they appear
 * only when SetLeftIcon or ShowCompleteArrow turns them on. A tap opens a mission info dialog for
 * the stored player mission and hides the arrow again.
 */
using System;
using UnityEngine;

/// <summary>
/// ミッションアイコン表示用のアイコンクラス
/// </summary>
public class LeftIcon : MonoBehaviour
{
    // ============================================================
    // const
    // ============================================================
    private const string ALICE_SPRITE_NAME = "icon_alice";
    /// <summary>
    /// Sprite names, one for each LeftIconType case handled in SetLeftIcon.
    /// </summary>
    private const string SALOME_SPRITE_NAME = "icon_salome";
    private const string CATAPILLAR_SPRITE_NAME = "icon_catapira";
    private const string MARC_SPRITE_NAME = "icon_mark";
    private const string LEWIS_SPRITE_NAME = "icon_lewis";
    private const string HATTER_SPRITE_NAME = "icon_hatter";
    private const string CHLOE_SPRITE_NAME = "icon_chloe";
    private const string CHESHIRE_SPRITE_NAME = "icon_cheshire";
	// ============================================================
	// public / protected members
	// ============================================================

    public LeftIconType Type { get; private set; }
    /// <summary>
    /// Public so that LeftIconManager can match icons by player mission id.
    /// </summary>
    public PlayerMission playerMissionsItem;
    /// <summary>
    /// アイコンをセットする
    /// </summary>
    public void SetLeftIcon(LeftIconType type,PlayerMission playerMissionsItem)
    {
        // アイコン画像をセット
        Type = type;

        // A type with no case here keeps whatever sprite name the prefab already had.
        switch (type)
        {
            case LeftIconType.Alice:
                sprite.spriteName = ALICE_SPRITE_NAME;
                break;

            case LeftIconType.Salome:
                sprite.spriteName = SALOME_SPRITE_NAME;
                break;

            case LeftIconType.Catapillar:
                sprite.spriteName = CATAPILLAR_SPRITE_NAME;
                break;

            case LeftIconType.Marc:
                sprite.spriteName = MARC_SPRITE_NAME;
                break;

            case LeftIconType.Lewis:
                sprite.spriteName = LEWIS_SPRITE_NAME;
                break;

            case LeftIconType.Hatter:
                sprite.spriteName = HATTER_SPRITE_NAME;
                break;

            case LeftIconType.Chloe:
                sprite.spriteName = CHLOE_SPRITE_NAME;
                break;
            case LeftIconType.Cheshire:
                sprite.spriteName = CHESHIRE_SPRITE_NAME;
                break;
        }
        this.playerMissionsItem = playerMissionsItem;
        // A missing DeadlineHour counts as 0, which does not by itself satisfy the test below.
        int continueTime = playerMissionsItem.Mission.DeadlineHour ?? 0;
        DateTime? startTime = playerMissionsItem.Mission.StartDatetime;
        DateTime? endTime = playerMissionsItem.Mission.EndDatetime;
        //ミッションタイプが通常、期限時間あり、終了日時あり、延長済みのいずれかの場合ににぎやかしアイコンを表示するように
        if (this.playerMissionsItem.Mission.MissionType == missions_mission_type.Regular ||
            continueTime != 0 || endTime != null || this.playerMissionsItem.ContinuedDateTime != null)
        {
            //いがやきしアイコンを表示させる
            nigiyakashiIcon.SetActive(true);
        }
    }
    /// <summary>
    /// 矢印クリックシーンアイコン表示
    /// </summary>
    public void ShowCompleteArrow(scenes_id sceneId)
    {
        string sceneLabel = string.Empty;
        switch (sceneId)
        {
            case scenes_id.Loft:   sceneLabel = "Common_Loft";   break;
            case scenes_id.Forest: sceneLabel = "Common_Forest"; break;
            case scenes_id.Craft:  sceneLabel = "Common_Craft";  break;
            case scenes_id.Sweets: sceneLabel = "Common_Sweets"; break;
        }
		if ( sceneLabel != string.Empty ) {
			// The arrow is shown only for Loft, Forest, Craft and Sweets; any other scene leaves
			// it untouched.
			arrow.SetActive(true);
			var localization = Localization.instance;
			// The localized template receives the localized scene name as its first argument.
			arrowLabel.text = string.Format(localization.Get("LeftIcon_ArrowLabel"), localization.Get(sceneLabel));
		}
    }
    
       // ============================================================
	// protected / private members
	// ============================================================
    [SerializeField]
    private UISprite sprite;

    [SerializeField]
    private LSUILabel arrowLabel;

    [SerializeField]
    private GameObject arrow;

    [SerializeField]
    private GameObject nigiyakashiIcon;

    /// <summary>
    /// Awake イベント
    /// </summary>
    private void Awake()
    {
        // Both start hidden. Once SetLeftIcon shows nigiyakashiIcon, no code here hides it again.
        this.arrow.SetActive(false);
        this.nigiyakashiIcon.SetActive(false);
    }

    /// <summary>
    /// アイコンタップイベント
    /// </summary>
    private void OnTap()
    {
        // The arrow is hidden after the dialog opens, so the cue disappears once the player has
        // viewed the mission.
        this.SpawnMissionInfoDialog();
        this.arrow.SetActive(false);
    }

    /// <summary>
    /// ミッション詳細ダイアログを生成する
    /// </summary>
    private void SpawnMissionInfoDialog()
    {
        // Any open window is closed first. The dialog then gets the mission before ConstructDialog
        // builds it and ShowWindow displays it.
        SE9UIManager.CloseCurrentWindow();
        var dialog = SE9UIManager.CreateWindow<LSDialogMissionInfo>();
        dialog.PlayerMission = playerMissionsItem;
        dialog.ConstructDialog();
        SE9UIManager.ShowWindow(dialog);
    }

    public void Remove()
    {
    }
}
