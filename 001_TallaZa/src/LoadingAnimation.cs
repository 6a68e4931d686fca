/*
 * Drives one pooled loading overlay. Its setters turn the contents type and option flags into
 * visible titles, progress bar and tips, while Message and MaskAlpha write straight through to the
 * inspector-assigned parts. OnDequeue blocks the rest of the UI and touch gestures, refreshes
 * every part and activates the overlay; OnDismiss undoes both and deactivates it. OnSaveToPool
 * resets type and options so a reused instance starts hidden. Of the normal message label and the
 * system-font label, only one is active, chosen by whether the font manager has loaded its fonts.
 */
using UnityEngine;

public class LoadingAnimation : MonoBehaviour
{
    public LoadingAnimationParameter components;

    LoadingAnimationContentsType contentsType;

    /// <summary>
    /// The setter reacts only to a real change, so assigning the same type again does not rebuild
    /// the titles.
    /// </summary>
    public LoadingAnimationContentsType ContentsType
    {
        get
        {
            return this.contentsType;
        }
        set
        {
            if (this.contentsType != value)
            {
                this.contentsType = value;
                this.UpdateText();
            }
        }
    }

    LoadingAnimationOption options;

    /// <summary>
    /// Same change-only rule; a change re-evaluates whether the progress bar and tips are visible.
    /// </summary>
    public LoadingAnimationOption Options
    {
        get
        {
            return this.options;
        }
        set
        {
            if (this.options != value)
            {
                this.options = value;
                this.OnOptionsChanged();
            }
        }
    }

    public ProgressBar ProgressBar
    {
        get
        {
            if (this.components == null)
            {
                return null;
            }
            return this.components.progressBar;
        }
    }

    /// <summary>
    /// Writes both labels, so the text is right whichever one UpdateMessageLabelActivity leaves
    /// active; the getter reads only the normal label.
    /// </summary>
    public string Message
    {
        get
        {
            if (this.components == null || this.components.message == null)
            {
                return null;
            }
            return this.components.message.text;
        }
        set
        {
            if (this.components == null)
            {
                return;
            }

            if (this.components.message != null)
            {
                this.components.message.text = value;
            }

            if (this.components.sysFontMessage != null)
            {
                this.components.sysFontMessage.Text = value;
            }
        }
    }

    /// <summary>
    /// Returns 0 when no mask is assigned, and setting it then does nothing.
    /// </summary>
    public float MaskAlpha
    {
        get
        {
            if (this.components == null || this.components.mask == null)
            {
                return 0;
            }
            return this.components.mask.alpha;
        }
        set
        {
            if (this.components == null || this.components.mask == null)
            {
                return;
            }
            this.components.mask.alpha = value;
        }
    }

    /// <summary>
    /// UI and gestures are disabled before the overlay is shown, and the progress bar is reset only
    /// on this path. The message label is chosen after the object is activated.
    /// </summary>
    public void OnDequeue()
    {
        SE9UIManager.Instance.DisableAllUI();
        SE9Singleton<FingerGesturesActivator>.Instance.DeActivateAll();

        this.UpdateText();
        this.UpdateProgressBarState(true);
        this.UpdateTipsMessageState();

        this.gameObject.SetActive(true);
        this.UpdateMessageLabelActivity();

        var panel = this.GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.Refresh();
        }
    }

    public void OnDismiss()
    {
        SE9UIManager.Instance.EnableAllUI();
        SE9Singleton<FingerGesturesActivator>.Instance.ActivateAll();

        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// None hides both titles. The listed types fill localized text and activate both labels, so
    /// FirstLaunch and Launch show a subtitle with null text; any other type leaves both texts null
    /// but still activates them.
    /// </summary>
    void UpdateText()
    {
        Debug.Log("contents type = " + this.contentsType);

        var title = this.components.title as LSUILabel;
        var subtitle = this.components.subTitle as LSUILabel;

        if (this.contentsType == LoadingAnimationContentsType.None)
        {
            if (title != null)
            {
                title.gameObject.SetActive(false);
            }

            if (subtitle != null)
            {
                subtitle.gameObject.SetActive(false);
            }
            return;
        }

        string titleText = null;
        string subtitleText = null;
        switch (this.contentsType)
        {
            case LoadingAnimationContentsType.FirstLaunch:
                titleText = Localization.instance.Get("Loading_DreamGardenHe");
                subtitleText = null;
                break;
            case LoadingAnimationContentsType.Launch:
                titleText = Localization.instance.Get("Loading_DataKousin");
                subtitleText = null;
                break;
            case LoadingAnimationContentsType.VisitingFriend:
                titleText = Localization.instance.Get("Loading_YaneuraOdekake");
                subtitleText = Localization.instance.Get("Loading_OdekakeJikanKakaruyo");
                break;
        }

        if (title != null)
        {
            title.text = titleText;
            title.gameObject.SetActive(true);
        }

        if (subtitle != null)
        {
            subtitle.text = subtitleText;
            subtitle.gameObject.SetActive(true);
        }
    }

    void OnOptionsChanged()
    {
        this.UpdateProgressBarState();
        this.UpdateTipsMessageState();
    }

    /// <summary>
    /// Visibility follows the UseProgressBar flag. With resetProgress, which only OnDequeue passes,
    /// the bar is also updated with zero values each time the overlay is shown.
    /// </summary>
    void UpdateProgressBarState(bool resetProgress = false)
    {
        if (this.components.progressBar == null)
        {
            return;
        }

        var bar = this.components.progressBar;
        if ((this.options & LoadingAnimationOption.UseProgressBar) == LoadingAnimationOption.UseProgressBar)
        {
            bar.gameObject.SetActive(true);
            if (resetProgress)
            {
                bar.ExecuteUpdateWithAnimation(0f, 0f, 1e-06f, true);
            }
        }
        else
        {
            bar.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Until fonts are loaded, the system-font label shows and the normal one hides; after loading,
    /// it is the reverse. Either label may be unassigned and is then skipped.
    /// </summary>
    void UpdateMessageLabelActivity()
    {
        if (this.components == null)
        {
            return;
        }

        var useSysFont = !LSFontManager.Instance.HasLoadedFonts;
        var normalLabel = this.components.message;
        if (normalLabel != null)
        {
            normalLabel.gameObject.SetActive(!useSysFont);
        }

        var sysFontLabel = this.components.sysFontMessage;
        if (sysFontLabel != null)
        {
            sysFontLabel.gameObject.SetActive(useSysFont);
        }
    }

    /// <summary>
    /// Tips are shown only when UseTips is set in the options.
    /// </summary>
    void UpdateTipsMessageState()
    {
        if (this.components.tipsMessage == null)
        {
            return;
        }

        var tips = this.components.tipsMessage;
        tips.gameObject.SetActive((this.options & LoadingAnimationOption.UseTips) == LoadingAnimationOption.UseTips);
    }

    /// <summary>
    /// Assigning through the properties repaints only when the old values were not None: UpdateText
    /// hides both titles, and OnOptionsChanged hides the bar and tips.
    /// </summary>
    void OnSaveToPool()
    {
        //プールに保存し再利用するため一旦リセット
        this.ContentsType = LoadingAnimationContentsType.None;
        this.Options = LoadingAnimationOption.None;
    }

    /// <summary>
    /// Re-reads the localized titles when the language changes.
    /// </summary>
    void OnLocalize(Localization loc)
    {
        this.UpdateText();
    }

    /// <summary>
    /// Chooses the message label again once fonts finish loading.
    /// </summary>
    void OnFontLoaded(LSFontManager fontManager)
    {
        this.UpdateMessageLabelActivity();
    }
}
