/*
 * Drives a horizontal gauge by scaling the foreground transform's x by a percentage from 0 to 100
 * and moving an end arrow along with it. Values are set directly through progressPercentage or
 * animated at a constant rate by ExecuteUpdateWithAnimation, which raises OnProgressEnd when it
 * finishes, and ExecuteFlashBackgroundAnimation fades the background widget in and out once.
 * Update advances both animations each frame. Init records the starting scale, arrow position and
 * background color and is called lazily by the methods that depend on it, so the bar also works
 * when used before Awake.
 */
using System;
using UniLinq;
using UnityEngine;

/// <summary>
/// プログレスバーのスクリプト
/// </summary>
public class ProgressBar : MonoBehaviour
{
    // ReSharper disable once InconsistentNaming
    [SerializeField]
    private float percentage;
    // ReSharper disable NotAccessedField.Local
    // ReSharper disable InconsistentNaming

    public Transform foreground;            // ゲージ

    /// <summary>
    /// Shown only while the gauge is above 0.1%, see SetProgress.
    /// </summary>
    private UISprite foregroundFilled;      //プログレスバーの本体
    public Transform flashBackground;       //枠の背景
    private UIWidget flashBackgroundWidget; //枠の背景
    public Transform valueArrow;             // ゲージの端

    // ReSharper enable InconsistentNaming
    // ReSharper enable NotAccessedField.Local
    private Vector3 firstValueArrowPosition;    // ゲージの端

    /// <summary>
    /// Full-size scale of the foreground taken from its scale at Init; SetProgress multiplies its x
    /// by the fraction.
    /// </summary>
    private Vector2 progressBarSize;            // プログレスバーの基本サイズ
    private bool flashBackgroundIsActive;       // なんだか点滅するアニメーションをするか
    private float flashBackgroundAnimationTime; // 点滅する時間
    private bool updateWithAnimationIsActive;   // 棒が伸びるアニメーションがアクティブかどうか
    private float updateAnimationTime;          // 棒が伸びるアニメーションをする時間
    /// <summary>
    /// Percent change per second of the running fill animation, applied each frame as deltaTime
    /// times this rate.
    /// </summary>
    private float deltaPercentageForUpdateWithAnimation;
    private float secCount;     // タイマー
    private bool initialized;   // 初期化したかどうか
    private Color flashBackgroundDefaultColor;  // 点滅する時に戻すための色


    /// <summary>
    /// 設定しているゲージ
    /// </summary>
    public float progressPercentage
    {
        get { return percentage; }
        set { this.SetProgress(value, false); }
    }
    /// <summary>
    /// ゲージの基本サイズ
    /// </summary>
    public Vector2 progressBarMaxSize
    {
        get { return progressBarSize; }
        // Only a real change triggers ForceUpdate, which redraws at the current percentage with
        // the new size.
        set
        {
            if (progressBarSize != value)
            {
                progressBarSize = value; this.ForceUpdate();
            }
        }
    }

    /// <summary>
    /// ゲージが貯まったときに送信される
    /// </summary>
    public event Action<ProgressBar> OnProgressEnd;

    private void Awake()
    {
        this.Init();
    }


    private void Start()
    {
        //背景の点滅を透明に上書きする
        if (this.flashBackgroundWidget != null)
        {
            this.flashBackgroundWidget.color = Color.clear;
        }
    }

    private void Update()
    {
        this.UpdateWithAnimation();
        this.FlashBackgroundAnimation();
    }


    #region API

    /// <summary>
    /// 前提条件としてスクリプトが起動し終わっていなければ初期化を行う
    /// </summary>
    public void Init()
    {
        if (this.initialized)
        {
            return;
        }

        // The flag is set before the size setter below, whose ForceUpdate reaches SetProgress;
        // SetProgress calls Init while the flag is false, so setting it first stops that re-entry.
        this.initialized = true;

        //ゲージの端の最初の位置を保存する
        // Saved before the size setter below re-applies the percentage, which moves the arrow.
        if (this.valueArrow != null)
        {
            firstValueArrowPosition = valueArrow.localPosition;
        }

        // This shouldn't be happening, but just to be on the safe side
        if (this.foreground != null)
        {
            //ゲージの棒
            this.foregroundFilled = this.foreground.GetComponent<UIWidget>() as UISprite;
            //ゲージの棒の初期化
            this.progressBarMaxSize = this.foreground.localScale;
        }

        //参照が付いていれば背景のウィジェットを取得する
        if (this.flashBackground != null)
        {
            this.flashBackgroundWidget = this.flashBackground.GetComponent<UIWidget>();

            //背景の最初の色を保存する
            if (this.flashBackgroundWidget != null)
            {
                // Kept so the flash can fade back to this color after Start sets the widget
                // transparent.
                this.flashBackgroundDefaultColor = this.flashBackgroundWidget.color;
            }
        }


    }


    /// <summary>
    /// 点滅するアニメーションを開始する
    /// </summary>
    public void ExecuteFlashBackgroundAnimation(float animationTime, bool force)
    {
        if (!initialized)
        {
            this.Init();
        }

        //強制でない、即ち、点滅するアニメーションが呼ばれてないまたは終わっていれば始める
        if (!this.flashBackgroundIsActive || force)
        {
            this.secCount = 0;
            this.flashBackgroundAnimationTime = animationTime;
            this.flashBackgroundIsActive = true;
        }
    }
    /// <summary>
    /// 点滅するアニメーションを行う
    /// </summary>
    private void FlashBackgroundAnimation()
    {
        if (!initialized)
        {
            this.Init();
        }

        //点滅アニメーションが始まっていればする処理
        if (this.flashBackgroundIsActive)
        {
            this.secCount += Time.deltaTime;
            // The duration is split in halves: with 2 seconds, the widget fades to its default
            // color during the first second and back to clear during the second, and the flash
            // ends once 2 seconds have passed.
            float halfOfTime = (float)(this.flashBackgroundAnimationTime / 2.0);
            if (this.secCount < halfOfTime
                && this.flashBackgroundWidget.color == Color.clear)
            {
                //色が変わっている間は何度も始めない
                TweenColor.Begin(this.flashBackground.transform.gameObject, halfOfTime,
                    this.flashBackgroundDefaultColor);
            }
            else if (halfOfTime <= this.secCount && this.secCount < this.flashBackgroundAnimationTime
                && this.flashBackgroundWidget.color == this.flashBackgroundDefaultColor)
            {
                //色が変わっている間は何度も始めない
                TweenColor.Begin(this.flashBackground.transform.gameObject, halfOfTime, Color.clear);
            }
            else if (this.flashBackgroundAnimationTime <= this.secCount)
            {
                this.flashBackgroundIsActive = false;
            }
        }
    }
    /// <summary>
    /// 棒が伸びるアニメーションをスタートさせる
    /// </summary>
    public void ExecuteUpdateWithAnimation(float endPercentage, float animationTime, bool force)
    {
        // Animates from the current percentage to the target.
        this.ExecuteUpdateWithAnimation(this.percentage, endPercentage, animationTime, force);
    }
    /// <summary>
    /// 棒が伸びるアニメーションをスタートさせる/始まる前に指定の値に調整
    /// </summary>
    public void ExecuteUpdateWithAnimation(float startPercentage, float endPercentage, float animationTime,
        bool force = false)
    {
        if (!initialized)
        {
            this.Init();
        }

        if (!this.updateWithAnimationIsActive || force)
        {
            // A zero or negative duration returns without changing anything, leaving any running
            // animation untouched even when force is set.
            if (animationTime <= 0)
            {
                return;
            }
            // Constant rate from the range and duration: 20 to 80 over 3 seconds gives 20 percent
            // per second.
            this.deltaPercentageForUpdateWithAnimation = (endPercentage - startPercentage) / animationTime;
            this.updateAnimationTime = animationTime;
            // Force redraws the start value even when it equals the current one.
            this.SetProgress(startPercentage, true);
            this.updateWithAnimationIsActive = true;
        }
    }
    /// <summary>
    /// 棒が伸びるアニメーション
    /// </summary>
    private void UpdateWithAnimation()
    {
        if (!initialized)
        {
            this.Init();
        }

        if (this.updateWithAnimationIsActive)
        {
            this.updateAnimationTime -= Time.deltaTime;
            float targetPercentage = percentage + Time.deltaTime * deltaPercentageForUpdateWithAnimation;
            this.SetProgress(targetPercentage, true);

            // OnProgressEnd fires once, on the frame the remaining time reaches zero; direct sets
            // through progressPercentage never raise it.
            if (updateAnimationTime <= 0)
            {
                this.updateWithAnimationIsActive = false;
                if (this.OnProgressEnd != null)
                {
                    this.OnProgressEnd(this);
                }

            }
        }
    }
    #endregion

    /// <summary>
    /// パーセンテージによってプログレスバーを調整する
    /// 前提条件 : プログレスバーは左指示
    /// </summary>
    /// <param name="percentage"> パーセンテージ</param>
    /// <param name="force"> 値によって発動するかしないか</param>
    private void SetProgress(float percentage, bool force)
    {
        //force引数を説明しよう
        /*
         * ゲームスタート→プログレスバー0%
         * forceが発動しなければプログレスバー0%から動的に徐々に入っていく
         * force発動してもプログレスバー0%から動的に徐々に入っていくが
         | 入っていくのを止めたりするとき、値が前のままのためテックスチャーが変更されない
         * たまにテックスチャーが変更されて valueArrowの値がおかしいときがあるため
         * 強制的に適応させるフラグを作った
         * 
         */
        if (!initialized)
        {
            this.Init();
        }

        //前のゲージ
        var previousPercentage = this.progressPercentage;
        //引数で受け取ったゲージを設定する
        this.percentage = Mathf.Clamp(percentage, 0f, 100f);

        //事象で微妙に変になった時
        if (Single.IsNaN(this.percentage))
        {
            this.percentage = 0;
        }

        //ゲージの是正
        var progressPercentage = this.percentage / 100f;
        if (force || previousPercentage != this.percentage)
        {
            //直前の棒を取る
            Vector3 currentForeGroundScale = this.progressBarMaxSize;
            //新しい棒をゲージから割り出す
            currentForeGroundScale.x = currentForeGroundScale.x * progressPercentage;

            // ReSharper disable once CompareOfFloatsByEqualityOperator
            if (this.foreground != null)
            {
                // 棒を調整する
                this.foreground.transform.localScale = currentForeGroundScale;

                //参照に付いていれば 棒に先についているポインタを調整する
                if (this.valueArrow != null)
                {
                    valueArrow.transform.localPosition = new Vector3(
                        firstValueArrowPosition.x + currentForeGroundScale.x,
                        valueArrow.transform.localPosition.y,
                        valueArrow.transform.localPosition.z);
                }

                //もし棒の大きさがおかしい時非表示にする
                if (progressPercentage > 0.001f)
                {
                    this.foregroundFilled.enabled = true;
                    this.foregroundFilled.MarkAsChanged();
                }
                else
                {
                    this.foregroundFilled.enabled = false;
                }
            }
        }
    }
    /// <summary>
    /// 状態が変更された場合、更新する
    /// 便宜バーが動いているときに進捗状態が変わったらゲージ可視が遅い時問題をなくすスクリプト
    /// </summary>
    public void ForceUpdate()
    {
        this.SetProgress(this.percentage, true);
    }
    /// <summary>
    /// 収穫の合計時間と経過時間によって
    /// プログレスバーのパーセンテージを求める。
    /// </summary>
    /// <param name="total_time">収穫の合計時間（分）</param>
    /// <param name="elapsedTime">その施設で経過した時間（分）</param>
    public static float GetProgressBarPercentage(int total_time, int elapsedTime)
    {
        //プログレスバーのパーセンテージの計算を行う
        float HarvestPercentage;
        //ゼロ除算チェック
        if (total_time != 0)
        {
            //プログレスバーの%数の計算を行う
            HarvestPercentage = ((float)elapsedTime / (float)total_time) * 100;
        }
        else
        {
            //プログレスバーの%数を100%にして送る。
            HarvestPercentage = 100.0f;
        }

        return HarvestPercentage;
    }
}
