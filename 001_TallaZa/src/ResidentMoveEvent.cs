/*
 * Runs random encounter events between residents. Every 2 seconds, after a random first delay,
 * CheckEvent requires this resident to be idle, off lane0 and at least 10 seconds past its last
 * won lot. With five or more characters nearby, it then has a 50% chance of starting an event. The
 * only handled event type, LoveLove, finds a resident facing this one, locks both in place, shows
 * balloon icons the player must tap in turn, then opens a dialog. EventProgressState is read by
 * other residents to skip busy partners, and the event coroutine resets both states to none when
 * it ends.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

using TallaZa.Data.ModLib;

/// <summary>
/// 住人のイベント管理。
/// </summary>
public class ResidentMoveEvent : MonoBehaviour
{
    /// <summary>
    /// 一定の秒数毎にイベントが起こるかどうかの確率抽選を行う InvokeRepeating メソッドの引数に渡す文字列
    /// </summary>
    const string CHECK_EVENT_INVOKE_METHOD_NAME = "CheckEvent";

    /// <summary>
    /// Written by this component and by a partner's event coroutine; WaitForUserAction sets
    /// waitingForUserAction.
    /// </summary>
    public EventState EventProgressState { get; set; }
    ResidentIconController iconController;
    ResidentMove residentMove;
    CharacterSprite sprite;
    /// <summary>
    /// UTC ticks of the last won lot; 0 means none yet, which skips the 10 second cooldown.
    /// </summary>
    long lastEventTime;

    void Start()
    {
        iconController = GetComponent<ResidentIconController>();
        residentMove = GetComponent<ResidentMove>();
        sprite = GetComponent<CharacterSprite>();
        EventProgressState = EventState.none;
        StartCheckEventLoop();
    }

    /// <summary>
    /// 初回の抽選開始を2秒毎と期間を設けてバラけさせるため InvokeRepeating 
    /// </summary>
    void StartCheckEventLoop()
    {
        float seconds = 2f;
        // The first call comes at a random time within 2 seconds, e.g. Random.value 0.3 gives 0.6
        // s, and repeats every 2 seconds after that.
        InvokeRepeating(CHECK_EVENT_INVOKE_METHOD_NAME, seconds * UnityEngine.Random.value, seconds);
    }

    /// <summary>
    /// イベントが実行できるかを判定し、発生確率を抽選する。
    /// </summary>
    void CheckEvent()
    {
        if (!IsEventAvailable()) return;

        int aroundCharactersCount = GetAroundCharactersCount();

        // 周囲の住人カウント数が5人以上ならイベント発生の抽選を行う
        if (5 <= aroundCharactersCount)
            DoEventLot();

        return;
    }
    /// <summary>
    /// 何らかのイベントが発生しているか等、各種判定を行います。
    /// </summary>
    /// <returns>イベント実行可能な状態ならtrue、実行不可ならfalse</returns>
    bool IsEventAvailable()
    {
        bool result = true;
        // Ticks are 100 ns units, so the TimeSpan built from their difference gives seconds
        // directly.
        var nowTime = DateTime.UtcNow.Ticks;
        var subTime = new TimeSpan(nowTime - lastEventTime);
        var subTimeSeconds = subTime.TotalSeconds;

        // Any one of these blocks an event: a running event, a wait for a tap, standing on lane0,
        // or fewer than 10 seconds since the last won lot.
        if (EventProgressState == EventState.progressing ||
            EventProgressState == EventState.waitingForUserAction ||
            LSMoveObjectUtil.CalcLaneOf(gameObject) == Lane.lane0 ||
            (lastEventTime != 0 && subTimeSeconds < 10))
            result = false;

        return result;
    }

    /// <summary>
    /// イベントの発生を抽選し、当選したイベントを開始します
    /// </summary>
    void DoEventLot()
    {
        // Goes on only when Random.value is 0.5 or less, so about half the lots fail.
        if (0.5f < UnityEngine.Random.value) return;

        // The cooldown starts when the lot is won, even if no partner is found below.
        lastEventTime = DateTime.UtcNow.Ticks;

        // Integer Random.Range excludes its upper bound, so with N enum names the indexes 0 to N-1
        // can be drawn.
        var eventKinds = System.Enum.GetNames(typeof(ResidentEventType)).Length;
        var eventType = (ResidentEventType)UnityEngine.Random.Range(0, eventKinds);

        switch(eventType)
        {
            case ResidentEventType.LoveLove:
                // With no facing partner, the lot is used up and no event starts.
                var faceToFaceCharacter = GetFaceToFaceCharacter();
                if (faceToFaceCharacter != null)
                  StartCoroutine(InvokeLoveloveEvent(faceToFaceCharacter));
                break;
            default:
                SE9Logger.LogError("unknown event type: " + eventType);
                break;
        }
    }
    
    /// <summary>
    /// 自分は吹き出しを出し、吹き出しの種類がiconTypeならユーザータップしたら、
    /// 自分の吹き出しを消してstartEvent()を発火させるなどに使用します。
    /// </summary>
    /// <param name="iconType">吹き出しの種類</param>
    /// <param name="startEvent">イベント関数(吹き出しクリック時に発火)</param>
    void WaitForUserAction(ResidentIconType iconType, Action startEvent)
    {
        iconController.Activate(iconType);
        EventProgressState = EventState.waitingForUserAction;

        EventHandler<ResidentIconEventArgs> tappedCallback = null;
        tappedCallback = (_1, _2) => {
            iconController.RemoveTappedDelegate(iconType, tappedCallback);
            iconController.Inactivate(iconType);
            startEvent();
        };
        iconController.AddTappedDelegate(iconType, tappedCallback);
    }

    IEnumerator InvokeLoveloveEvent(GameObject faceToFaceCharacter)
    {
        var faceToFaceResident = faceToFaceCharacter.GetComponent<ResidentMove>();
        var faceToFaceEvent = faceToFaceCharacter.GetComponent<ResidentMoveEvent>();
        // Both residents are marked before locking, so GetFaceToFaceCharacter on other residents
        // skips them.
        EventProgressState = EventState.progressing;
        faceToFaceEvent.EventProgressState = EventState.progressing;

        // The finally block releases both locks and resets both states when the coroutine finishes
        // or its iterator is disposed.
        var lock01 = faceToFaceResident.Lock(CharacterMoveControllerBase.InterruptablePriority.Immediately);
        var lock02 = residentMove.Lock(CharacterMoveControllerBase.InterruptablePriority.Immediately);

        try
        {
            var faceToFaceSprite = faceToFaceCharacter.GetComponent<CharacterSprite>();
            // This resident moves 50 units left when it faces right and the partner faces left;
            // otherwise it moves 50 units right.
            var posX = (sprite.IsDirectRightSide && !faceToFaceSprite.IsDirectRightSide) ? -50 : 50;

            residentMove.transform.Translate(new Vector3(posX, 0, 0));
            // The partner is turned 180 degrees around y while its balloon waits for a tap, and
            // turned back afterwards.
            faceToFaceCharacter.transform.Rotate(new Vector3(0, 180, 0));
            yield return null;

            ResidentIconType iconA, iconB;
            WaitResidentLoveloveDialog waitResidentLove;

            // Random.Range(0, 2) gives 0 or 1 and picks the partner's opening icon; this resident
            // always answers with ThankYou.
            var iconLot = UnityEngine.Random.Range(0, 2);
            if (iconLot == 0)
            {
                iconA = ResidentIconType.LookingForOther;
                iconB = ResidentIconType.ThankYou;
            }
            else
            {
                iconA = ResidentIconType.Hello;
                iconB = ResidentIconType.ThankYou;
            }
            var waitUserActoin01 = faceToFaceResident.GetComponent<ResidentIconController>()
                .WaitForUserAction(iconA);

            // Waits for the tap on the partner's icon, then for the tap on this resident's icon,
            // then for the dialog to close.
            yield return StartCoroutine(waitUserActoin01);
            faceToFaceCharacter.transform.Rotate(new Vector3(0, 180, 0));
            var waitUserAction02 = residentMove.GetComponent<ResidentIconController>()
                .WaitForUserAction(iconB);
            yield return StartCoroutine(waitUserAction02);

            waitResidentLove = new WaitResidentLoveloveDialog();
            yield return waitResidentLove.OpenAndWaitForClosed();
        }
        finally
        {
            lock01.Release();
            lock02.Release();
            // Resetting both states lets CheckEvent on either resident run again.
            EventProgressState = EventState.none;
            faceToFaceEvent.EventProgressState = EventState.none;
        }
    }

    /// <summary>
    /// Counts characters within 5 sections either side and within 5 lanes. Example: at section 12
    /// the search covers sections 7 to 17, and then each entry is filtered by lane distance.
    /// </summary>
    int GetAroundCharactersCount()
    {
        var characterObjectManager = CharacterObjectManager.Instance;
        var residentSection = LSMoveObjectUtil.CalcSectionNumberOf(gameObject);
        const int LOOKING_AROUND_SECTIONS = 5;
        var minCheckedSection = residentSection - LOOKING_AROUND_SECTIONS;
        var maxCheckedSection = residentSection + LOOKING_AROUND_SECTIONS;

        var lookingAroundResidents = characterObjectManager.FindCharactersBetweenPosition(
            (float)minCheckedSection,
            (float)maxCheckedSection);

        var residentLane = LSMoveObjectUtil.CalcLaneOf(gameObject);
        const int LOOKING_AROUND_LANES = 5;
        var aroundCharactersCount = 0;
        foreach (CharacterObjectManager.CharacterPositionEntry e in lookingAroundResidents)
        {
            var checkedLane = e.Lane;
            if (Math.Abs(checkedLane - residentLane) <= LOOKING_AROUND_LANES) aroundCharactersCount++;
        }

        return aroundCharactersCount;
    }

    /// <summary>
    /// Returns the first resident on the same lane within 2 sections and at least 190 units away in
    /// local x, where the left one faces right and the right one faces left; otherwise it returns
    /// null.
    /// </summary>
    GameObject GetFaceToFaceCharacter()
    {
        var residentSection = LSMoveObjectUtil.CalcSectionNumberOf(gameObject);
        var residentLane = LSMoveObjectUtil.CalcLaneOf(gameObject);

        var allResidentEvents = CharacterObjectManager.Instance.GetAllPlayerCharacterGameObjects()
            .Select(residentObject => residentObject.GetComponent<ResidentMoveEvent>());

        foreach (var residentEvent in allResidentEvents)
        {
            if (residentEvent.Equals(this)) continue;
            // Only progressing residents are skipped; one that is waiting for a tap can still be
            // chosen.
            if (residentEvent.EventProgressState == EventState.progressing) continue;

            var checkedSection = LSMoveObjectUtil.CalcSectionNumberOf(residentEvent.gameObject);
            var checkedLane = LSMoveObjectUtil.CalcLaneOf(residentEvent.gameObject);

            if (checkedLane == residentLane &&
                Math.Abs(checkedSection - residentSection) <= 2)
            {
                if (Mathf.Abs(transform.localPosition.x - residentEvent.transform.localPosition.x) < 190)
                {
                    continue;
                }

                // This local hides the sprite field, so this.sprite below means this resident's
                // own sprite.
                var sprite = residentEvent.GetComponent<CharacterSprite>();
                if ( transform.localPosition.x > sprite.transform.localPosition.x)
                {
                    if (this.sprite.IsDirectRightSide == false && sprite.IsDirectRightSide == true)
                        return residentEvent.gameObject;
                }
                else 
                {
                    if (this.sprite.IsDirectRightSide == true && sprite.IsDirectRightSide == false)
                        return residentEvent.gameObject;
                }
            }
        }

        return null;
    }
}
