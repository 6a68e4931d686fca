/*
 * Shows a mission's goal: its title, its coin, marble and heart rewards, and an animated navigator
 * sprite. ConstructDialog looks up the Mission by playerMission.MissionId, so playerMission must
 * be set before it runs. Each reward section is shown only when its amount is non-null, and the
 * reward grid is repositioned afterwards. The OK button raises OnButtonClickEvent at most once,
 * until Reset clears the flag and the listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TallaZa.Data;

/// <summary>
/// ミッション目標ダイアログを管理します。
/// </summary>
public class LSDialogMissionGoal : SE9UIDialog
{
    #region Serialized Fields

    /// <summary>
    /// 報酬リスト親オブジェクトのグリッドコンポーネント
    /// </summary>
    [SerializeField]
    private SE9UIGrid rewardGrid;

    /// <summary>
    /// 目標を表示するラベル。
    /// </summary>
    [SerializeField]
    private LSUILabel missionTitle;

    /// <summary>
    /// コイン報酬親
    /// </summary>
    [SerializeField]
    private GameObject coinReward;

    /// <summary>
    /// 報酬額
    /// </summary>
    [SerializeField]
    private LSUILabel coinAmount;

    /// <summary>
    /// マーブル報酬親
    /// </summary>
    [SerializeField]
    private GameObject marbleReward;

    /// <summary>
    /// 報酬額
    /// </summary>
    [SerializeField]
    private LSUILabel marbleAmount;

    /// <summary>
    /// ハート報酬親
    /// </summary>
    [SerializeField]
    private GameObject heartReward;

    /// <summary>
    /// 報酬額
    /// </summary>
    [SerializeField]
    private LSUILabel heartAmount;

    /// <summary>
    /// ナビゲータスプライト。
    /// </summary>
    [SerializeField]
    private NpcSprite naviSprite;

    #endregion Serialized Fields

    #region Fields

    /// <summary>
    /// Must be assigned before ConstructDialog runs; it is also the value passed to
    /// OnButtonClickEvent listeners.
    /// </summary>
    public PlayerMission playerMission;

    private Mission targetMission;
    
    /// <summary>
    /// Set on the first OK click so that later clicks return early; only Reset clears it.
    /// </summary>
    private bool okClicked;

    #endregion Fields

    #region Events

    /// <summary>
    /// OKボタンが押下された際に通知されます。
    /// </summary>
    public event Action<LSDialogMissionGoal, PlayerMission> OnButtonClickEvent;

    #endregion Events

    //--------------------------------------------------
    // SE9UIDialog implementation

    #region SE9UIDialog implementation

    protected override void Awake()
    {
        base.Awake();
    }

    #endregion SE9UIDialog implementation

    public IEnumerator ConstructDialog()
    {
        targetMission = LSGameManager.GameContext.Missions.Get(playerMission.MissionId);
        missionTitle.text = targetMission.Title;

        if (targetMission.Reward.Coin != null)
        {
            coinAmount.text = targetMission.Reward.Coin.ToString();
            coinReward.SetActive(true);
        }
        else { coinReward.SetActive(false); }

        if (targetMission.Reward.Marble != null)
        {
            marbleAmount.text = targetMission.Reward.Marble.ToString();
            marbleReward.SetActive(true);
        }
        else { marbleReward.SetActive(false); }

        if (targetMission.Reward.Heart != null)
        {
            heartAmount.text = targetMission.Reward.Heart.ToString();
            heartReward.SetActive(true);
        }
        else { heartReward.SetActive(false); }

        // Called after all three SetActive calls, so the layout sees the final visibility of each
        // reward section.
        rewardGrid.Reposition();

        // NOTE ダイアログ表示時にナビゲータを紐付けしている
        var navId = targetMission.NavigatorCharacterId;
        // A null or zero navigator id hides the sprite. Otherwise the id picks the motion:
        // CaterpillarQuest for Caterpillar, SalomeBroom for Salome and Happy for any other
        // navigator.
        if (navId == null || navId == 0)
        {
            naviSprite.SetVisibility(false);
        }
        else
        {
            naviSprite.CharacterId = (characters_id)targetMission.NavigatorCharacterId;
            naviSprite.SetVisibility(true);

            var anmType = navId == (int)characters_id.Caterpillar ? CharacterMotionType.CaterpillarQuest :
                                     navId == (int)characters_id.Salome ? CharacterMotionType.SalomeBroom :
                                                                          CharacterMotionType.Happy;
            naviSprite.SetBaseMotion(anmType);
        }

        // Plays the sound and then yields once, so the coroutine finishes on the frame after it
        // starts.
        SoundManager.Instance.PlaySe(SoundManager.SeType.se38);
        yield return null;
    }

    /// <summary>
    /// Dropping the listeners keeps a reused dialog from notifying earlier subscribers.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        this.okClicked = false;
        this.OnButtonClickEvent = null;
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
            this.OnButtonClickEvent(this, this.playerMission);
        }
    }

    #region SE9UIDialog implementation

    public override void Close()
    {
        base.Close();
    }

    #endregion SE9UIDialog implementation
}
