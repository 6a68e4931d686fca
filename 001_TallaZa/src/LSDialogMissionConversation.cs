/*
 * Plays a mission's conversation as a queue of messages, shown one at a time with a
 * typewriter-style text reveal. Each message is paired with either a character sprite or an
 * instantiated prefab animation. Assigning PlayerMission starts Load on LSCoroutineExecutor, which
 * picks the congratulation or beginning conversation and runs ConstructDialog to download the
 * mission's asset bundles and reset the character views. Once the dialog is shown, OnShow
 * schedules the first message, and each tap then either finishes the running reveal or takes the
 * next message off the front of conversations. When the queue is empty and the last text is fully
 * shown, a tap raises OnConversationFinished and then either closes the dialog or opens the
 * mission info dialog.
 */
using TallaZa.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ミッション会話ダイアログを管理します。
/// </summary>
public class LSDialogMissionConversation : SE9UIDialog
{
    //--------------------------------------------------
    // privateプロパティ

    #region Private Properties

    /// <summary>
    /// メッセージを表示するLabel
    /// </summary>
    [SerializeField]
    private LSUILabel msg;
    /// <summary>
    /// AnagoのPrefab
    /// </summary>
    [SerializeField]
    private Transform navi;
    /// <summary>
    /// SubAnagoのPrefab
    /// </summary>
    [SerializeField]
    private Transform subNavi;
    /// <summary>
    /// Gets the navigator's character id in ConstructDialog and is used for any Character message
    /// whose source id matches the navigator.
    /// </summary>
    [SerializeField]
    private NpcSprite naviSprite;
    /// <summary>
    /// Takes the message's own character id whenever a Character message's speaker differs from the
    /// navigator, so every other speaker appears in this slot.
    /// </summary>
    [SerializeField]
    private NpcSprite subNaviSprite;
    /// <summary>
    /// Hidden for messages with empty text, so a message can consist of an animation only.
    /// </summary>
    [SerializeField]
    private GameObject messageComponent;
    /// <summary>
    /// Turned on only once the current text is fully revealed, and turned off again whenever a new
    /// reveal is set up.
    /// </summary>
    [SerializeField]
    private GameObject Arrow;
    /// <summary>
    /// Toggled together with navi by ShowMessageCharacterAnimation, so the mouth shows only on the
    /// slot that is speaking.
    /// </summary>
    [SerializeField]
    private GameObject naviMouthSprite;
    [SerializeField]
    private GameObject subNaviMouthSprite;
    private const int MSG_ONE_LINE_LENGTH = 33;

    /// <summary>
    /// Seconds between typewriter ticks. The first tick shows an empty prefix and each later tick
    /// adds one character, so a 20-character message completes after 21 ticks, about 1.05 seconds.
    /// </summary>
    private const float TYPEWRITER_DURATION = 0.05f;
    /// <summary>
    /// Full text of the message being revealed; TypewriterAnimation shows growing prefixes of it.
    /// </summary>
    private string nowAnimationText;
    /// <summary>
    /// Length of the prefix shown last. It starts at -1, so the first tick's increment shows an
    /// empty prefix.
    /// </summary>
    private int textOffest;
    /// <summary>
    /// False while a reveal runs. OnTap uses it to choose between finishing the reveal and
    /// advancing to the next message.
    /// </summary>
    private bool IsReadCompleted;

    #endregion Private Properties

    //--------------------------------------------------
    // privateメソッド

    #region Private Methods

    protected override void Awake()
    {
        // Runs the reset with empty text, which clears the label, hides the arrow and puts the
        // reveal state at its starting values before anything is shown.
        this.TypewriterAnimationInit();
        this.msg.text = string.Empty;
    }

    /// <summary>
    /// 表示しているテキストを指定の文字数で分割します。
    /// </summary>
    /// <returns>分割後のテキスト群。</returns>
    /// <param name="source">分割対象テキスト。</param>
    /// <param name="count">分割文字数。</param>
    List<string> SubstringAtCount(string source, int count) {
        var contents = new List<string>();

        // The row count rounds up, so a 70-character source with count 33 gives 3 rows of 33, 33
        // and the remaining 4 characters. An empty source gives zero rows and an empty list.
        var rowCount = (int)Math.Ceiling((double)source.Length / (double)count);
        for (var i = 0; i < rowCount; i++) {
            var offset = count * i;

            // カウントオーバー
            if (offset >= source.Length) {
                break;
            }
            // The last row takes whatever remains rather than a full count, so Substring never
            // reads past the end.
            if (offset + count > source.Length) {
                contents.Add(source.Substring(offset));
            } else {
                contents.Add(source.Substring(offset, count));
            }
        }
        return contents;
    }

    /// <summary>
    /// Only resets state for the given text; the repeating TypewriterAnimation invoke is started
    /// separately by ShowNextMessage right after this call.
    /// </summary>
    private void TypewriterAnimationInit(string text = "")
    {
        this.ShowMessage(string.Empty);
        this.nowAnimationText = text;
        this.textOffest = -1;
        this.IsReadCompleted = false;
        this.Arrow.SetActive(false);
    }

    private void TypewriterAnimation()
    {
        // The assignment inside the call increments textOffest first, so the shown prefix length
        // equals the new offset.
        this.ShowMessage(this.nowAnimationText.Substring(0, this.textOffest = this.textOffest + 1));

        // Once the offset reaches the text length, the whole text has been shown and the reveal
        // ends here. For "Hi", the ticks show "", "H" and "Hi" and then complete, which cancels
        // the invoke before a longer Substring could be requested.
        if (this.textOffest > this.nowAnimationText.Length - 1)
        {
            this.CompleteTypewriterAnimation();
        }
    }

    /// <summary>
    /// Reached both at the natural end of a reveal and when the player taps mid-reveal. It shows
    /// the full text at once, stops the repeating tick, shows the arrow and stops the NPC speaking
    /// sound started in ShowNextMessage.
    /// </summary>
    private void CompleteTypewriterAnimation()
    {
        this.ShowMessage(this.nowAnimationText);
        this.CancelInvoke("TypewriterAnimation");
        this.Arrow.SetActive(true);
        this.IsReadCompleted = true;
        SoundManager.Instance.StopNpcSpeaking();
    }

    #endregion

    //--------------------------------------------------
    // SE9UIDialog implementation

    #region SE9UIDialog implementation

    public override void Close()
    {
        // Stops any running reveal so TypewriterAnimation is not invoked after closing, and
        // destroys a prefab animation still parented under this dialog.
        this.CancelInvoke("TypewriterAnimation");
        if (this.instantiatedMessageAnimation != null)
        {
            Destroy(this.instantiatedMessageAnimation);
            this.instantiatedMessageAnimation = null;
        }

        base.Close();
    }

    #endregion SE9UIDialog

    /// <summary>
    /// Clears the queue, the listeners, the last message and both load flags so a reused dialog
    /// starts fresh; setting PlayerMission again starts a new load.
    /// </summary>
    public override void Reset()
    {
        this.OnConversationFinished = null;
        this.conversations = null;
        this.lastMessage = default(MissionConversationMessage);
        this.IsConstructed = false;
        this.IsLoaded = false;
        base.Reset();
    }

    //--------------------------------------------------
    // フィールド

    #region Fields

    /// <summary>
    /// Conversationの情報が入っているミッションインスタンス。
    /// NPCの強制変更のために使用する。
    /// </summary>
    private PlayerMission playerMission;

    /// <summary>
    /// The previous message shown. ShowMessagePrefabAnimation compares against it, so a running
    /// prefab is kept when the same source id comes up again.
    /// </summary>
    private MissionConversationMessage lastMessage;

    /// <summary>
    /// Prefab instance parented under this dialog for Prefab messages. It is destroyed when a
    /// Character message or a different prefab follows, and on Close.
    /// </summary>
    private GameObject instantiatedMessageAnimation;

    /// <summary>
    /// Cached by the PlayerMission setter. ConstructDialog reads its Value, so the setter must run
    /// before construction.
    /// </summary>
    private int? navigatorCharacterId;

    /// <summary>
    /// Messages still to show. ShowNextMessage removes from the front, so a Count of zero means the
    /// last message has already been started, not necessarily read.
    /// </summary>
    public List<MissionConversationMessage> conversations;

    #endregion Fields

    //--------------------------------------------------
    // プロパティ

    #region Properties

    public PlayerMission PlayerMission
    {
        get
        {
            return playerMission;
        }
        set
        {
            playerMission = value;
            // Setting the mission also caches its navigator id, which ConstructDialog later needs,
            // and starts loading its conversation.
            navigatorCharacterId = LSGameManager.GameContext.Missions.Get(value.MissionId).NavigatorCharacterId;
            LSCoroutineExecutor.Start(this.Load());
        }
    }

    /// <summary>
    /// Set only at the end of ConstructDialog, after a successful download.
    /// </summary>
    public bool IsConstructed { get; private set; }

    /// <summary>
    /// True once the load started by setting PlayerMission has ended; a failed bundle download
    /// ends it too, with IsConstructed left false.
    /// </summary>
    public bool IsLoaded { get; private set; }

    #endregion Properties

    //--------------------------------------------------
    // イベント

    #region Events

    /// <summary>
    /// 会話が終了した際に通知されます。
    /// </summary>
    public event Action<LSDialogMissionConversation, PlayerMission> OnConversationFinished;

    #endregion Events

    //--------------------------------------------------
    // メソッド

    #region Methods

    /// <summary>
    /// ミッション会話ダイアログを初期化します。
    /// Showメソッドでウィンドウを表示する前に一度だけコールしてください。
    /// </summary>
    public IEnumerator ConstructDialog()
    {
        // Downloads the mission's asset bundles and waits only when the promise is not already
        // resolved.
        var assetBundleDownloader = new LSMissionAssetBundleDownloader();
        var download = assetBundleDownloader.Download(this.playerMission.Mission);
        if (download.State != EVVEVEX.Promise.PromiseState.Resolved)
        {
            yield return LSCoroutineExecutor.Start(download.Wait());
        }
        // On rejection it stops before touching the UI and before setting IsConstructed, so a
        // failed build can be told apart from a finished one.
        if (download.State == EVVEVEX.Promise.PromiseState.Rejected)
        {
            Debug.LogWarning("Failed to download asset bundles required by mission.");
            yield break;
        }

        this.ShowMessage(string.Empty);

        // All character views, both mouths and the arrow start hidden; ShowNextMessage turns on
        // the ones each message needs.
        this.navi.gameObject.SetActive(false);
        this.subNavi.gameObject.SetActive(false);
        naviMouthSprite.SetActive(false);
        subNaviMouthSprite.SetActive(false);
        this.Arrow.SetActive(false);

        // Reads navigatorCharacterId.Value, so a non-empty conversation expects the mission to
        // have a navigator id.
        if (this.conversations != null && this.conversations.Count != 0)
        {
            naviSprite.CharacterId = (characters_id)navigatorCharacterId.Value;
            // The sub sprite also starts as the navigator; ShowMessageCharacterAnimation replaces
            // its id for other speakers.
            subNaviSprite.CharacterId = (characters_id)navigatorCharacterId.Value;
            naviSprite.ShowDefaultQuestAnimation();
        }

        this.IsConstructed = true;
    }

    /// <summary>
    /// Picks the mission's conversation for its stage, the congratulation once it is completed
    /// and the beginning before, then builds the dialog. It runs on LSCoroutineExecutor, since
    /// the dialog stays inactive until shown.
    /// </summary>
    private IEnumerator Load()
    {
        var mission = this.playerMission.Mission;
        this.conversations = this.playerMission.IsCompleted(true) ? mission.ParseCongratulation() : mission.ParseBeginning();
        yield return LSCoroutineExecutor.Start(this.ConstructDialog());
        this.IsLoaded = true;
    }

    /// <summary>
    /// Ends when the shown conversation has been read through and the dialog has closed (a
    /// stocked dialog is waited for until it has been shown and closed).
    /// </summary>
    public IEnumerator PlayDialog()
    {
        // Polls once per frame.
        while (this.State != SE9UIWindowState.Closed || this.IsStocked)
        {
            yield return null;
        }
    }

    protected override IEnumerator OnShow()
    {
        // The first message starts 0.2 seconds later through a name-based Invoke, while the
        // message box's visibility is set right away from the first message's text length.
        this.Invoke("ShowNextMessage", 0.2f);
        if (conversations.Count > 0)
        {
            if (conversations[0].Message.Length > 0)
            {
                messageComponent.SetActive(true);
            }
            else
            {
                messageComponent.SetActive(false);
            }
        }

        return base.OnShow();
    }

    /// <summary>
    /// Handles a tap in three states: conversation finished, reveal running, or reveal done with
    /// messages left. The finished state needs both an empty queue and a completed reveal, because
    /// the queue empties as soon as the last message starts.
    /// </summary>
    void OnTap()
    {
        if (this.conversations.Count == 0 && IsReadCompleted)
        {
            // 全て読み終わった
            if (this.OnConversationFinished != null)
            {
                // Listeners are notified before the dialog closes or hands off to the info dialog.
                this.OnConversationFinished(this, this.playerMission);
            }
            // A completed mission simply closes; otherwise the player is taken on to the mission
            // info dialog.
            if (this.playerMission.IsCompleted(true))
            {
                this.Close();
            }
            else
            {
                ShowMissionInfoDialog();
            }
        }
        else if (!IsReadCompleted)
        {
            // コメントアニメーション中
            this.CompleteTypewriterAnimation();
        }
        else
        {
            // コメントアニメーション終了済
            this.ShowNextMessage();
        }
    }

    private void ShowMissionInfoDialog()
    {
        // Closes this dialog first, then creates, fills and shows an LSDialogMissionInfo for the
        // same PlayerMission.
        this.Close();
        var dialog = SE9UIManager.CreateWindow<LSDialogMissionInfo>("LSUIDialog/Rectangle", true);
        dialog.PlayerMission = PlayerMission;
        dialog.ConstructDialog();
        SE9UIManager.ShowWindow(dialog, false, true);
    }

    private void ShowNextMessage()
    {
        // Returns without effect when nothing is left to show, including the delayed call from
        // OnShow on an empty conversation.
        if (this.conversations == null || this.conversations.Count == 0)
        {
            return;
        }

        var conversation = this.conversations[0];

        // SourceId is a character id for Character messages and an asset bundle id for Prefab
        // messages; any other animation type throws NotSupportedException.
        switch (conversation.Header.AnimationType) {
            case MissionConversationAnimationType.Character:
                var characterId = conversation.Header.SourceId;
                ShowMessageCharacterAnimation(conversation, characterId);
                // The speaking sound starts here and is stopped by CompleteTypewriterAnimation.
                SoundManager.Instance.StartNPCSpeaking((characters_id)characterId);
                break;
            case MissionConversationAnimationType.Prefab:
                var prefabAssetBundleId = conversation.Header.SourceId;
                ShowMessagePrefabAnimation(conversation, prefabAssetBundleId);
                break;
            default:
                throw new NotSupportedException("Not Supported Character Object Source: " + conversation.Header.AnimationType);
        }

        // Only a non-empty message starts a reveal. An empty one hides the box, and
        // IsReadCompleted keeps its value from the previous message.
        if (conversation.Message.Length > 0) {
            messageComponent.SetActive(true);
            this.TypewriterAnimationInit(conversation.Message);
            // Ticks every TYPEWRITER_DURATION seconds until CompleteTypewriterAnimation cancels
            // it.
            this.InvokeRepeating("TypewriterAnimation", TYPEWRITER_DURATION, TYPEWRITER_DURATION);
        } else {
            messageComponent.SetActive(false);
        }

        // The message is removed only after it has been displayed, and it is remembered as
        // lastMessage for the next prefab comparison.
        this.conversations.RemoveAt(0);
        this.lastMessage = conversation;
    }

    private void ShowMessageCharacterAnimation(MissionConversationMessage missionMessage, int characterId)
    {
        // The speaker id is compared with the cached navigator id through ConverNullableInteger. A
        // match uses the main navigator slot, and any other id is shown in the sub slot with that
        // id.
        if (characterId == SE9Utility.Instance.ConverNullableInteger(navigatorCharacterId, 0))
        {
            SwitchCharacterMotion(naviSprite, missionMessage);
            this.navi.gameObject.SetActive(true);
            this.subNavi.gameObject.SetActive(false);
            naviMouthSprite.SetActive(true);
            subNaviMouthSprite.SetActive(false);
        }
        else
        {
            subNaviSprite.CharacterId = (characters_id)characterId;
            SwitchCharacterMotion(subNaviSprite, missionMessage);
            this.navi.gameObject.SetActive(false);
            this.subNavi.gameObject.SetActive(true);
            naviMouthSprite.SetActive(false);
            subNaviMouthSprite.SetActive(true);
        }
        // Removes a prefab left by an earlier Prefab message, since Character messages show the
        // sprites instead.
        if (this.instantiatedMessageAnimation != null)
        {
            Destroy(this.instantiatedMessageAnimation);
            this.instantiatedMessageAnimation = null;
        }
    }

    private void ShowMessagePrefabAnimation(MissionConversationMessage missionMessage, int prefabAssetBundleId)
    {
        // When the previous message played the same prefab source, the running instance is kept
        // and the views are left exactly as they are.
        if (this.lastMessage.Header.AnimationType == MissionConversationAnimationType.Prefab)
        {
            if (this.lastMessage.Header.SourceId == prefabAssetBundleId)
            {
                // 最後の会話アニメーションがPrefab再生で、かつ読み込み対象が最後にアニメーションしたものと同じであれば何もしない
                return;
            }
        }

        if (this.instantiatedMessageAnimation != null)
        {
            Destroy(this.instantiatedMessageAnimation);
            this.instantiatedMessageAnimation = null;
        }

        var newerGameContext = LSGameManager.GameContext;
        var assetBundleData = newerGameContext.AssetBundleData.Get(prefabAssetBundleId);
        // A missing bundle is only logged, so no prefab appears, but the character views below are
        // still hidden.
        if (assetBundleData == null)
        {
            Debug.LogError("AssetBundle with specified id is not found.");
        }
        else
        {
            var messageAnimationPrefab = assetBundleData.AssetBundleRef.LoadMainAsset<GameObject>();
            this.instantiatedMessageAnimation = (GameObject)Instantiate(messageAnimationPrefab);
            // Puts the instance on the dialog's layer and under its transform, at zero local
            // offset and unit scale.
            NGUITools.SetLayer(this.instantiatedMessageAnimation, this.gameObject.layer);
            var instantiatedMessageAnimationTransform = this.instantiatedMessageAnimation.transform;
            instantiatedMessageAnimationTransform.parent = this.transform;
            instantiatedMessageAnimationTransform.localPosition = Vector3.zero;
            instantiatedMessageAnimationTransform.localScale = Vector3.one;
            assetBundleData.AssetBundleRef.Unload(false);
        }
        navi.gameObject.SetActive(false);
        subNavi.gameObject.SetActive(false);
        naviMouthSprite.gameObject.SetActive(false);
        subNavi.gameObject.SetActive(false);
    }

    /// <summary>
    /// Falls back to the default quest animation when no motion is specified or when resolving it
    /// throws ArgumentException or InvalidOperationException. Those exceptions are logged, not
    /// rethrown.
    /// </summary>
    private static void SwitchCharacterMotion(NpcSprite sprite, MissionConversationMessage message)
    {
        if (message.IsMotionSpecified)
        {
            try
            {
                var characterMotion = message.GetCharacterMotion(LSGameManager.GameContext);
                sprite.SetBaseMotion(characterMotion);
                return;
            }
            catch (ArgumentException ex)
            {
                Debug.LogException(ex);
            }
            catch (InvalidOperationException ex)
            {
                Debug.LogException(ex);
            }
        }

        sprite.ShowDefaultQuestAnimation();
    }

    private void ShowMessage(string text)
    {
        // Splitting on both newline characters and dropping empty entries collapses CRLF pairs and
        // blank lines, so "a\r\n\r\nb" is shown as "a\nb".
        var contents = text.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
        msg.text = string.Join("\n", contents);
    }

    #endregion Methods
}
