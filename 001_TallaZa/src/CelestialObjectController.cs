/*
 * Shows a moon and stars during the night and midnight time zones, fading them in and out as the
 * clock changes, and keeps stars only for sections near the visible scroll range. Clock changes,
 * scrolling and added sections all lead to RepositionStars. It returns out-of-range stars to a
 * pool, fills uncovered sections with pooled stars, and passes each new star to a callback chosen
 * by the current State. A counter goes up for each star fade started and down when its promise
 * resolves. Update finishes the fade once that counter is zero, and the moon can be tapped once
 * per game day for an item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using EVVEVEX.Promise;
using UnityEngine;

/**
 * 月がぴょこっと出てくるやつ
 * 
 * Scrollに連動してstarの数を動的に変更する
 */
public class CelestialObjectController : SE9Singleton<CelestialObjectController>
{
    private const string ON_MOON_SPRITE_NAME = "moon_on";
    private const string OFF_MOON_SPRITE_NAME = "moon_off";

    private const int MOON_RANGE_SECTION = 50;

    /// <summary>
    /// Seconds for the moon's position tween, used by both fade-in and fade-out.
    /// </summary>
    public float fadingDuration = 3.0f;
    public CelestialStar starPrefab;
    public SsSprite getMoonSsa;

    /// <summary>
    /// Local Y of the moon's parent when hidden; fade-out tweens to it and
    /// PutBackCelestialObjectAtOnce snaps to it, keeping the current X and Z.
    /// </summary>
    public float hiddenMoonObjectY = 2640f;
    /// <summary>
    /// Fade-in picks a random moon Y between underMoonObjectY and upperShownMoonObjectY.
    /// </summary>
    public float upperShownMoonObjectY = 1380f;
    public float underMoonObjectY = 1090f;
    /// <summary>
    /// Extra star sections kept past each screen edge; e.g. screen sections 10 to 14 with 5 extra
    /// give sections 5 to 19 before clamping.
    /// </summary>
    public int extraStars = 5;

    private UISprite mMoonCircle;
    private FloatItemMotion mFloatItemMotion;
    private SE9PrefabObjectPool mStarsPool;
    /// <summary>
    /// Holds at most one star per section number; RepositionStars skips any section already present
    /// here.
    /// </summary>
    private Dictionary<int, CelestialStar> starsMap = new Dictionary<int, CelestialStar>();
    /// <summary>
    /// Y picked by the most recent moon fade-in, passed to every new star's Initialize.
    /// </summary>
    private float fadedInMoonY;
    private bool initialized;
    private LSClock lsClock;
    /// <summary>
    /// Time.time when the current fade began; stars created mid-fade resume from it so they stay in
    /// step with stars already fading.
    /// </summary>
    private float fadingStartTime;
    /// <summary>
    /// Number of star fades still running; Update waits for it to reach zero before leaving a
    /// fading state.
    /// </summary>
    private int fadingCount;
    private State state;
    public bool debug;

    public bool IsTimeToShow {
        get {
            // Only NIGHT and MIDNIGHT count as showing time.
            return lsClock.CurrentTimeZone == LSClock.NIGHT ||
                lsClock.CurrentTimeZone == LSClock.MIDNIGHT;
        }
    }

    public enum State : int {
        Hidden = 0,
        Active,
        FadingIn,
        FadingOut
    }

    protected override void Awake() {
        base.Awake();

        mStarsPool = SE9PrefabObjectPool.GetPool(starPrefab);
        mMoonCircle = transform.Find("MoonObject/Moon").GetComponent<UISprite>();
        mFloatItemMotion = transform.Find("MoonObject/FloatItem").GetComponent<FloatItemMotion>();

        lsClock = SE9Singleton<LSClock>.Instance;
        lsClock.TimeZoneHasChanged += TimeZoneHasCome;

        var sm = SE9Singleton<LSSectionManager>.Instance;
        sm.OnAddSection += OnAddSectionEvent;
        
        var scroll = SE9Singleton<LSScrollManager>.Instance;
        scroll.OnScrolled += OnScrolledEvent;

        PutBackCelestialObjectAtOnce();
        this.initialized = true;

        // 起動時は非表示にしておいて、必要な時だけ表示する。
        gameObject.SetActive(false);
    }

    private void Update() {
        // The state changes only when the counter is zero, so a fade that started no stars
        // finishes on the next frame.
        if (state == State.FadingIn) {
            if (fadingCount <= 0) {
                state = State.Active;
            }
        } else if (state == State.FadingOut) {
            if (fadingCount <= 0) {
                // Stars go back to the pool only after every fade-out promise has resolved, so
                // none disappear mid-fade.
                SaveAllStars();
                state = State.Hidden;
            }
        }
    }

    /// <summary>
    /// Shows the object and reapplies the current time zone unless the scene config sets
    /// noCelestialObject; also runs when the app resumes.
    /// </summary>
    public void SetCelestialObject() {
        SceneCompositionData compo = LSGameManager.Instance.SceneConfig;
        if (!compo.noCelestialObject) {
            gameObject.SetActive(true);
            TimeZoneHasCome();
        }  else {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The default parameters let this serve both as the clock's event handler and as a direct
    /// call. Fade-in is ignored unless the state is Hidden, and fade-out is ignored when it is
    /// Hidden.
    /// </summary>
    private void TimeZoneHasCome(object sender = null, LSClockEventArgs eventArgs = null) {
        if (IsTimeToShow) {
            ChangeTapableMoonObject();
            CelestialObjectFadeIn();
        } else {
            CelestialObjectFadeout();
        }
    }

    // 新規生成したStarを現在の状態に合わせてフェードインしていく呼び出す。
    private void OnScrolledEvent(Vector3 delta) {
        // The switch has no Hidden case, but RepositionStars returns before creating any star
        // while Hidden.
        RepositionStars(newStar => {
            switch (state) {
            case State.Active:
                newStar.FadeInImmediately();
                break;
            case State.FadingIn:
                // The counter goes up before the fade starts and down in Then, so Update cannot
                // end the fade while this star is still fading.
                fadingCount++;
                newStar.ResumeFadingIn(fadingStartTime)
                    .Then(_ => fadingCount--);
                break;
            case State.FadingOut:
                fadingCount++;
                newStar.ResumeFadingOut(fadingStartTime)
                    .Then(_ => fadingCount--);
                break;
            }
        });
    }

    private void OnAddSectionEvent(SectionListDirection direction) {
        // New sections get no stars while hidden or fading out; otherwise each new star fades in
        // from the start, even when the state is already Active.
        if (state == State.Hidden || state == State.FadingOut) {
            return;
        }

        RepositionStars(newStar => {
            fadingCount++;
            newStar.FadeIn().Then(_ => fadingCount--);
        });
    }

    private void ChangeTapableMoonObject() {
        var otherStatus = LSGameManager.GameContext.Street.OtherStatus;
        // The moon is tappable unless a moon piece was already taken on the current clock day; a
        // null day means one was never taken.
        if(otherStatus.DayOfGetMoonpiece == null || otherStatus.DayOfGetMoonpiece.Value != SE9Singleton<LSClock>.Instance.Now.Days) {
            mMoonCircle.spriteName = ON_MOON_SPRITE_NAME;
            mMoonCircle.collider.enabled = true;
        } else {
            mMoonCircle.spriteName = OFF_MOON_SPRITE_NAME;
            mMoonCircle.collider.enabled = false;
        }
    }

    /// <summary>
    /// Acts only on the lit sprite, and switches it off and disables the collider at once, so a
    /// second tap during the animation does nothing.
    /// </summary>
    private void Moon_Click(GameObject sender) {
        if (mMoonCircle.spriteName == ON_MOON_SPRITE_NAME) {
            mMoonCircle.spriteName = OFF_MOON_SPRITE_NAME;
            mMoonCircle.collider.enabled = false;
            getMoonSsa.gameObject.SetActive(true);
            getMoonSsa.Play();
            // The item and the day stamp are given only when the animation finishes, not at the
            // tap.
            getMoonSsa.AnimationFinished = _ => {
                getMoonSsa.ResetAnimationStatus();
                getMoonSsa.gameObject.SetActive(false);
                mFloatItemMotion.SetItemImage(items_id.MoonPiece);
                mFloatItemMotion.StartFloatMotion(mMoonCircle.gameObject);
                int item_id = 2; // moon piece item id

                var items = LSGameManager.GameContext.Street.PlayerItems;
                items.IncrementItem(item_id, 1);

                var otherStatus = LSGameManager.GameContext.Street.OtherStatus;
                // Stamping today's day makes ChangeTapableMoonObject show the unlit moon until the
                // clock day changes.
                otherStatus.DayOfGetMoonpiece = SE9Singleton<LSClock>.Instance.Now.Days;
            };
        }
    }

    public void CelestialObjectFadeIn() {
        if (state != State.Hidden) {
            return;
        }

        // The state must leave Hidden before RepositionStars runs, or that method would return
        // without creating stars.
        state = State.FadingIn;
        fadingStartTime = Time.time;
        FadeInMoon();

        RepositionStars(newStar => {
            fadingCount++;
            newStar.FadeIn().Then(_ => fadingCount--);
        });
    }

    /// <summary>
    /// Picks a random X inside a band around the centre of the scroll bounds, clamps it to the
    /// intrusion-area positions and insets it by the moon's X scale on each side, then tweens the
    /// moon's parent to a random Y.
    /// </summary>
    private void FadeInMoon() {
        var scroll = SE9Singleton<LSScrollManager>.Instance;
        var tileGenerator = SE9Singleton<LSTileGenerator>.Instance;
        var bandwidth = 9500.0f;

        var scrollableLeft = scroll.LeftLocalBoundX;
        var impossibleLeft = tileGenerator.GetLeftIntrusionAreaLocalXPosition();
        var scrollableRight = scroll.RightLocalBoundX;
        var impossibleRight = tileGenerator.GetRightIntrusionAreaLocalXPosition();
        // Midpoint of the scroll bounds; e.g. left -1000 and right 3000 give 1000.
        var currentPosition = (scrollableLeft + scrollableRight != 0) ?
            (scrollableLeft + scrollableRight) / 2 : 0;

        // With bandwidth 9500 and a centre of 1000, the band is -8500 to 10500 before clamping to
        // the intrusion positions.
        var possibleLeft = Mathf.Max(currentPosition - bandwidth, impossibleLeft);
        var possibleRight = Mathf.Min(currentPosition + bandwidth, impossibleRight);

        float moonXSize, x, y;
        Vector3 pos;
        Transform moonTransform;

        moonXSize = mMoonCircle.transform.localScale.x;

        x = UnityEngine.Random.Range(
            possibleLeft + moonXSize,
            possibleRight - moonXSize
        );
        y = UnityEngine.Random.Range(underMoonObjectY, upperShownMoonObjectY);
        
        fadedInMoonY = y;

        moonTransform = mMoonCircle.transform.parent;
        pos = new Vector3(
            x, y, moonTransform.localPosition.z
        );
        // X is set at once and only Y is tweened, so the moon moves in vertically.
        moonTransform.localPosition = new Vector3(
            x, moonTransform.localPosition.y, moonTransform.localPosition.z
        );
        var tween = TweenPosition.Begin(moonTransform.gameObject, fadingDuration, pos);
        // Makes the tween start from the position set just above.
        tween.from = moonTransform.localPosition;
    }

    /// <summary>
    /// Existing stars in range get no callback; only stars newly taken from the pool are passed to
    /// newStarAction.
    /// </summary>
    private void RepositionStars(System.Action<CelestialStar> newStarAction) {
        if (state == State.Hidden) {
            return;
        }

        int left, right;
        GetStarRangeSection(out left, out right);

        // ToArray copies the values first because SaveStar removes entries from starsMap inside
        // this loop.
        foreach (var star in GetActiveStars().ToArray()) {
            int section = star.Section;
            if (section < left || right < section) {
                SaveStar(star);
            }
        }

        for (int i=left; i<=right; i++) {
            if (starsMap.ContainsKey(i)) { // すでに生成してある
                continue;
            }

            // Without a pool, uncovered sections are left empty.
            if (mStarsPool != null) {
                CelestialStar star = (CelestialStar) mStarsPool.GetUnder(this.transform);
                
                star.Initialize(this, i, fadedInMoonY);
                starsMap.Add(i, star);

                newStarAction(star);
            }
        }
    }

    /// <summary>
    /// Returns a live view of the map's values; callers that remove stars must copy it first.
    /// </summary>
    private IEnumerable<CelestialStar> GetActiveStars() {
        return starsMap.Values;
    }
    
    /**
     * 指定された番号の星を取得する。
     * 
     * 無い場合はnullを返す
     */
    public CelestialStar GetStarAt(int section) {
        CelestialStar star;
        starsMap.TryGetValue(section, out star);

        return star;
    }

    /// <summary>
    /// Tweens the moon's parent to hiddenMoonObjectY at its current X and counts one fade per
    /// active star. The stars stay in the map until Update sees the counter at zero.
    /// </summary>
    public void CelestialObjectFadeout() {
        if (state == State.Hidden) {
            return;
        }

        state = State.FadingOut;
        fadingStartTime = Time.time;

        var pos = GetMoonUpperPosition();
        var tween = TweenPosition.Begin(
            mMoonCircle.transform.parent.gameObject, fadingDuration, pos
        );
        tween.from = mMoonCircle.transform.parent.localPosition;

        var stars = GetActiveStars().ToArray();

        foreach (var star in stars) {
            fadingCount++;
            star.FadeOut().Then(_ => fadingCount--);
        }
    }

    /// <summary>
    /// Ends everything at once. It stops the moon's tweeners and pools every star with true, where
    /// SaveStar passes false. It then clears the map, zeroes the counter and snaps the moon to the
    /// hidden Y.
    /// </summary>
    public void PutBackCelestialObjectAtOnce() {
        if (state == State.Hidden) {
            return;
        }

        var moonParent = mMoonCircle.transform.parent.gameObject;
        var tweeners = moonParent.GetComponents<UITweener>();
        foreach (var twn in tweeners) {
            twn.enabled = false;
        }
        
        var stars = GetActiveStars().ToArray();
        foreach (var star in stars) {
            mStarsPool.Save(star, true);
        }
        
        starsMap.Clear();
        state = State.Hidden;
        fadingCount = 0;

        mMoonCircle.transform.parent.localPosition = GetMoonUpperPosition();
    }

    /// <summary>
    /// rightSection is capped at MaxSectionNumber - 1, so MaxSectionNumber itself is never given a
    /// star.
    /// </summary>
    private void GetStarRangeSection(out int leftSection, out int rightSection) {
        var scroll = SE9Singleton<LSScrollManager>.Instance;
        var leftBound = scroll.LeftLocalBoundX;
        var rightBound = scroll.RightLocalBoundX;

        var screenLeftSection = Mathf.RoundToInt(
            LSMoveObjectUtil.ConvertXPositionToSectionNumber(leftBound)
        );
        var screenRightSection = Mathf.RoundToInt(
            LSMoveObjectUtil.ConvertXPositionToSectionNumber(rightBound)
        );
        
        var sm = SE9Singleton<LSSectionManager>.Instance;
        leftSection = Mathf.Max(
            screenLeftSection - extraStars,
            sm.MinimumSectionNumber
        );
        rightSection = Mathf.Min(
            screenRightSection + extraStars,
            sm.MaxSectionNumber - 1
        );
    }

    private Vector3 GetMoonUpperPosition() {
        var moonObjcTrans = mMoonCircle.transform.parent;
        Vector3 pos = new Vector3(
            moonObjcTrans.localPosition.x, hiddenMoonObjectY,
            moonObjcTrans.localPosition.z
        ); 

        return pos;
    }
    
    private void OnApplicationPause(bool paused) {
        // Skipped until Awake has finished setting up references.
        if (initialized && !paused) {
            // アプリケーションレジューム時にゲームプレイ時間帯に表示されるようにする
            SetCelestialObject();
        }
    }

    private void SaveAllStars() {
        var stars = GetActiveStars().ToArray();
        foreach (var star in stars) {
            SaveStar(star);
        }
    }

    /// <summary>
    /// Removes the map entry only if it still holds this exact star, so a different star in the
    /// same section is kept; this star goes back to the pool either way.
    /// </summary>
    private void SaveStar(CelestialStar star) {
        int section = star.Section;
        if (starsMap.ContainsKey(section) && starsMap[section] == star) {
            starsMap.Remove(section);
        }
        mStarsPool.Save(star, false);
    }

    private void OnDestroy() {
        if (lsClock != null) {
            lsClock.TimeZoneHasChanged -= TimeZoneHasCome;
        }
    }
}
