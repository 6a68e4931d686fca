/*
 * Builds one notice dialog for each notice the game context returns as due to show. It starts
 * preparing each dialog's images and web view at once, then shows the dialogs one at a time behind
 * a shared mask panel. Load() must run before Show(), IsNthNoticeLoaded() or NoticeCount, but
 * Show() may start while preparation is still pending. ShowNext() is the only step that moves
 * offset forward, and the current dialog's close callbacks call it again, so the chain is driven
 * by UI events rather than by a loop. Cancel() sets a flag and closes the current dialog, which
 * lets the next ShowNext() close the mask and stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using EVVEVEX;
using EVVEVEX.Promise;
using UnityEngine;

/// <summary>
/// お知らせダイアログを連続で表示する
/// </summary>
public class LSNoticeDialogSequence
{
	/// <summary>
	/// Keeps a notice together with its dialog and that dialog's preparation promise, so ShowNext
	/// can check whether preparation failed before it shows the dialog.
	/// </summary>
	private struct NoticeEntry
	{
		public Notice Notice
		{
			get;
			set;
		}

		/// <summary>
		/// 同時に出てしまうと見えないので、コンストラクタに合わせて生成
		/// </summary>
		public LSNoticeDialog Dialog
		{
			get;
			set;
		}

		/// <summary>
		/// Shown状態になるタイミングで得られるので
		/// </summary>
		public IPromise Preparation
		{
			get;
			set;
		}
	}

	/// <summary>
	/// お知らせの数
	/// </summary>
	public int NoticeCount
	{
		get
		{
			// Only Load() assigns noticeEntries, so a null here means Load() has not run.
			if (this.noticeEntries == null)
			{
				throw new InvalidOperationException ("Load() must be called before get_NoticeCount()");
			}
			return this.noticeEntries.Count;
		}
	}

	/// <summary>
	/// 次回表示までの間隔ラベルを表示するかどうか
	/// </summary>
	public bool EnableNextShownDateTimeLabel
	{
		get;
		set;
	}

	/// <summary>
	/// 読み込みに失敗したお知らせ等はスキップする
	/// </summary>
	public bool SkipNoticeThatIsFailedToBeLoaded
	{
		get;
		set;
	}

	/// <summary>
	/// 元になるデータ
	/// </summary>
	public GameContext Context
	{
		get;
		private set;
	}

	/// <summary>
	/// Filled in the order GetSortedToShow returns, which is the display order, and indexed by
	/// offset.
	/// </summary>
	private List<NoticeEntry> noticeEntries;

	/// <summary>
	/// 何番目のお知らせを表示してるか
	/// </summary>
	private int offset;

	/// <summary>
	/// 表示中か
	/// </summary>
	bool shown = false;

	/// <summary>
	/// キャンセルされたか
	/// </summary>
	bool cancelled = false;

	/// <summary>
	/// The dialog ShowNext opened most recently; Cancel() closes it.
	/// </summary>
	LSNoticeDialog lastNoticeDialog;

	public LSMaskDialog maskPanel
	{
		get;
		private set;
	}

	/// <summary>
	/// Load()中かどうかを調べる方法（coroutine用）
	/// </summary>
	public bool IsLoading
	{
		get;
		private set;
	}

	/// <summary>
	/// Load()済みかどうかを調べる方法（coroutine用）
	/// </summary>
	public bool IsLoaded
	{
		get;
		private set;
	}

	public LSNoticeDialogSequence (GameContext context)
	{
		if (context == null)
		{
			throw new ArgumentNullException ("context");
		}
		this.Context = context;

		// Both options default to true. ShowNext reads them for each notice, so they should be set
		// before Show().
		this.EnableNextShownDateTimeLabel = true;
		this.SkipNoticeThatIsFailedToBeLoaded = true;
	}

	/// <summary>
	/// 表示のためのデータ準備
	/// </summary>
	/// <param name="ignoreDisplayLimitSettings">表示回数の制限を無視するかどうか</param>
	/// <param name="ignoreNextShownDateTime">表示回数のインターバルを無視するかどうか</param>
	public IPromise Load (bool ignoreDisplayLimitSettings, bool ignoreNextShownDateTime)
	{
		// An instance can be loaded only once; a second call gets a rejected promise and the list
		// is not rebuilt.
		if (this.IsLoading)
		{
			return Promise.Reject (new InvalidOperationException ("now loading"));
		}
		if (this.IsLoaded)
		{
			return Promise.Reject (new InvalidOperationException ("already loaded"));
		}

		this.noticeEntries = new List<NoticeEntry> ();

		var notices = this.Context.Notices.GetSortedToShow (ignoreDisplayLimitSettings, ignoreNextShownDateTime);

		foreach (var notice in notices)
		{
			// Every dialog is created here, before any is shown, and each starts its preparation
			// right away, so all notices load side by side.
			var dialog = SE9UIManager.CreateWindow<LSNoticeDialog> (string.Empty);

			dialog.SetInfo (notice);

			var preparingDialog = dialog.PrepareWebView (); // 画像やwebview読み込み

			var entry = new NoticeEntry ();

			entry.Notice = notice;
			entry.Dialog = dialog;
			entry.Preparation = preparingDialog;

			this.noticeEntries.Add (entry);
		}

		this.IsLoading = true;

		// Finally runs whether the combined promise resolves or rejects, so IsLoaded does not mean
		// every preparation succeeded. The state of each entry is still checked by
		// IsNthNoticeLoaded and ShowNext.
		return Promise.All (this.noticeEntries.Select (x => x.Preparation).ToArray ())
			.Finally (() =>
		{
			this.IsLoading = false;
			this.IsLoaded = true;
		});
	}

	/// <summary>
	/// 表示連鎖を開始する
	/// </summary>
	public void Show ()
	{
		// Show may be called while loading. ShowNext skips only entries whose preparation was
		// Rejected, so an entry that is still Pending is shown anyway.
		if (!this.IsLoading && !this.IsLoaded)
		{
			throw new InvalidOperationException ("Load() must be called before ShowSequence()");
		}
		if (this.shown)
		{
			throw new InvalidOperationException ("Already shown");
		}
		this.shown = true;

		this.offset = 0;

		this.ShowNext ();
	}

	/// <summary>
	/// n番目のお知らせが表示完了しているかを取得する
	/// </summary>
	/// <returns><c>true</c>, 表示完了した場合, <c>false</c> その他.</returns>
	/// <param name="n">N.</param>
	public bool IsNthNoticeLoaded (int n)
	{
		if (!this.IsLoading && !this.IsLoaded)
		{
			throw new InvalidOperationException ("Load() must be called before IsNthNoticeLoaded()");
		}
		if (n < 0 || n >= this.noticeEntries.Count)
		{
			throw new IndexOutOfRangeException ();
		}
		// Resolved and rejected both count as done; only Pending returns false.
		return this.noticeEntries [n].Preparation.State != PromiseState.Pending;
	}

	void ShowNext ()
	{
		// 他の連鎖ダイアログが閉じるまで待つ
		{
			// While an incentive dialog is open, the chain waits for it to close and then calls
			// ShowNext again, so a notice never appears on top of it.
			var incentiveDialog = SE9UIManager.GetShownWindow<LSNoticeIncentiveDialog> ();

			if (incentiveDialog != null)
			{
				WaitDialogClosed (incentiveDialog)
					.Then(() =>
					{
						this.ShowNext ();
					});

				return;
			}
		}

		// The chain ends when it is cancelled or offset is past the last entry. If no entry was
		// ever shown, because the list was empty or every entry was skipped, maskPanel is still
		// null and nothing is closed.
		if (this.cancelled || this.offset >= this.noticeEntries.Count)
		{
			if (this.maskPanel != null)
			{
				this.maskPanel.Close ();
				this.maskPanel = null;
			}
			return;
		}

		var entry = this.noticeEntries [this.offset];

		// Skips a rejected entry by moving to the next offset right away, without opening a mask
		// or a dialog.
		if (this.SkipNoticeThatIsFailedToBeLoaded && entry.Preparation.State == PromiseState.Rejected)
		{
			// 失敗したら仕方がない
			this.offset++;
			this.ShowNext ();
			return;
		}

		// The mask is created when the first notice is shown and kept until the chain ends.
		if (this.maskPanel == null)
		{
			this.maskPanel = SE9UIManager.CreateWindow<LSMaskDialog> (string.Empty, true);
			this.maskPanel.Show (false);
		}

		this.lastNoticeDialog = entry.Dialog;
		this.lastNoticeDialog.SetCheckBoxAndLabel (this.EnableNextShownDateTimeLabel);
		SE9AnimationManager.AnimationType openAnimation = SE9AnimationManager.AnimationType.None;
		SE9AnimationManager.AnimationType closeAnimation = SE9AnimationManager.AnimationType.None;
		// With three entries, offset 0 opens with UnderAnimation and closes with
		// NoticeUnderAnimation, offset 1 uses NoticeUnderAnimation both ways, and offset 2 opens
		// with NoticeUnderAnimation and closes with UnderAnimation. A single entry uses
		// UnderAnimation both ways. Positions count skipped entries too.
		if (this.offset == 0)
		{
			openAnimation = SE9AnimationManager.AnimationType.UnderAnimation;
			if (this.offset == this.noticeEntries.Count - 1)
			{
				closeAnimation = SE9AnimationManager.AnimationType.UnderAnimation;
			}
			else
			{
				closeAnimation = SE9AnimationManager.AnimationType.NoticeUnderAnimation;
			}
		}
		else if (this.offset == this.noticeEntries.Count - 1)
		{
			openAnimation = SE9AnimationManager.AnimationType.NoticeUnderAnimation;
			closeAnimation = SE9AnimationManager.AnimationType.UnderAnimation;
		}
		else
		{
			openAnimation = SE9AnimationManager.AnimationType.NoticeUnderAnimation;
			closeAnimation = SE9AnimationManager.AnimationType.NoticeUnderAnimation;
		}
		// animationType is set to the open animation for Show, then switched to the close
		// animation while the dialog is open, ready for when it closes.
		this.lastNoticeDialog.animationType = openAnimation;
		this.lastNoticeDialog.Show (false);
		this.lastNoticeDialog.animationType = closeAnimation;

		// Shared by both close paths below, so offset moves forward only once for each dialog.
		bool isClosed = false;
		// 途中で閉じたことを知る
		this.lastNoticeDialog.OnWindowClose += () =>
		{
			if (!isClosed) // 二回閉じられることがある
			{
				isClosed = true;
				this.offset++;
				this.ShowNext ();
			}
		};

		// 他のボタンで閉じた場合
		WaitDialogClosed (this.lastNoticeDialog)
			.Then(() =>
			{
				// The polling promise catches closes that don't come through OnWindowClose.
				// Whichever path fires first moves the chain on.
				if (!isClosed) // 次に移っていなかった場合
				{
					isClosed = true;
					this.offset++;
					this.ShowNext ();
				}
			});
	}

	public void Cancel ()
	{
		// ShowNext reads the flag at its next step, and closing the current dialog triggers that
		// step through the dialog's close handlers.
		this.cancelled = true;
		if (this.lastNoticeDialog != null)
		{
			if (this.lastNoticeDialog.Shown || this.lastNoticeDialog.IsStocked)
			{
				this.lastNoticeDialog.Close ();
			}
		}
	}

	/// <summary>
	/// windowが閉じきるまで待つPromiseを返す
	/// </summary>
	/// <returns>The dialog closed.</returns>
	static IPromise WaitDialogClosed (SE9UIWindow window)
	{
		// The condition holds once the window reference is null, or once the window is back in
		// Ready and is not stocked.
		var wait = SE9UnityTools.WaitUntil (() =>
		{
			return window == null || (!window.IsStocked && window.State == SE9UIWindowState.Ready);
		});

		// Wrapped in LSCoroutineExecutor.Try and returned as a promise so callers can chain on it
		// with Then.
		return Promise.FromCoroutine (() => LSCoroutineExecutor.Try (wait));
	}
}
