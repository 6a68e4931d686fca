/*
 * Dialog that lets the player pick one of up to three display levels for a building that cannot
 * level up further, then hands that choice to the building controller. DialogSettings must be
 * called before the buttons are used, because it stores the controller and sets which buttons are
 * visible and enabled. The doingAction flag lets only the first level choice act until Reset
 * clears it.
 */
using TallaZa.Data;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

/// <summary>
/// 建物のレベルチェンジ・ダイアログ
/// </summary>
public class LSBuildingLevelChangeDialog : SE9UIDialog
{
    public override void Reset()
    {
        doingAction = false;
        base.Reset();
    }

    /// <summary>
    /// レベルチェンジ・ダイアログの設定
    /// </summary>
    public void DialogSettings(BuildingController buildingController)
    {
        controller = buildingController;

        PlayerBuilding playerBuilding = controller.PlayerBuildingData;

        // 現在のレベル及び変更中のレベルを取得
        int playerLevel = playerBuilding.Level;        
        int? appearanceLevel = playerBuilding.AppearanceLevel;

        // 次のレベルが無い場合 かつ 現在のレベルがLv2以上の場合
        LevelBuilding nextBuilding = playerBuilding.NextLevelData;

        // Buttons are set up only when there is no next level and the level is at least 2;
        // otherwise they keep whatever state they had before. LevelChangeButtons needs at least
        // three entries.
        if ((nextBuilding == null) && (playerLevel > 1)) {
            // レベルChangeボタン数から処理を繰り返し
            for (int i = 0; i < 3; i++) {
                // 現在のレベル以下かどうか
                bool isBelow = (playerLevel <= i) ? false : true;
                // Example: level 2 with no AppearanceLevel gives i=0 shown and enabled, i=1 shown
                // but disabled, and i=2 hidden. With AppearanceLevel 1, i=0 is disabled and i=1 is
                // enabled.
                if (isBelow == true) {
                    // 現在のレベル以下
                    bool isEnabled = true;
                    // レベルChangeボタンの制御
                    if (appearanceLevel.HasValue) {
                        // appearanceLevelがnullではないので、Change中
                        if (appearanceLevel.Value == i + 1) {
                            // 今のLvとボタンのLvが同じ場合はタッチ不可
                            isEnabled = false;
                        }
                    } else {
                        // appearanceLevelがnullなので、Change中ではない。
                        if (playerLevel == i + 1) {
                            // 現在のLvとボタンのLvが同じ場合はタッチ不可
                            isEnabled = false;
                        }
                    }
                    // ボタンのisEnabled値を有効・無効に設定
                    LevelChangeButtons[i].GetComponent<UIImageButton>().isEnabled = isEnabled;
                    // ボタンのColliderにも有効・無効を設定
                    LevelChangeButtons[i].GetComponent<BoxCollider>().enabled = isEnabled;
                }
                // ボタンの表示の有無
                LevelChangeButtons[i].SetActive(isBelow);
            }
        }
    }

    private void StartBuildingLevelChange(int level)
    {
        // Only the first tap acts, so a repeated tap before Close cannot start a second level
        // change.
        if (doingAction) return;

        doingAction = true;

        controller.StartBuildingLevelChange(level);
        Close();
    }

    private void OnLevel1ButtonClicked()
    {
        StartBuildingLevelChange(1);
    }

    private void OnLevel2ButtonClicked()
    {
        StartBuildingLevelChange(2);
    }

    private void OnLevel3ButtonClicked()
    {
        StartBuildingLevelChange(3);
    }

    private BuildingController controller;

    public List<GameObject> LevelChangeButtons;

    private bool doingAction = false;
}
