/*
 * Settings dialog that shows the language-specific purchase button, loads the sound toggles from
 * the shared application settings, and has the character play random motions while the dialog is
 * open. OnShow copies the stored BGM and sound-effect flags into the checkboxes and starts a
 * repeating motion timer. Close writes the checkbox states back, saves them, notifies the sound
 * manager, stops the timer and then closes. The tap handlers open the help board, open the
 * language overlay, or prepare and show the purchase-information window behind a loading
 * animation.
 */
using System;
using TallaZa.Data;
using System.IO;
using System.IO.IsolatedStorage;
using UnityEngine;
using System.Collections;

public class LSAppSettingsDialog : SE9UIDialog
{
    #region Begin Dialog
    
    protected override IEnumerator OnShow()
    {
        // Exactly one purchase button is active: the Ja one when the current language string
        // equals the ja code, and the other one for any other language.
        if(Localization.instance.currentLanguage == LSUserLanguageCode.ja.ToString()) {
            PurchasebuttonJa.SetActive(true);
            PurchasebuttonOther.SetActive(false);
        } else {
            PurchasebuttonJa.SetActive(false);
            PurchasebuttonOther.SetActive(true);
        }

        // ハットさんを表示する
        characterSprite.CharacterId = characters_id.Hatter;
        characterSprite.SetHFlip(true);
        characterSprite.SetVisibility(true);

        ApplicationSettings settings = LSApplicationSettingsManager.Instance.Settings;

        bgmCheckBox.isChecked = settings.SoundBGM;
        soundEffectCheckBox.isChecked = settings.SoundEffect;

        // Fires at once and then every 5 seconds until CancelInvoke in Close, so the motions keep
        // changing until Close runs.
        InvokeRepeating("SwitchAnimation", 0, 5.0f);

        yield return StartCoroutine(base.OnShow());
    }

    #endregion

    #region Dialog Control
    private void SwitchAnimation()
    {
        // The int overload of Random.Range excludes the upper bound, so with the six motions idx
        // is 0 to 5 and each motion is equally likely.
        int idx = UnityEngine.Random.Range(0, animationArray.Length);

        characterSprite.SetBaseMotion(animationArray[idx]);
    }

    /// <summary>
    /// Called when this dialog was closed.
    /// </summary>
    public override void Close()
    {
        #region BGM/SE 変更保存
        // BGM/SE 変更保存
        ApplicationSettings settings = LSApplicationSettingsManager.Instance.Settings;

        settings.SoundBGM = bgmCheckBox.isChecked;
        settings.SoundEffect = soundEffectCheckBox.isChecked;

        // BGM/SE 変更保存実行
        try {
            // Only IOException and IsolatedStorageException are caught, and both show the same
            // disk-write error dialog. Execution then continues through the rest of Close. Any
            // other exception leaves Close before the sound manager is notified and before the
            // dialog closes.
            LSApplicationSettingsManager.Instance.Save(settings);
        } catch (IOException exp) {
            // Diskエラー
            Debug.LogException(exp);
            
            LSShowDialog.DialogOptions options = new LSShowDialog.DialogOptions() {
                UseHelpButton = true,
                UseOverlapLayer = true,
                Error = exp.ToString()
            };

            LSShowDialog.ShowErrorDialogFromLocalizeKey(
                "Error_DiskIOWriteTitle",
                "Error_DiskIOWriteMessage",
                options);
        } catch (IsolatedStorageException exp) {
            // IsolatedStorageエラー
            Debug.LogException(exp);

            LSShowDialog.DialogOptions options = new LSShowDialog.DialogOptions() {
                UseHelpButton = true,
                UseOverlapLayer = true,
                Error = exp.ToString()
            };

            LSShowDialog.ShowErrorDialogFromLocalizeKey(
                "Error_DiskIOWriteTitle",
                "Error_DiskIOWriteMessage",
                options);
        }

        // Runs even when saving failed, so the sound manager still reacts to the checkbox values
        // set just above.
        SoundManager.Instance.OnBGMSettingsChanged();
        #endregion

        // 現在表示中のハットさんのアニメーションを止める
        CancelInvoke();

        // 設定窓を閉じる
        base.Close();
    }

    /// <summary>
    /// Helpボタンの「OnTap」ﾀｲﾐﾝｸﾞ
    /// </summary>
    private void HelpButton_Tap(GameObject sender)
    {
        // FindObjectOfType returns null when no such behavior exists in the scene, and the tap
        // then does nothing.
        LGLANUnityBehavior lgLan = Component.FindObjectOfType<LGLANUnityBehavior>();

        if (lgLan != null) {
            lgLan.showBoard("help");
        }
    }
    
    /// <summary>
    /// 購入のご案内ボタン > オンタップ時の処理
    /// </summary>
    private void BuyInformation_Tap(GameObject sender)
    {
        // The loading animation stays up until the Prepare callback runs, and both the success and
        // failure branches dismiss it first.
        LoadingAnimationMetaData loadingAnim = LoadingAnimationManager.Instance.ShowWaitingAnimation();

        // The window is created before Prepare runs but is shown only if Prepare reports success.
        LSBuyInformation lsBuyInfomation = SE9UIManager.CreateWindow<LSBuyInformation>(string.Empty, true);
        StartCoroutine(lsBuyInfomation.Prepare((isSuccessed, error) => {
            loadingAnim.Dismiss();

            if(isSuccessed) {
                // 準備に成功した
                SE9UIManager.ShowWindow(lsBuyInfomation);
            }else {
                // 準備に失敗した
                LSShowDialog.DialogOptions _options = new LSShowDialog.DialogOptions
                {
                    UseHelpButton = true,
                    Error = error,
                };
                // The error from Prepare is passed into the options so the dialog can show it, and
                // the dialog includes a help button.
                LSShowDialog.ShowErrorDialogFromLocalizeKey(
                    "CommonErrorDialogTitle",
                    "ApiAccessErrorMessageConnectionFailed",
                    _options
                );
            }
        }));
    }

    /// <summary>
    /// 言語設定ボタン > オンタップ時の処理
    /// </summary>
    private void LanguageButton_Tap()
    {
        LSLanguageSettingsOverlap languageSettings = SE9UIManager.CreateWindow<LSLanguageSettingsOverlap>(string.Empty, true);
        SE9UIManager.ShowWindow(languageSettings);
    }

    #endregion

    #region SerializeField
    public UICheckbox bgmCheckBox;          // bgm Checkbox
    public UICheckbox soundEffectCheckBox;  // soundEffect CheckBox

    public NpcSprite characterSprite;       // hat は NPC(Sprite)
    /// <summary>
    /// Pool used by SwitchAnimation; each entry has the same chance of being picked.
    /// </summary>
    private CharacterMotionType[] animationArray = new CharacterMotionType[] {  CharacterMotionType.Wait,
                                                                                CharacterMotionType.Walk,
                                                                                CharacterMotionType.Happy, 
                                                                                CharacterMotionType.Hello,
                                                                                CharacterMotionType.Talk,
                                                                                CharacterMotionType.Yeah,
    };                                                                                 // Hatに与えるﾓｰｼｮﾝﾘｽﾄ

    public GameObject PurchasebuttonJa;
    public GameObject PurchasebuttonOther;
    #endregion
}
