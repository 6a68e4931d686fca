/*
 * A reusable confirmation dialog. Callers set the title, message, button labels, dialog type,
 * callbacks, an optional countdown and error details, and OnShow turns the OK, Cancel, help and
 * close buttons on or off according to the type. Ok_Click and Cancel_Click mark a button as
 * pushed, run their callback and then Close. Close clears the callbacks, the type and the
 * countdown, so a reused instance starts over as Normal. When asked to, Close treats any close
 * without a button press as a cancel. Update closes the dialog once the countdown end time has
 * passed.
 */
using UnityEngine;
using System.Collections;
using System;

public class LSConfirmDialogOverlap : SE9UIOverlap
{
    /// <summary>
    /// Both callbacks get the dialog's GameObject. Close and Reset clear them, so they must be set
    /// again before each show.
    /// </summary>
    public Action<GameObject> OnOkClick;
    public Action<GameObject> OnCancelClick;

    private LSIconLabelController mTitleLabel;
    private LSIconLabelController mLabelController;
    private SE9UIGrid mButtonsContainer;

    private ConfirmDialogType type = ConfirmDialogType.Normal;

    public GameObject okButton;
    public LSUILabel okButtonLabel;
    public GameObject cancelButton;
    public LSUILabel cancelButtonLabel;
    public GameObject helpButton;
    public GameObject closeButton;
    /// <summary>
    /// When true, any close that does not come from OK or Cancel runs OnCancelClick after the
    /// window has closed. This covers the close button, the countdown and the custom message
    /// button.
    /// </summary>
    public bool HandleCloseWithoutButtonPushAsCancel { get; set; }

    /// <summary>
    /// Compared with LSDateTime.JapanNow every frame; null means no countdown.
    /// </summary>
    public DateTime? countDownEndTimeOrNull = null;
    /// <summary>
    /// Set by Ok_Click and Cancel_Click so Close can tell a button close from any other close.
    /// </summary>
    private bool buttonPushed;
    private string error;
    private string errorStackTrace;

    protected override void Awake()
    {
        // The children are looked up by name, so the prefab must contain children named Title,
        // IconLabel and Buttons.
        mTitleLabel = transform.Find("Title").GetComponent<LSIconLabelController>();
        mLabelController = transform.Find("IconLabel").GetComponent<LSIconLabelController>();
        mButtonsContainer = transform.Find("Buttons").GetComponent<SE9UIGrid>();
    }

    protected override void Update()
    {
        base.Update();
        if (countDownEndTimeOrNull != null)
        {
            TimeSpan timeSpan = countDownEndTimeOrNull.Value - LSDateTime.JapanNow;
            // Fires as soon as the end time is reached or passed. Close sets the countdown back to
            // null, so it fires only once.
            if (timeSpan.Ticks <= 0)
            {
                Debug.Log("close");
                Close();
            }
        }
    }
    protected override IEnumerator OnShow()
    {
        // Togglable
        switch (type)
        {
            // Simple shows OK and close, Normal adds Cancel, and HelpInfomation swaps Cancel for
            // help. NoCancel also hides close, which leaves OK as the only button.
            case ConfirmDialogType.Simple:
                okButton.SetActive(true);
                cancelButton.SetActive(false);
                helpButton.SetActive(false);
                closeButton.SetActive(true);
                break;
            case ConfirmDialogType.Normal:
                okButton.SetActive(true);
                cancelButton.SetActive(true);
                helpButton.SetActive(false);
                closeButton.SetActive(true);
                break;
            case ConfirmDialogType.HelpInfomation:
                okButton.SetActive(true);
                cancelButton.SetActive(false);
                helpButton.SetActive(true);
                closeButton.SetActive(true);
                break;
            case ConfirmDialogType.NoCancel:
                okButton.SetActive(true);
                cancelButton.SetActive(false);
                helpButton.SetActive(false);
                closeButton.SetActive(false);
                break;
        }
        // Turning buttons on and off changes the layout, so the grid is repositioned and the panel
        // refreshed before the base show.
        mButtonsContainer.repositionNow = true;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.Refresh();
        }
        yield return StartCoroutine(base.OnShow());
    }

    public override void Close()
    {
        // The callback is captured before the fields are cleared, so it can still run after
        // base.Close.
        var cancelCallback = this.OnCancelClick;
        bool runCancelCallback = false;
        if (!this.buttonPushed && this.HandleCloseWithoutButtonPushAsCancel && this.OnCancelClick != null)
        {
            runCancelCallback = true;
        }
        this.OnOkClick = null;
        this.OnCancelClick = null;

        this.buttonPushed = false;
        this.HandleCloseWithoutButtonPushAsCancel = false;
        this.type = ConfirmDialogType.Normal;
        this.countDownEndTimeOrNull = null;

        base.Close();

        // Runs after base.Close, so the callback sees a closed dialog and can open another window.
        if (runCancelCallback)
        {
            cancelCallback(gameObject);
        }
    }

    /// <summary>
    /// Besides the per-show settings, Reset also clears the error data and turns back on any
    /// localizers that SetOKButtonLabel or SetCancelButtonLabel turned off.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        this.error = null;
        this.errorStackTrace = null;
        this.OnOkClick = null;
        this.OnCancelClick = null;

        this.buttonPushed = false;
        this.HandleCloseWithoutButtonPushAsCancel = false;
        this.type = ConfirmDialogType.Normal;
        this.countDownEndTimeOrNull = null;

        var okLabelLocalize = this.okButtonLabel.GetComponent<LSUILocalize>();
        if (okLabelLocalize != null)
        {
            // Localizeの起動は数フレーム後になるので、
            // 先にResetしないと前回値が出てしまうことがある
            okLabelLocalize.enabled = true;
        }

        var cancelLabelLocalize = this.cancelButtonLabel.GetComponent<LSUILocalize>();
        if (cancelLabelLocalize != null)
        {
            // Localizeの起動は数フレーム後になるので、
            // 先にResetしないと前回値が出てしまうことがある
            cancelLabelLocalize.enabled = true;
        }
    }

    public void SetTitle(string pTitle)
    {
        mTitleLabel.SetValue(pTitle);
    }

    public void SetMessage(string pText)
    {
        mLabelController.SetValue(pText, null, null);
    }

    public void SetCustomButtonIntoMessage(GameObject button, Action onClickAction)
    {
        // The custom button closes the dialog before running its action. buttonPushed stays false
        // here, so the cancel callback also runs if HandleCloseWithoutButtonPushAsCancel is set.
        mLabelController.InitializeCustomButton(button, () =>
        {
            this.Close();
            onClickAction();
        });
    }

    public void SetMessage(string pText, UIAtlas pUiAtlas, string pSpriteName)
    {
        mLabelController.SetValue(pText, pUiAtlas, pSpriteName);
    }

    /// <summary>
    /// OKボタンのラベルを変更する
    /// </summary>
    /// <param name="text"></param>
    public void SetOKButtonLabel(string text)
    {
        // The localizer stays off until Reset turns it back on.
        var existingLocalizer = this.okButtonLabel.GetComponent<LSUILocalize>();
        if (existingLocalizer != null)
        {
            // Localizerを使っていると動的に変えても、設定値に戻されてしまう。
            // ほかでも使われているので無効化しておくのが無難。
            existingLocalizer.enabled = false;
        }
        this.okButtonLabel.text = text;
    }

    /// <summary>
    /// Cancelボタンのラベルを変更する
    /// </summary>
    /// <param name="text"></param>
    public void SetCancelButtonLabel(string text)
    {
        var existingLocalizer = this.cancelButtonLabel.GetComponent<LSUILocalize>();
        if (existingLocalizer != null)
        {
            // Localizerを使っていると動的に変えても、設定値に戻されてしまう。
            // ほかでも使われているので無効化しておくのが無難。
            existingLocalizer.enabled = false;
        }
        this.cancelButtonLabel.text = text;
    }

    public void SetDialogType(ConfirmDialogType type)
    {
        this.type = type;
    }

    /// <summary>
    /// Kept only for the help button, which passes it to the error report.
    /// </summary>
    public void SetError(
        string error,
        string stackTrace)
    {
        this.error = error;
        this.errorStackTrace = stackTrace;
    }

    void Ok_Click(GameObject sender)
    {
        // The flag is set before the callback and Close, so Close does not also take the cancel
        // path.
        this.buttonPushed = true;
        if (OnOkClick != null)
        {
            OnOkClick(gameObject);
        }
        Close();
    }

    void Cancel_Click(GameObject sender)
    {
        this.buttonPushed = true;
        if (OnCancelClick != null)
        {
            OnCancelClick(gameObject);
        }

        Close();
    }

    void HelpButton_Tap(GameObject sender)
    {
        // The help board opens only if that behaviour exists in the scene; the error report is
        // sent either way.
        LGLANUnityBehavior lgLANUnityBehaviour = GameObject.FindObjectOfType<LGLANUnityBehavior>();
        if(lgLANUnityBehaviour != null)
        {
            lgLANUnityBehaviour.showBoard("help");
        }
        LSErrorReport.OnErrorAndHelpRequested(this.error, this.errorStackTrace);
    }
}
