/*
 * Shows, loads, hides and unloads a building sprite according to its distance from the main
 * camera's view. It registers two visibility-notifier entries for the same transform. The
 * near-margin entry shows and loads the sprite at once. The wide-margin entry queues warm-up tasks
 * that load only once scrolling has slowed and the game is playing. Leaving the near margin only
 * hides the sprite, while leaving the wide margin hides and unloads it. Entries are added in Start
 * and on later enables, and removed on disable.
 */
using UnityEngine;

/// <summary>
/// スクロールによって描画領域外となる屋台やその他の建物(以下建物群)を
/// メインカメラの描画領域と比較して条件を満たした場合にアンロードしたりロードしたりする.
/// 建物のアニメーションデータを解放し, 画面外へ出てしまった建物が再び描画領域へ近づくまでは解放しておく.
/// 近い境界線に入った建物はすぐにロードし, 遠い境界線に入った建物はスクロールが落ち着いてから段階的にロードする.
/// </summary>
[RequireComponent(typeof(BuildingSpriteBase))]
public class OffScreenBuildingSpriteUnloader : MonoBehaviour
{
    /// <summary>
    /// Keeps OnEnable from registering before Start, since the first enable comes earlier and Start
    /// does the first registration.
    /// </summary>
    private bool started;
    private LSVisibilityNotifier visibilityNotifier;
    private BuildingSpriteBase sprite;
    private LSVisibilityNotifier.ITargetEntry entryToLoadImmediately;
    private LSVisibilityNotifier.ITargetEntry entryToLoadDelay;
    private SE9UpdateTaskQueue warmUpQueue;
    private LSScrollManager scrollManager;
    private bool destroyed = false;

    /// <summary>
    /// メインカメラの描画領域に対し建物群の描画実体とリソースを生成する境界線.
    /// </summary>
    public float marginToLoadImmediately = 200.0f;

    /// <summary>
    /// メインカメラの描画領域に対し建物群の描画実体とリソースを生成しても良いが様子を見て段階的にロードする境界線.
    /// レベルが低い端末のパフォーマンス向上のテストで調整可能な値.
    /// </summary>
    public float marginToLoadDelay = 1000.0f;

    /// <summary>
    /// スクロール速度がこれ未満の場合は建物を遅延状態だけどロードして待機する.
    /// </summary>
    public float scrollDeltaThresholdToLoadDelay = 0.05f;

    private void Awake()
    {
        this.visibilityNotifier = SE9Singleton<LSVisibilityNotifier>.Instance;
        this.sprite = GetComponent<BuildingSpriteBase>();
        // Hidden from the start, so the sprite stays invisible until its transform enters the near
        // margin.
        this.sprite.Visible = false;
        this.warmUpQueue = SE9UpdateTaskQueue.GetInstance("OffScreenBuildingSpriteUnloader.WarmUp");
        this.scrollManager = SE9Singleton<LSScrollManager>.Instance;
    }

    private void Start()
    {
        started = true;
        RegisterToVisibilityNotifier();
    }

    private void RegisterToVisibilityNotifier()
    {
        // Margins are read when registering, so later changes to the public fields take effect on
        // the next enable.
        entryToLoadImmediately = visibilityNotifier.AddTarget(transform, true, true, this);
        entryToLoadImmediately.Margin = marginToLoadImmediately;
        entryToLoadImmediately.ApplyMarginInLocalSpace = true;
        entryToLoadImmediately.OnBecameVisible += OnEnterAreaToLoadImmediately;
        entryToLoadImmediately.OnBecameInvisible += OnExitAreaToLoadImmediately;

        entryToLoadDelay = visibilityNotifier.AddTarget(transform, true, true, this);
        entryToLoadDelay.Margin = marginToLoadDelay;
        entryToLoadDelay.ApplyMarginInLocalSpace = true;
        entryToLoadDelay.OnBecameVisible += OnEnterAreaToLoadDelay;
        entryToLoadDelay.OnBecameInvisible += OnExitAreaToLoadDelay;
    }

    private void OnEnterAreaToLoadImmediately()
    {
        sprite.Visible = true;
        sprite.UpdateAnimation();
    }
    
    private void OnExitAreaToLoadImmediately()
    {
        // Only hides; the animation and bundle stay loaded until the wide margin is left as well.
        sprite.Visible = false;
        sprite.UpdateAnimation();
    }

    private void OnEnterAreaToLoadDelay()
    {
        EnqueueWarmUpTask();
    }

    private void OnExitAreaToLoadDelay()
    {
        // Visible is cleared first because Unload refuses while the sprite is visible, enabled and
        // has a building.
        sprite.Visible = false;
        sprite.Unload();
    }

    /// <summary>
    /// 建物をすぐロードする代わりにロードしてよい状態になったことを通知するタスクをキューへ通知する.
    /// </summary>
    private void EnqueueWarmUpTask()
    {
        // Each task re-checks its conditions when it runs. If the object is destroyed or disabled,
        // or has left the wide margin, the task is dropped. If scrolling is too fast or the state
        // is not Playing, it queues itself again, so loading waits in the queue until conditions
        // settle.
        warmUpQueue.Enqueue(() => {
            // タスクが発行されたあと段階的にロードする範囲から抜けていたら何もしない.
            if (!destroyed && isActiveAndEnabled && entryToLoadDelay.State == LSVisibilityNotifier.TargetState.Visible)
            {
                // スクロール速度が一定値未満ならとりあえずロードさせる.
                if (scrollManager.LastScrollDelta < this.scrollDeltaThresholdToLoadDelay && LSGameManager.GameState == LSGameState.Playing)
                {
                    // WarmUp loads without showing the sprite; entering the near margin later
                    // turns the renderer on.
                    sprite.WarmUp();
                }
                else
                {
                    EnqueueWarmUpTask();
                }
            }
        });
    }

    /// <summary>
    /// Entries are nulled after removal, so a repeated disable removes nothing twice.
    /// </summary>
    private void RemoveFromVisibilityNotifier()
    {
        if (entryToLoadImmediately != null)
        {
            visibilityNotifier.RemoveTarget(entryToLoadImmediately);
            entryToLoadImmediately = null;
        }
        if (entryToLoadDelay != null)
        {
            visibilityNotifier.RemoveTarget(entryToLoadDelay);
            entryToLoadDelay = null;
        }
    }

    private void OnEnable()
    {
        if (started)
            RegisterToVisibilityNotifier();
    }

    private void OnDisable()
    {
        RemoveFromVisibilityNotifier();
    }

    private void OnDestroy()
    {
        // Read by queued tasks, which may run after this object is destroyed.
        destroyed = true;
    }
}
