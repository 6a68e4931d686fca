/*
 * Plays background music and sound effects through AudioSources added to its own GameObject,
 * reached through a lazily found or instantiated Instance. Music works by registration: PlayBGM
 * and StopBGM only edit a table of loader-and-priority entries and raise a flag, and the next
 * Update picks the highest priority, loads its clip and cross-fades to it with coroutines started
 * by name so they can be stopped by name. Sound effects get one cached AudioSource per SeType,
 * loaded from a path under SE_PATH on first use. The play calls read the SoundBGM or SoundEffect
 * setting each time, so turning a setting off silences new playback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public class SoundManager : MonoBehaviour
{
    // ########################################################################################
    // *          プライベート変数定義
    // ########################################################################################

    private const string SOUND_MANAGER_PATH = "Sound/SoundManager";            // サウンドマネージャーパス

    private const string BGM_PATH = "Sound/BGM/";                    // 通常BGMパス
    /// <summary>
    /// Prefix joined with the name from GetSeName, e.g. se06 loads "Sound/SE/SE_6".
    /// </summary>
    private const string SE_PATH = "Sound/SE/";                     // SEパス
    // 会話ループメソッド名
    private const string VOICE_LOOP_METHOD = "VoiceLoop";
    // 時テロSEループメソッド名
    private const string OCCASIONAL_SE_LOOP_METHOD = "PlayOccasionalSe";
    // 時テロ間隔
    private const float OCCASIONAL_SE_LOOP_INTERVAL = 10f;

    // 音鳴りの最大の秒数
    private const float DURATION = 1f;

    // サウンドマネージャーのインスタンス
    private static SoundManager instance;

    /// <summary>
    /// The single source for all music, created in Awake; every fade and clip change acts on it.
    /// </summary>
    private AudioSource bgmAudioSource;
    /// <summary>
    /// One AudioSource per SeType, filled lazily by GetOrLoadSeAudioSource; entries are never
    /// removed, so each type keeps its own source, clip and loop flag for the component's life.
    /// </summary>
    private Dictionary<SeType, AudioSource> seAudioSourceDictionary;
    /// <summary>
    /// Shared source for SEs played from an AudioClip argument, created on first use and reused.
    /// </summary>
    private AudioSource clipSeAudioSource;

    //ランダムセリフSE
    private List<SoundManager.SeType> randomVoiceSeList = new List<SoundManager.SeType>{
        SeType.seBoy1,
        SeType.seBoy2,
        SeType.seBoy3,
        SeType.seBoy4,
        SeType.seGirl1,
        SeType.seGirl2,
        SeType.seGirl3,
        SeType.seGirl4,
        SeType.seGuy1,
        SeType.seGuy2,
        SeType.seGuy3,
        SeType.seGuy4,
        SeType.seLady1,
        SeType.seLady2,
        SeType.seLady3,
        SeType.seLady4
    };

    /// <summary>
    /// SeType of the timed loop, with end meaning the current scene has none. StopOccasionalSeLoop
    /// reads it before StartOccasionalSeLoop resets it, so the previous scene's sound is the one
    /// stopped.
    /// </summary>
    private SeType occasionalSeType = SoundManager.SeType.end;

    // 現在残留するボイス
    private SoundManager.SeType nowNpcSe = SeType.end;

    /// <summary>
    /// One music registration: a loader called only when the entry wins the priority choice, its
    /// priority and an id. Ids come from a static counter shared by all SoundManager instances, so
    /// each registration gets a new id and ids are not handed out again after StopBGM.
    /// </summary>
    private class BGMEntry {
        private static int idMax;
        public BGMEntry(Func<AudioClip> bgmLoader, int priority) {
            BGMLoader = bgmLoader;
            Priority = priority;
            Id = idMax++;
        }

        public Func<AudioClip> BGMLoader { get; private set; }
        public int Priority { get; private set; }
        public int Id { get; private set; }
    }

    /// <summary>
    /// Live registrations keyed by Id; UpdateBGM treats an empty table the same as music being
    /// switched off.
    /// </summary>
    private Dictionary<int, BGMEntry> bgmEntries = new Dictionary<int, BGMEntry>();

    /// <summary>
    /// Entry whose clip was last chosen, compared by reference so UpdateBGM can skip reloading when
    /// the winner has not changed; null makes the next update load again.
    /// </summary>
    private BGMEntry currentBGMEntry = null;
    /// <summary>
    /// Set by every BGM change and cleared in Update, so several calls in one frame lead to a
    /// single UpdateBGM.
    /// </summary>
    private bool shouldUpdateBGM = false;

    // デバッグモードフラグ
    public bool debug;

    /// <summary>
    /// 音鳴りエフェクトの列挙型
    /// </summary>
    public enum SeType
    {
        se04,               // 個別I5秒音
        se05,               // 個別II5秒音
        se06,               // 音階1個
        se07,               // 音階2個
        se08,               // ドライブ音
        seBoy1,             // boy1の声
        seBoy2, // 「boy2の声」を発生させる効果音
        seBoy3, // 「boy3の声」を発生させる効果音
        seBoy4, // 「boy4の声」を発生させる効果音
        seGirl1,            // girl1の声
        seGirl2, // 「girl2の声」を発生させる効果音
        seGirl3, // 「girl3の声」を発生させる効果音
        seGirl4, // 「girl4の声」を発生させる効果音
        seGuy1, // 「guy1の声」を発生させる効果音
        seGuy2, // 「guy2の声」を発生させる効果音
        seGuy3, // 「guy3の声」を発生させる効果音
        seGuy4, // 「guy4の声」を発生させる効果音
        seLady1, // 「lady1の声」を発生させる効果音
        seLady2, // 「lady2の声」を発生させる効果音
        seLady3, // 「lady3の声」を発生させる効果音
        seLady4, // 「lady4の声」を発生させる効果音
        se11, // 「SE_11」を発生させる効果音
        se12, // 「SE_12」を発生させる効果音
        se13, // 「SE_13」を発生させる効果音
        se14, // 「SE_14」を発生させる効果音
        se15, // 「SE_15」を発生させる効果音
        se16, // 「SE_16」を発生させる効果音
        se17, // 「SE_17」を発生させる効果音
        se18, // 「SE_18」を発生させる効果音
        se19, // 「SE_19」を発生させる効果音
        se20, // 「SE_20」を発生させる効果音
        se21, // 「SE_21」を発生させる効果音
        se22, // 「SE_22」を発生させる効果音
        se23, // 「SE_23」を発生させる効果音
        se26, // 「SE_26」を発生させる効果音
        se27, // 「SE_27」を発生させる効果音
        se28, // 「SE_28」を発生させる効果音
        se29, // 「SE_29」を発生させる効果音
        se30, // 「SE_30」を発生させる効果音
        se31, // 「SE_31」を発生させる効果音
        se32, // 「SE_32」を発生させる効果音
        se33, // 「SE_33」を発生させる効果音
        se34, // 「SE_34」を発生させる効果音
        se35, // 「SE_35」を発生させる効果音
        se36, // 「SE_36」を発生させる効果音
        se37, // 「SE_37」を発生させる効果音
        se38, // 「SE_38」を発生させる効果音
        se39, // 「SE_39」を発生させる効果音
        se40, // 「SE_40」を発生させる効果音
        seAlice,             // 「Alice」の声
        seLewis,             // 「Lewis」の声
        seMarc,             // 「Marc」の声
        seHatter,             // 「Hatter」の声
        seChloe,             // 「Chloe」の声
        seCaterpillar,             // 「Caterpillar」の声
        /// <summary>
        /// Also serves as the "none" value for occasionalSeType and nowNpcSe; GetSeName has no case
        /// for it.
        /// </summary>
        end,                // 会話エフェクトなし
        se41, // 「SE_41」を発生させる効果音
        se42, // 「SE_42」を発生させる効果音
        se43, // 「SE_43」を発生させる効果音
        se44, // 「SE_44」を発生させる効果音
        se45, // 「SE_45」を発生させる効果音
        se46, // 「SE_46」を発生させる効果音
        se47, // 「SE_47」を発生させる効果音
        se48, // 「SE_48」を発生させる効果音
        se49, // 「SE_49」を発生させる効果音
        se50, // 「SE_50」を発生させる効果音
        se51, // 「SE_51」を発生させる効果音
        se52, // 「SE_52」を発生させる効果音
        se53, // 「SE_53」を発生させる効果音
        se54, // 「SE_54」を発生させる効果音
        se55, // 「SE_55」を発生させる効果音
    }

    /// <summary>
    /// インスタンスを返す
    /// </summary>
    /// <value>The instance.</value>
    public static SoundManager Instance {
        get {
            // A cached reference to a destroyed Unity object compares equal to null, so the scene
            // is searched again.
            if (instance == null) {
                instance = FindObjectOfType(typeof(SoundManager)) as SoundManager;
            }
            if (instance == null) {
                // When the scene has none, the prefab at SOUND_MANAGER_PATH is instantiated and
                // its SoundManager component becomes the instance.
                GameObject prehub = Instantiate(Resources.Load(SOUND_MANAGER_PATH)) as GameObject;
                instance = prehub.GetComponent(typeof(SoundManager)) as SoundManager;
            }
            return instance;
        }
    }

    /// <summary>
    /// 起動時の処理
    /// </summary>
    private void Awake() {
        // ClearBGMQueue, UpdateBGM and the fades use this source without null checks, so they rely
        // on Awake having run.
        if (bgmAudioSource == null) {
            bgmAudioSource = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
        }
    }

    /// <summary>
    /// BGMを再生する
    /// </summary>
    /// <returns>再生したBGMに対して割り振られたID</returns>
    /// <param name="bgmLoader">再生するBGMを読み込む関数</param>
    /// <param name="priority">BGMの優先度</param>
    public int PlayBGM(Func<AudioClip> bgmLoader, int priority) {
        // Registration only: nothing plays until the next Update runs UpdateBGM, and this entry
        // sounds only if no other has a higher priority. E.g. with a priority 1 entry playing,
        // registering priority 0 returns a new id but the music stays.
        var entry = new BGMEntry(bgmLoader, priority);
        bgmEntries.Add(entry.Id, entry);
        shouldUpdateBGM = true;
        return entry.Id;
    }

    /// <summary>
    /// 指定のIDに対応するBGMを停止する
    /// </summary>
    /// <param name="registrationId">停止したいBGMに対して<c>PlayBGM</c>が返したID</param>
    public void StopBGM(int registrationId) {
        // Unknown or already removed ids are ignored; removing the playing entry lets the next
        // Update fall back to the highest remaining priority, or to silence if none remain.
        if (bgmEntries.Remove(registrationId)) {
            shouldUpdateBGM = true;
        }
    }

    /// <summary>
    /// Makes the next Update re-read the SoundBGM setting, muting at once when it is off and
    /// starting the top entry again when it is back on.
    /// </summary>
    public void OnBGMSettingsChanged() {
        shouldUpdateBGM = true;
    }

    /// <summary>
    /// On a scene change the music stops at once, so the next scene's BGM starts from its
    /// beginning. Registrations stay: each BGM player removes its own with StopBGM.
    /// </summary>
    public void ClearBGMQueue() {
        StopCoroutine("ChangeBGM");
        StopCoroutine("FadeinBGM");
        StopCoroutine("FadeoutBGM");
        // Clearing both the current entry and the clip makes the next UpdateBGM load and fade in
        // the top entry from the start instead of returning early at either of its "already
        // playing" checks.
        currentBGMEntry = null;
        bgmAudioSource.Stop();
        bgmAudioSource.clip = null;
    }

    /// <summary>
    /// Plays the highest-priority registration on the next Update. When it is the one already
    /// playing (the Loft after the Loft), the music goes on without a break.
    /// </summary>
    public void PlayCurrentBGM() {
        shouldUpdateBGM = true;
    }

    public void Update() {
        if (shouldUpdateBGM) {
            shouldUpdateBGM = false;
            UpdateBGM();
        }
    }

    private void UpdateBGM() {
        // Decides which registration should sound and starts the change; it runs only from Update
        // or from its own retry.
        var settings = LSApplicationSettingsManager.Instance.Settings;

        // Muting stops the source at once with no fade, and clears currentBGMEntry so the top
        // entry loads again when music comes back.
        var shouldMute = !settings.SoundBGM || bgmEntries.Count <= 0;

        if (shouldMute) {
            StopCoroutine("ChangeBGM");
            StopCoroutine("FadeinBGM");
            StopCoroutine("FadeoutBGM");
            currentBGMEntry = null;
            bgmAudioSource.Stop();
            bgmAudioSource.clip = null;
            return;
        }

        BGMEntry entry = null;
        
        // The strict greater-than keeps the first entry met in enumeration when priorities tie.
        foreach (var candidate in bgmEntries.Values) {
            if (entry == null || candidate.Priority > entry.Priority) {
                entry = candidate;
            }
        }

        // Same winner as the last update: nothing to do, and the music goes on untouched.
        if (currentBGMEntry == entry) {
            return;
        }

        currentBGMEntry = entry;
        // The loader runs only now, when its entry becomes the winner, and runs again each later
        // time it wins.
        var clip = entry.BGMLoader();
        // A failed load drops that registration and reruns the choice; each pass removes one
        // entry, so the recursion ends at the next entry that loads or at the mute branch once the
        // table is empty.
        if (clip == null) {
            Debug.LogWarning("Failed to load bgm audio clip.");
            bgmEntries.Remove(entry.Id);
            UpdateBGM();
            return;
        }
        // ChangeBGM waits on fade coroutines it starts itself, and stopping it leaves them
        // running, so all three names are stopped to leave no fade changing the volume.
        StopCoroutine("ChangeBGM");
        StopCoroutine("FadeinBGM");
        StopCoroutine("FadeoutBGM");

        // Two registrations may load the same clip; then no fade runs, and the volume goes back to
        // full because the coroutines just stopped may have left it partway through a fade.
        if (bgmAudioSource.clip == clip) {
            bgmAudioSource.volume = 1;
            return;
        }
        
        // Started by name so the StopCoroutine calls here and in ClearBGMQueue can end it.
        StartCoroutine("ChangeBGM", clip);
    }

    /// <summary>
    /// Fades the old music out when one is playing, then swaps the clip, loops it and fades in; a
    /// source that is not playing is set to volume 0 first so the new clip does not start loud.
    /// </summary>
    private IEnumerator ChangeBGM(AudioClip clip) {
        // Checks once per frame; a clip destroyed while waiting compares equal to null and ends
        // the coroutine.
        while (clip != null && !clip.isReadyToPlay) {
            yield return null;
        }
        if (clip == null) {
            yield break;
        }

        // 再生中のBGMがある場合
        if (bgmAudioSource.clip != null && bgmAudioSource.isPlaying) {
            // フェードアウト
            yield return StartCoroutine("FadeoutBGM");
        } else {
            bgmAudioSource.volume = 0;
        }
        // BGMを変更して再生する
        bgmAudioSource.clip = clip;
        bgmAudioSource.loop = true;

        //ソース再生
        bgmAudioSource.Play();

        // フェードイン
        yield return StartCoroutine("FadeinBGM");
    }

    private IEnumerator FadeinBGM() {
        return Fadein(bgmAudioSource);
    }

    /// <summary>
    /// Time grows by Time.fixedDeltaTime once per rendered frame, not by the frame's real length,
    /// so the fade lasts a fixed count of frames. With DURATION 1 and a step of 0.02, the first
    /// frame gives 1 - (1 - 0.02) = 0.02 and the fiftieth gives 1, which ends the loop. A source
    /// already at volume 1 skips the loop.
    /// </summary>
    private IEnumerator Fadein(AudioSource audioSource) {
        // フェードイン
        float currentTime = 0;
        while (audioSource.volume < 1) {
            currentTime += Time.fixedDeltaTime;
            audioSource.volume = 1 - Mathf.Clamp01((1 - currentTime) / (DURATION));
            yield return null;
        }
    }

    private IEnumerator FadeoutBGM() {
        return Fadeout(bgmAudioSource);
    }

    /// <summary>
    /// Works like Fadein in reverse: volume is set to (1 - t) / DURATION whatever its starting
    /// level, so a source at 0.5 goes to 0.98 on the first frame and then falls; with a step of
    /// 0.02 it reaches 0 after fifty frames.
    /// </summary>
    private IEnumerator Fadeout(AudioSource audioSource) {
        // フェードアウト
        float currentTime = 0;
        while (audioSource.volume > 0) {
            currentTime += Time.fixedDeltaTime;
            audioSource.volume = Mathf.Clamp01((1 - currentTime) / (DURATION));
            yield return null;
        }
    }

    /// <summary>
    /// 時テロ音ループスタート
    /// 音設定はシーンIDから参照する
    /// </summary>
    /// <param name="scene_id">シーンID</param>
    public void StartOccasionalSeLoop(scenes_id scene_id) {

        // Stopping first keeps a previous loop from running alongside the new one, and it uses the
        // old occasionalSeType before the reset below.
        StopOccasionalSeLoop();

        // 音設定クリア
        occasionalSeType = SoundManager.SeType.end;

        // Only Id02 and Id03 have a loop sound; Id01 and every other scene leave it at end, and no
        // coroutine starts.
        switch (scene_id) {
            // シーン別

            // シーンID1 ティーカップ城の庭
            case scenes_id.Id01:
                break;

            // シーンID2 ティーカップ城広間
            case scenes_id.Id02:
                occasionalSeType = SoundManager.SeType.se04;
                break;
            // シーンID3 王室御前
            case scenes_id.Id03:
                occasionalSeType = SoundManager.SeType.se05;
                break;
        }

        if (occasionalSeType != SoundManager.SeType.end) {
            StartCoroutine(OCCASIONAL_SE_LOOP_METHOD);
        }
    }

    /// <summary>
    /// Plays once, waits OCCASIONAL_SE_LOOP_INTERVAL seconds, then starts a fresh copy of itself by
    /// name instead of looping, so StopCoroutine with the same name stops whichever copy is
    /// waiting. Each round goes through PlaySe and so checks the SoundEffect setting again.
    /// </summary>
    private IEnumerator PlayOccasionalSe() {
        PlaySe(occasionalSeType);
        yield return new WaitForSeconds(OCCASIONAL_SE_LOOP_INTERVAL);
        StartCoroutine( OCCASIONAL_SE_LOOP_METHOD );
    }

    /// <summary>
    /// 時テロ音ループストップ
    /// </summary>
    public void StopOccasionalSeLoop() {

        // Stops the sound itself on its cached source as well as the timer, so a sound that is
        // playing is cut off.
        StopSe(occasionalSeType);
        StopCoroutine(OCCASIONAL_SE_LOOP_METHOD);
    }

    /// <summary>
    /// SEの再生
    /// </summary>
    /// <param name="seType">Se type.</param>
    public void PlaySe(SoundManager.SeType seType) {
        // While sound effects are off, this returns before any source is created or loaded.
        var settings = LSApplicationSettingsManager.Instance.Settings;

        if (!settings.SoundEffect) {
            return;
        }

        var audioSource = this.GetOrLoadSeAudioSource(seType);

        if (audioSource != null) {
            // PlayOneShot lets repeated calls overlap on the one source for this type instead of
            // restarting it.
            audioSource.PlayOneShot(audioSource.clip);
        }
    }

    /// <summary>
    /// SEをループ再生する
    /// </summary>
    /// <param name="seType">Se type.</param>
    public void LoopPlaySe(SoundManager.SeType seType) {
        var settings = LSApplicationSettingsManager.Instance.Settings;

        if (!settings.SoundEffect) {
            return;
        }

        var audioSource = this.GetOrLoadSeAudioSource(seType);

        if (audioSource != null) {
            audioSource.loop = true;
            // Uses Play rather than PlayOneShot so the loop flag applies; LoopStopSe lets the
            // current pass finish, while StopSe cuts it off.
            audioSource.Play();
        }
    }

    /// <summary>
    /// 指定されたSEを再生する
    /// </summary>
    /// <param name="audioClip">再生する音</param>
    /// <param name="volume">音量 負の場合はAudioSourceの音量</param>
    public void PlaySe(AudioClip audioClip, float volume = -1) {
        var settings = LSApplicationSettingsManager.Instance.Settings;

        if (!settings.SoundEffect) {
            return;
        }

        // One AudioSource is added on first use and reused by every later call.
        if (clipSeAudioSource == null) {
            clipSeAudioSource = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
        }
        var audioSource = clipSeAudioSource;
        // Each call replaces the shared source's clip, so this overload keeps no state per sound.
        audioSource.clip = audioClip;

        if (audioSource != null) {
            // A negative volume means the source's own volume is used as the one-shot scale; e.g.
            // the default -1 with the source at 1 plays at full level.
            if (volume < 0) {
                volume = audioSource.volume;
            }
            audioSource.PlayOneShot(audioSource.clip, volume);
        }
    }

    /// <summary>
    /// SEループ停止
    /// </summary>
    /// <param name="seType">Se type.</param>
    public void StopSe(SoundManager.SeType seType) {

        // Does not check the SoundEffect setting, and creates and caches the source when this type
        // has not been used before.
        var audioSource = this.GetOrLoadSeAudioSource(seType);

        if (audioSource != null) {
            audioSource.Stop();
        }
    }

    /// <summary>
    /// SEのループ停止
    /// </summary>
    /// <param name="seType">Se type.</param>
    public void LoopStopSe(SoundManager.SeType seType) {

        var audioSource = this.GetOrLoadSeAudioSource(seType);

        if (audioSource != null) {
            // Only clears the loop flag, so a looping sound stops at the end of its current pass.
            audioSource.loop = false;
        }
    }


    /// <summary>
    /// NPCの会話音開始
    /// </summary>
    public void StartNPCSpeaking(characters_id character_id) {
        var settings = LSApplicationSettingsManager.Instance.Settings;

        // Returning here leaves nowNpcSe unchanged, so a later StopNpcSpeaking acts on the
        // previous speaker's sound.
        if (!settings.SoundEffect) {
            return;
        }

        // 会話エフェクト設定
        switch (character_id) {
            case characters_id.Alice:
                nowNpcSe = SeType.seAlice;
                break;
            case characters_id.Lewis:
                nowNpcSe = SeType.seLewis;
                break;
            case characters_id.Marc:
                nowNpcSe = SeType.seMarc;
                break;
            case characters_id.Hatter:
                nowNpcSe = SeType.seHatter;
                break;
            case characters_id.Chloe:
                nowNpcSe = SeType.seChloe;
                break;
            case characters_id.Caterpillar:
                nowNpcSe = SeType.seCaterpillar;
                break;
            // Every character without a voice of its own uses seBoy1.
            default:
                nowNpcSe = SeType.seBoy1;
                break;
        }

        // nowNpcSe stays set after playing so StopNpcSpeaking finds the same source.
        PlaySe(nowNpcSe);
    }

    /// <summary>
    /// NPC会話音ストップ
    /// </summary>
    public void StopNpcSpeaking() {

        // Stops whatever nowNpcSe holds when it runs; until a speaker has been set it holds end.
        var audioSource = this.GetOrLoadSeAudioSource(nowNpcSe);

        if (audioSource != null) {
            audioSource.Stop();
        }
    }

    /// <summary>
    /// NPCの任意の秒数を会話音開始
    /// </summary>
    public void PlayNpcVoice(characters_id characterId, float seconds = 0.15f) {
        this.StartNPCSpeaking(characterId);

        // Invoke calls StopNpcSpeaking by name after the delay, 0.15 s by default; since that
        // method reads nowNpcSe only when it runs, a voice started in between is the one stopped.
        this.Invoke("StopNpcSpeaking", seconds);
    }

    public void PlayRandomVoice() {
        // Random.Range with ints excludes the upper bound, so the index runs 0 to 15 over the 16
        // voices.
        int randomNumber = UnityEngine.Random.Range(0, randomVoiceSeList.Count);
        SeType randomSeType = randomVoiceSeList[randomNumber];
        PlaySe(randomSeType);
    }

    /// <summary>
    /// 指定の音リソースのAudioSourceを返す
    /// Audioリソースのロードは一度しか行わない
    /// </summary>
    /// <param name="soundType">音タイプ</param>
    private AudioSource GetOrLoadSeAudioSource(SoundManager.SeType soundType) {

        if (seAudioSourceDictionary == null) {
            seAudioSourceDictionary = new Dictionary<SoundManager.SeType, AudioSource>();
        }

        AudioSource audioSource = null;

        // The first request for a type loads its clip and adds a new AudioSource to this
        // GameObject; later requests return that same source. The entry is stored even when no
        // clip was found, so a missing file is not loaded again.
        if (seAudioSourceDictionary.ContainsKey(soundType)) {
            // すでに音リソースがロード済みの場合 その音リソースを返す
            audioSource = seAudioSourceDictionary[soundType];
        } else {
            // 音リソースが未ロードの場合 新規に音リソースをロードする

            // 音ファイル名の取得

            string seName = this.GetSeName(soundType);

            // E.g. seAlice gives "Sound/SE/SE_10_Girl_D".
            string rPath = SE_PATH + seName;

            var clip = LSInjectableResources.Load<AudioClip>(rPath);

            audioSource = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
            audioSource.clip = clip;

            seAudioSourceDictionary.Add(soundType, audioSource);
        }

        if (audioSource == null) {

            SE9Logger.LogDebug("loading audio failed SoundType: " + soundType);

        }

        return audioSource;
    }

    /// <summary>
    /// SE音の名前を取得
    /// 該当するものがない場合はnullを返す
    /// </summary>
    /// <returns>The se name.</returns>
    /// <param name="seType">Se type.</param>
    private string GetSeName(SoundManager.SeType seType) {
        // Each SeType maps to a fixed file name under SE_PATH; the six character voices map to
        // SE_10 files and the boy, girl, guy and lady voices to voice_ files. A type with no case,
        // such as end, returns null.
        string seName = null;

        switch (seType) {
            case SeType.se04:
                seName = "SE_4_5sec";
                break;
            case SeType.se05:
                seName = "SE_5_5sec";
                break;
            case SeType.se06:
                seName = "SE_6";
                break;
            case SeType.se07:
                seName = "SE_07C";
                break;
            case SeType.se08:
                seName = "SE_08B";
                break;
            case SeType.seBoy1:
                seName = "voice_boy_1";
                break;
            case SeType.seBoy2:
                seName = "voice_boy_2";
                break;
            case SeType.seBoy3:
                seName = "voice_boy_3";
                break;
            case SeType.seBoy4:
                seName = "voice_boy_4";
                break;
            case SeType.seGirl1:
                seName = "voice_girl_1";
                break;
            case SeType.seGirl2:
                seName = "voice_girl_2";
                break;
            case SeType.seGirl3:
                seName = "voice_girl_3";
                break;
            case SeType.seGirl4:
                seName = "voice_girl_4";
                break;
            case SeType.seGuy1:
                seName = "voice_guy_1";
                break;
            case SeType.seGuy2:
                seName = "voice_guy_2";
                break;
            case SeType.seGuy3:
                seName = "voice_guy_3";
                break;
            case SeType.seGuy4:
                seName = "voice_guy_4";
                break;
            case SeType.seLady1:
                seName = "voice_lady_1";
                break;
            case SeType.seLady2:
                seName = "voice_lady_2";
                break;
            case SeType.seLady3:
                seName = "voice_lady_3";
                break;
            case SeType.seLady4:
                seName = "voice_lady_4";
                break;
            case SeType.se11:
                seName = "SE_11";
                break;
            case SeType.se12:
                seName = "SE_12";
                break;
            case SeType.se13:
                seName = "SE_13";
                break;
            case SeType.se14:
                seName = "SE_14";
                break;
            case SeType.se15:
                seName = "SE_15";
                break;
            case SeType.se16:
                seName = "SE_16";
                break;
            case SeType.se17:
                seName = "SE_17";
                break;
            case SeType.se18:
                seName = "SE_18";
                break;
            case SeType.se19:
                seName = "SE_19";
                break;
            case SeType.se20:
                seName = "SE_20";
                break;
            case SeType.se21:
                seName = "SE_21";
                break;
            case SeType.se22:
                seName = "SE_22";
                break;
            case SeType.se23:
                seName = "SE_23";
                break;
            case SeType.se26:
                seName = "SE_26";
                break;
            case SeType.se27:
                seName = "SE_27";
                break;
            case SeType.se28:
                seName = "SE_28";
                break;
            case SeType.se29:
                seName = "SE_29";
                break;
            case SeType.se30:
                seName = "SE_30";
                break;
            case SeType.se31:
                seName = "SE_31";
                break;
            case SeType.se32:
                seName = "SE_32";
                break;
            case SeType.se33:
                seName = "SE_33";
                break;
            case SeType.se34:
                seName = "SE_34";
                break;
            case SeType.se35:
                seName = "SE_35";
                break;
            case SeType.se36:
                seName = "SE_36";
                break;
            case SeType.se37:
                seName = "SE_37";
                break;
            case SeType.se38:
                seName = "SE_38";
                break;
            case SeType.se39:
                seName = "SE_39";
                break;
            case SeType.se40:
                seName = "SE_40";
                break;
            case SeType.seAlice:
                seName = "SE_10_Girl_D";
                break;
            case SeType.seLewis:
                seName = "SE_10_Boy_B";
                break;
            case SeType.seMarc:
                seName = "SE_10_Guy_D";
                break;
            case SeType.seHatter:
                seName = "SE_10_Guy_C";
                break;
            case SeType.seChloe:
                seName = "SE_10_Lady_B";
                break;
            case SeType.seCaterpillar:
                seName = "SE_10_Lady_C";
                break;
            case SeType.se41:
                seName = "SE_41";
                break;
            case SeType.se42:
                seName = "SE_42";
                break;
            case SeType.se43:
                seName = "SE_43";
                break;
            case SeType.se44:
                seName = "SE_44";
                break;
            case SeType.se45:
                seName = "SE_45";
                break;
            case SeType.se46:
                seName = "SE_46";
                break;
            case SeType.se47:
                seName = "SE_47";
                break;
            case SeType.se48:
                seName = "SE_48";
                break;
            case SeType.se49:
                seName = "SE_49";
                break;
            case SeType.se50:
                seName = "SE_50";
                break;
            case SeType.se51:
                seName = "SE_51";
                break;
            case SeType.se52:
                seName = "SE_52";
                break;
            case SeType.se53:
                seName = "SE_53";
                break;
            case SeType.se54:
                seName = "SE_54";
                break;
            case SeType.se55:
                seName = "SE_55";
                break;
        }
        return seName;
    }
}
