/*
 * Shows a collection mission's title and its reward items each time the dialog is shown. OnShow
 * calls UpdateUI, which clears everything and then fills the title and item slots from Mission, so
 * Mission must be set before showing. A single reward goes to its own dedicated slot, while
 * several rewards fill uiItems in order, up to that array's length. The OK button raises
 * OnButtonClickEvent only once, until Reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TallaZa.Data;
public class LSDialogMissionGoalItems : SE9UIDialog
{
    public LSUILabel uiMissionTitle;                    // ミッションタイトル. ( コレクションミッションの対象アイテム名を指定 )
    public UIRewardItem uiItemForOnlyOne;               // 報酬アイテム単品時のアイテム表示
    public UIRewardItem[] uiItems;                      // 報酬アイテム表示用.
    public SE9UIGrid uiItemsGrid;                       // アイテムグリッド.
    public PlayerMission PlayerMission { get; set; }    // PlayerMission.
    public Mission Mission { get; set; }                // Mission(これはこっちでセットする).

    /// <summary>
    /// Set on the first OK click so that later clicks return early; only Reset clears it.
    /// </summary>
    private bool okClicked;
    public event Action<LSDialogMissionGoalItems, PlayerMission> OnButtonClickEvent;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override System.Collections.IEnumerator OnShow()
    {
        // The UI is filled before the base show runs, so the dialog appears with its content
        // already in place.
        UpdateUI();
        yield return StartCoroutine(base.OnShow());
    }

    public override void Close()
    {
        base.Close();
    }

    // Mission, PlayerMissionがセットされているのを前提にUI更新する.
    public void UpdateUI()
    {
        // Clearing first means nothing from a previously shown mission stays visible, whichever
        // branch follows.
        ResetUI();

        // Missionがセットされていない. UIクリアして抜ける.
        if (this.Mission == null)
        {
            return;
        }

        this.uiMissionTitle.text = this.Mission.Title;

        // ミッション報酬表示.
        if (this.Mission.Reward != null)
        {
            if (this.Mission.Reward.RewardItems != null)
            {
                this.SetRewardItems(this.Mission.Reward.RewardItems);
            }
        }

        // The sound plays only when Mission is set, because the null case returned earlier.
        SoundManager.Instance.PlaySe(SoundManager.SeType.se38);
    }

    public override void Reset()
    {
        base.Reset();
        this.okClicked = false;
        this.OnButtonClickEvent = null;
    }

    #region Private Method.

    // UIをリセットする.
    public void ResetUI()
    {
        this.uiMissionTitle.text = string.Empty;

        this.uiItemForOnlyOne.gameObject.SetActive(false);
        foreach (UIRewardItem uiItem in this.uiItems)
        {
            uiItem.gameObject.SetActive(false);
        }
    }

    // 報酬アイテム情報表示.
    private void SetRewardItems(IEnumerable<RewardItem> rewardItems)
    {
        if (!rewardItems.Any())
        {
            return;
        }

        // アイテムが1個の場合は表示設定するアイテムは「seiue001」に固定.
        if (rewardItems.Count() == 1)
        {
            // Exactly one reward goes to uiItemForOnlyOne. With two or more, only uiItems are used
            // and the single slot stays hidden.
            this.SetRewardItem(this.uiItemForOnlyOne, rewardItems.First());
        }
        else
        {
            int index = 0;
            foreach (var item in rewardItems)
            {
                this.SetRewardItem(this.uiItems[index], item);

                // uiItemsの配列決めうちにしていたので[ index < this.uiItems.Count() ]を追加
                if (++index >= this.uiItems.Count())
                {
                    break;
                }
            }
        }

        // アイテムを配置しなおす.
        this.uiItemsGrid.Reposition();
    }

    private void OnButtonClick()
    {
        if (this.okClicked)
        {
            return;
        }
        this.okClicked = true;

        if (this.OnButtonClickEvent != null)
        {
            this.OnButtonClickEvent(this, this.PlayerMission);
        }
    }

    // UIRewardItemの情報を更新します.
    private void SetRewardItem(UIRewardItem uiRewardItem, RewardItem rewardItem)
    {
        // The slot is activated only after its data has been assigned and refreshed.
        uiRewardItem.RewardItem = rewardItem;
        uiRewardItem.UpdateUI();

        uiRewardItem.gameObject.SetActive(true);
    }

    #endregion
}
