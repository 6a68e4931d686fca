/*
 * Drives an opening sequence built from named effect sprites, two scroll objects and a curtain
 * tween. Initialize indexes the active objects tagged Fx by name and moves them to the Default
 * layer, then half a second later resets the scrolls, hides the listed objects and places alice.
 * ShowFx shows and plays one effect, and OnFxEnd waits for a frame target and chooses the next
 * step from a shared counter. IsDeconstructable is false while a tween or scroll animation runs.
 * OnSequenceHasEnded hides the dialog, sets the download flag, clears InSession and raises
 * OnFinished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// OpeningScene
/// </summary>
public class LSOpeningSequence : MonoBehaviour
{
    public bool playSequence = false;
    /// <summary>
    /// Static instance set in Awake, so the most recently awakened sequence is the one Instance
    /// returns.
    /// </summary>
    static LSOpeningSequence inst;

    /// <summary>
    /// 終了コールバック
    /// </summary>
    public event Action<LSOpeningSequence> OnFinished;

    public static LSOpeningSequence Instance
    {
        get { return inst; }
    }

    public GameObject lewis = null;
    public GameObject alice = null;
    public Vector3 alicePosition;
    public float flashIntervalTime;

    public GameObject leftScrollObject = null;
    public GameObject rightScrollObject = null;

    public TweenScale scrollTweenScale = null;

    public GameObject[] hiddenObject = null;

    Dictionary<string, GameObject> listFx = new Dictionary<string, GameObject>();
    /// <summary>
    /// Zero means the next OnFxEnd waits for the playing sprite's own end frame.
    /// </summary>
    float frameTarget = 0f;
    /// <summary>
    /// Starts at -1 so the first ShowFx makes it 0, the flash step in OnFxEnd.
    /// </summary>
    int sequenceFxIndex = -1;

    public bool InSession { get; private set; }

    public bool IsDeconstructable { get; private set; }

    void Awake()
    {
        inst = this;
        IsDeconstructable = true;
    }

    public void Initialize()
    {
        // Disabling only stops Unity callbacks; the setup below still runs.
        if (!playSequence)
            enabled = false;
        //全スプライトを一旦非表示
        GameObject[] list = GameObject.FindGameObjectsWithTag("Fx");
        foreach (GameObject fx in list)
        {
            // Dictionary.Add throws if two Fx objects share a name or Initialize runs twice.
            listFx.Add(fx.name, fx);
            fx.layer = LayerMask.NameToLayer("Default");
        }

        alice = GameObject.Find("alice_sit_ssa");

        Invoke("SetInitialObjectState", 0.5f);
    }

    public void SetInitialObjectState()
    {
        leftScrollObject.transform.localPosition = new Vector3(6f, -450f, -72f);
        rightScrollObject.transform.localPosition = new Vector3(-6f, -450f, -72f);
        scrollTweenScale.gameObject.SetActive(false);
        foreach (GameObject obj in hiddenObject)
        {
            obj.SetActive(false);
        }
        alice.transform.localPosition = alicePosition;
        InSession = true;
    }

    public void ShowFx(string name, Vector3 locator)
    {
        // Advanced before the lookup, so an unknown name still moves the step counter.
        sequenceFxIndex++;
        GameObject fxContainer;
        if (listFx.TryGetValue(name, out fxContainer))
        {
            SsSprite fx = fxContainer.GetComponent<SsSprite>();
            if (fx)
            {
                SE9Logger.LogDebug(name + " <> " + locator);
                fxContainer.transform.localPosition = locator;
                fxContainer.layer = LayerMask.NameToLayer("UICamera3D");
                fx.AnimFrame = 0f;
                fx.Play();
                // Started by method name, so the string must match the coroutine below.
                StartCoroutine("OnFxEnd", fx);
            }
        }
        else
        {
            SE9Logger.LogDebug(gameObject.name + " WTF !!! Error no fx found ...XD");
        }

    }

    private IEnumerator OnFxEnd(SsSprite current)
    {
        // Example: with frameTarget 0 and an end frame of 45, the wait lasts until frame 45.
        if (frameTarget <= 0f)
            frameTarget = current._endAnimeFrame;

        while (current.AnimFrame < frameTarget)
        {
            yield return null;
        }

        // The counter is read after waiting, so any ShowFx called meanwhile changes which step
        // runs; step 0 shows the pika effect, which raises the counter to 1 and leads to step 1.
        switch (sequenceFxIndex)
        {
            //フラッシュ
            case 0:
                {
                    frameTarget = 60;
                    ShowFx("pika__pika__ssa", new Vector3(300f, -205f, -150f));
                }
                break;

            case 1:
                {
                    frameTarget = 0f;
                    UITweener tween = listFx["FlashFx"].GetComponent<UITweener>();
                    tween.enabled = true;
                    // Holds for the forward flash tween plus flashIntervalTime before replaying it
                    // in reverse.
                    yield return new WaitForSeconds(tween.duration + flashIntervalTime);
                    //最後のフラッシュのみ削除処理
                    current.AnimFrame = 0f;
                    tween.duration = 1;
                    // Stays false until the reverse tween's onFinished fires.
                    IsDeconstructable = false;
                    tween.onFinished = (uiTween) =>
                    {
                        IsDeconstructable = true;
                    };
                    tween.Play(false);
                    listFx["pon_pon_ssa"].transform.localScale = Vector3.one;
                    break;
                }
            case 2:
                break;
        }
    }

    public void OpenCurtain()
    {
        scrollTweenScale.gameObject.SetActive(true);
        scrollTweenScale.enabled = true;
        // Reset rewinds the tween so it starts from the beginning each time the curtain opens.
        scrollTweenScale.Reset();
        IsDeconstructable = false;
        // Assignment replaces any earlier onFinished handler instead of adding to it.
        scrollTweenScale.onFinished = (UITweener uiTweener) =>
        {
            foreach (GameObject obj in hiddenObject)
            {
                obj.SetActive(true);
            }
            StartCoroutine(ScrollAnimationPlay());
        };
        scrollTweenScale.Play(true);
    }

    private IEnumerator ScrollAnimationPlay()
    {
        IsDeconstructable = false;
        leftScrollObject.animation.Play();
        rightScrollObject.animation.Play();

        // Keeps polling each frame until both scroll animations have stopped.
        while (leftScrollObject.animation.isPlaying || rightScrollObject.animation.isPlaying)
        {
            yield return null;
        }
        IsDeconstructable = true;
    }


    public void OnSequenceHasEnded()
    {
        StartCoroutine(_OnSequenceHasEnded());
    }

    private IEnumerator _OnSequenceHasEnded()
    {
        var openingDialog = FindObjectOfType<LSOpeningDialogController>();

        if (openingDialog != null)
        {
            // Deactivation is deferred to a one-time update action.
            SE9UpdateManager.AddOneTimeUpdateAction(() => openingDialog.gameObject.SetActive(false));
        }
        
        LSGameManager.GameContext.Street.OtherStatus.InitialDownloadFlag = true;
        // Waits one frame before clearing InSession and notifying listeners.
        yield return null;
        InSession = false;

        if (OnFinished != null)
            OnFinished(this);
    }
}
