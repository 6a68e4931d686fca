/*
 * A reusable OK/Cancel message dialog. Callers configure it with SetDialogType, UseSysFont,
 * SetTitle, SetMessage and the OnOkClick/OnCancelClick callbacks before showing it. OnShow picks
 * the visible buttons from the type and switches between bitmap-font and system-font labels
 * according to useSysFontLabel. It also applies the text alignment. Button handlers mark
 * buttonPushed, run their callback and close. Close can treat any other close as a cancel, then
 * clears callbacks, type and countdown so the next showing starts from defaults. An optional
 * countdown in Update closes the dialog automatically.
 */
using UnityEngine;
using System.Collections;
using System;

public class LSConfirmDialog : SE9UIDialog {
    public Action<GameObject> OnOkClick;
    public Action<GameObject> OnCancelClick;

    public GameObject closeButton;
	protected LSIconLabelController mTitleLabel;
	protected LSIconLabelController mLabelController;
	protected SE9UIGrid mButtonsContainer;
    protected ConfirmDialogType type;

    public UISysFontLabel titleSysFontLabel;
    public UISysFontLabel msgSysFontLabel;

    public GameObject okButton;
	public GameObject cancelButton;
	public GameObject helpButton;

    public UILabel[] buttonNormalFontLabels;
    public UISysFontLabel[] buttonSysFontLabels;

    /// <summary>
    /// When true, a close not caused by the OK or Cancel button still invokes OnCancelClick. Close
    /// and Reset turn it off again, so it must be set for each showing.
    /// </summary>
    public bool HandleCloseWithoutButtonPushAsCancel { get; set; }
    public TextAlignment Alignment { get; set; }

    /// <summary>
    /// Set by Ok_Click and Cancel_Click just before Close, so Close can tell a button press from
    /// any other kind of close.
    /// </summary>
    protected bool buttonPushed;
    /// <summary>
    /// SetTitle, SetMessage and OnShow all read this flag, so UseSysFont must be called before any
    /// text is set. Only Reset clears it; Close does not.
    /// </summary>
    protected bool useSysFontLabel;
    protected string error;
    protected string errorStackTrace;

    protected override void Awake()
    {
        mTitleLabel = this.transform.Find("Title").GetComponent<LSIconLabelController>();
        mLabelController = this.transform.Find("IconLabel").GetComponent<LSIconLabelController>();
        mButtonsContainer = this.transform.Find("Buttons").GetComponent<SE9UIGrid>();
        Alignment = TextAlignment.Center;
    }


    /// <summary>
    /// When set, Update closes the dialog once LSDateTime.JapanNow reaches this time. Close clears
    /// it, so the check stops afterwards.
    /// </summary>
    public DateTime? countDownEndTimeOrNull;

    protected override void Update()
    {
        base.Update();

        if (countDownEndTimeOrNull.HasValue)
        {
            TimeSpan subs = countDownEndTimeOrNull.Value - LSDateTime.JapanNow;

            // Example: with an end time 3 s ahead, subs stays positive for 3 s. After that it is
            // zero or negative and the dialog closes.
            if (subs.Ticks <= 0)
            {
                Debug.Log("close");
                Close();
            }
        }
    }

    protected override IEnumerator OnShow()
    {
        // SetButton reads type, so SetDialogType must be called before showing. Close resets type
        // to Normal.
        SetButton();

        foreach (var label in this.buttonNormalFontLabels)
        {
            label.gameObject.SetActive(!useSysFontLabel);
        }
        foreach (var label in this.buttonSysFontLabels)
        {
            label.gameObject.SetActive(useSysFontLabel);
        }

        if (this.mButtonsContainer != null)
        {
            this.mButtonsContainer.Reposition();
        }

        if (titleSysFontLabel != null)
        {
            titleSysFontLabel.gameObject.SetActive(useSysFontLabel);
        }
        mTitleLabel.gameObject.SetActive(!useSysFontLabel);

        var panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.Refresh();
        }

        // Each Alignment value maps directly onto both label kinds. The system-font message label
        // is optional and is skipped when unassigned.
        switch (Alignment)
        {
            case TextAlignment.Left:
                if (msgSysFontLabel != null)
                {
                    msgSysFontLabel.Alignment = SysFont.Alignment.Left;
                }
                mLabelController.textAlign = LSIconLabelController.Pivot.Left;
                break;
            case TextAlignment.Center:
                if (msgSysFontLabel != null)
                {
                    msgSysFontLabel.Alignment = SysFont.Alignment.Center;
                }
                mLabelController.textAlign = LSIconLabelController.Pivot.Center;
                break;
            case TextAlignment.Right:
                if (msgSysFontLabel != null)
                {
                    msgSysFontLabel.Alignment = SysFont.Alignment.Right;
                }
                mLabelController.textAlign = LSIconLabelController.Pivot.Right;
                break;
        }

        yield return StartCoroutine(base.OnShow());
    }

    public override void Close()
    {
        // Example: a dialog with this flag set that is closed by its countdown runs OnCancelClick.
        // One closed through Cancel_Click does not run it a second time, because buttonPushed is
        // already true.
        if (!this.buttonPushed && HandleCloseWithoutButtonPushAsCancel && OnCancelClick != null)
        {
            OnCancelClick(this.gameObject);
        }

        // Callbacks, flags, type and countdown are cleared on every close, so a reused dialog
        // needs its setup again. The font choice and error text persist until Reset.
        this.OnOkClick = null;
        this.OnCancelClick = null;
        this.buttonPushed = false;
        this.HandleCloseWithoutButtonPushAsCancel = false;
        type = ConfirmDialogType.Normal;
        this.countDownEndTimeOrNull = null;
        base.Close();
    }

    public override void Reset()
    {
        base.Reset();
        this.useSysFontLabel = false;
        this.error = null;
        this.errorStackTrace = null;
        this.OnOkClick = null;
        this.OnCancelClick = null;
        this.buttonPushed = false;
        this.HandleCloseWithoutButtonPushAsCancel = false;
        type = ConfirmDialogType.Normal;
        this.countDownEndTimeOrNull = null;
    }

    public void SetTitle(string pTitle) {
        if (useSysFontLabel)
        {
            titleSysFontLabel.Text = pTitle;
        }
        else
        {
			mTitleLabel.SetValue(pTitle);
        }
    }

	public void SetMessage(string pText) {
		// Calls the three-argument overload with no icon, then applies the same label toggling and
		// text a second time.
		SetMessage(pText, null, null);

        msgSysFontLabel.gameObject.SetActive(useSysFontLabel);
        mLabelController.gameObject.SetActive(!useSysFontLabel);
        if (useSysFontLabel)
        {
            msgSysFontLabel.Text = pText;
        }
        else
        {
            mLabelController.SetValue(pText, null, null);
        }
    }

    public void SetCustomButtonIntoMessage(GameObject button, Action onClickAction)
    {
        // The wrapped action closes this dialog before onClickAction runs.
        mLabelController.InitializeCustomButton(button, () =>
        {
            Close();
            onClickAction();
        });
    }

    public void SetMessage(string pText, UIAtlas pUiAtlas, string pSpriteName)
    {
        msgSysFontLabel.gameObject.SetActive(useSysFontLabel);
        mLabelController.gameObject.SetActive(!useSysFontLabel);
        if (useSysFontLabel)
        {
            msgSysFontLabel.Text = pText;
        }
        else
        {
            mLabelController.SetValue(pText, pUiAtlas, pSpriteName);
        }
    }

    public void SetDialogType(ConfirmDialogType type)
    {
        this.type = type;
    }

    public void UseSysFont()
    {
        this.useSysFontLabel = true;
    }

    public void UseSysFontIfFontNotLoaded()
    {
        if (!LSFontManager.Instance.HasLoadedFonts)
        {
            Debug.Log("font not yet loaded, so use system font.");
            this.UseSysFont();
        }
    }

    public void SetError(string error, string stackTrace)
    {
        this.error = error;
        this.errorStackTrace = stackTrace;
    }

	/// <summary>
	/// OK is shown in every listed type. Cancel appears for Normal and Continue, and the close
	/// button for Simple, Normal and HelpInfomation. The optional help button appears only for
	/// HelpInfomation. Any other type leaves the buttons as they are.
	/// </summary>
	protected virtual void SetButton() {
		switch(type) {
		case ConfirmDialogType.Simple:
			this.okButton.SetActive(true);
			this.cancelButton.SetActive(false);
            this.closeButton.SetActive(true);
            if (helpButton != null)
            {
                this.helpButton.SetActive(false);
            }
			break;
		case ConfirmDialogType.Normal:
			this.okButton.SetActive(true);
			this.cancelButton.SetActive(true);
			this.closeButton.SetActive(true);
            if (helpButton != null)
            {
                this.helpButton.SetActive(false);
            }
			break;
        case ConfirmDialogType.HelpInfomation:
            this.okButton.SetActive(true);
            this.cancelButton.SetActive(false);
            this.closeButton.SetActive(true);
            if (helpButton != null)
            {
                this.helpButton.SetActive(true);
            }
            break;
        case ConfirmDialogType.Continue:
            this.okButton.SetActive(true);
            this.cancelButton.SetActive(true);
            this.closeButton.SetActive(false);
            if (helpButton != null)
            {
                this.helpButton.SetActive(false);
            }
            break;
        case ConfirmDialogType.NoCancel:
            this.okButton.SetActive(true);
            this.cancelButton.SetActive(false);
            this.closeButton.SetActive(false);
            if (helpButton != null)
            {
                this.helpButton.SetActive(false);
            }
            break;
		}
	}

    private void Ok_Click(GameObject sender)
    {
        // The inherited OnClose is cleared only when OnOkClick is set. buttonPushed is set before
        // Close, so the close-as-cancel path is skipped.
        if (OnOkClick != null)
        {
            OnClose = null;
            OnOkClick(this.gameObject);
        }
        this.buttonPushed = true;
        Close();
    }

    private void Cancel_Click(GameObject sender)
    {
        if (OnCancelClick != null)
        {
            OnClose = null;
            OnCancelClick(this.gameObject);
        }
        this.buttonPushed = true;
        Close();
    }

    private void HelpButton_Tap(GameObject sender)
    {
        // The help board opens only if an LGLANUnityBehavior exists in the scene. The error and
        // stack trace from SetError are reported either way, as null if none were set.
        var options = FindObjectOfType<LGLANUnityBehavior>();
        if (options != null)
        {
            options.showBoard("help");
        }
        LSErrorReport.OnErrorAndHelpRequested(error, errorStackTrace);
    }
}
