/*
 * Runs one background thread that drains a priority queue of jobs; each job inflates zlib data and
 * saves it as a bundle file. EnqueueJob adds a job under the lock, signals the event, starts the
 * thread on first use and returns the job's promise. The loop takes jobs under the same lock and
 * blocks on the event when the queue is empty. Each job resolves its promise, or rejects it with a
 * JobError. Awake must run before EnqueueJob, because it creates the queue, the lock and the
 * event.
 */
using EVVEVEX;
using EVVEVEX.Promise;
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Ionic.Zlib;

/// <summary>
/// アセットバンドルのダウンロード済みデータをインポートするワーカー
/// </summary>
public class SE9AssetBundleImportWorker : SE9Singleton<SE9AssetBundleImportWorker> {
	/// <summary>
	/// 取り出し可能なジョブのキュー
	/// </summary>
	SE9PriorityQueue<Job> jobQueue;

	/// <summary>
	/// キューに触るからロックオブジェクト
	/// </summary>
	object syncObj;

	/// <summary>
	/// ワーカースレッド
	/// </summary>
	Thread thread;

	/// <summary>
	/// ループから抜けまーすからのやつ
	/// </summary>
	volatile bool shouldStop = false;
		
	/// <summary>
	/// ジョブが追加されたら動かしていごうからのやつ
	/// </summary>
	AutoResetEvent threadEvent;

	//=======================================

	/// <summary>
	/// 初期化する
	/// </summary>
	protected override void Awake() {
		base.Awake();
		DontDestroyOnLoad(gameObject);
		jobQueue = new SE9PriorityQueue<Job>();
		syncObj = new object();
		threadEvent = new AutoResetEvent(false);
	}

	/// <summary>
	/// インポート中と決めたものをキューに入れる
	/// </summary>
	/// <param name="priority">ジョブの優先度</param>
	/// <param name="name">アセットバンドル名</param>
	/// <param name="version">アセットバンドルのバージョン</param>
	/// <param name="compressedStream">圧縮されたアセットバンドルのデータ</param>
	/// <param name="disposeStream">ジョブ終了時にストリームを破棄するならtrue</param>
	public IPromise EnqueueJob(int priority, string name, int version, Stream compressedStream, bool disposeStream) {
		// Two imports of the same name and version map to the same file name, so the later one
		// replaces the earlier file in Do.
		string fileName = SE9AssetBundleManager.ComposeAssetBundleFileName(name, version, false);
		IPromise promise;
		lock (syncObj) {
			Job job = new Job(fileName, compressedStream);
			jobQueue.Enqueue(priority, job);
			if (disposeStream) {
				// Disposal is chained on the job promise instead of done here, because the worker
				// thread reads the stream later.
				job.JobPromise.Finally(() => compressedStream.Dispose());
			}
			promise = job.JobPromise; 
		}
		// The event is an AutoResetEvent, so it stays signaled until it is waited on. A job added
		// between the loop's empty check and its WaitOne is therefore not missed.
		threadEvent.Set();
		// The thread is created lazily on the first enqueue, and again after RequestStop has
		// cleared it.
		if (thread == null) {
			thread = new Thread(ThreadLoop);
			thread.Start();
		}
		return promise;
	}

	//=============================================================

	/// <summary>
	/// そういうのを続けてるループ
	/// </summary>
	void ThreadLoop() {
		try {
			// The flag is read only between jobs, so a stop takes effect after the current Do
			// returns.
			while (!shouldStop) {
				Job job = null;
				lock (syncObj) {
					if (jobQueue.Count > 0) {
						job = jobQueue.Dequeue();
					}
				}
				if (job == null) {
					// ひとつもないんなら、あるいたキューに仕事を入れるまで休むねー
					threadEvent.WaitOne();
				} else {
					// Do runs outside the lock, so EnqueueJob is not blocked while data is
					// decompressed.
					job.Do();
				}
			}
		} catch (System.Exception e) {
			// An exception that escapes is logged and ends the loop.
			Debug.LogException(e);
		}
	}

	/// <summary>
	/// アセットバンドルファイルからローカルに保存するのをやめさせるフラグを立てる
	/// </summary>
	public void RequestStop(bool clearQueue) {
		if (thread != null) {
			shouldStop = true;
			// Setting the event wakes a loop that is blocked in WaitOne, so that it rereads
			// shouldStop and exits.
			threadEvent.Set();// 途中で数秒休んでいる可能性もあるので仕事があるよーって起こす
			// Blocks the caller until the job in progress finishes. The flag is reset only after
			// this, so that a later thread can run.
			thread.Join();
			thread = null;
			shouldStop = false;
			if (clearQueue) {
				// Leftover jobs are rejected as aborted. If clearQueue is false they stay queued
				// and are processed once a later EnqueueJob restarts the thread.
				while (jobQueue.Count > 0) {
					var job = jobQueue.Dequeue();
					job.Abort();
				}
			}
		}
	}

	//=============================================================

	/// <summary>
	/// イベントリソースを解放する
	/// </summary>
	void OnDestroy() {
		// Joins the thread and rejects pending jobs before the event is closed, because the loop
		// may still be waiting on that event.
		RequestStop(true);
		if (threadEvent != null) {
			threadEvent.Close();
		}
	}

	//=============================================================

	private class Job {
		public Job(string fileName, Stream compressedStream) {
			AssetBundleName = fileName;
			CompressedStream = compressedStream;
			// The target goes under bundleRealPath, named by the composed file name, while the
			// data is first written to a temp path from SE9TempFileManager.
			savePath = Path.Combine(SE9AssetBundleManager.bundleRealPath, fileName);
			tmpPath = SE9TempFileManager.GetTempFilePath();
			deferred = EVVEVEX.Promise.Promise.Defer();
			JobPromise = deferred.Promise;
		}

		/// <summary>
		/// アセットバンドルのファイル名を取得します。
		/// </summary>
		public string AssetBundleName { get; private set; }

		/// <summary>
		/// 圧縮されたストリームを取得します。
		/// </summary>
		public Stream CompressedStream { get; private set; }

		/// <summary>
		/// ジョブの処理状態を知らせるPromiseを取得します。
		/// </summary>
		public IPromise JobPromise { get; private set; }

		/// <summary>
		/// アセットバンドルを展開して保存先に移動する処理を行います。
		/// </summary>
		public void Do() {
			try {
				string tmpDirPath = Path.GetDirectoryName(tmpPath);
				if (!Directory.Exists(tmpDirPath)) {
				    Directory.CreateDirectory(tmpDirPath);
				}
				string realDirPath = Path.GetDirectoryName(savePath);
				if (!Directory.Exists(realDirPath)) {
				    Directory.CreateDirectory(realDirPath);
				}
				// Data is inflated into the temp file first, so the target file only changes
				// through the replace or move that follows.
				using (var gzipedStream = new ZlibStream(CompressedStream, CompressionMode.Decompress)) {
					using (var writeStream = new FileStream(tmpPath, FileMode.Create, FileAccess.Write)) {
						SE9Utility.CopyStream(gzipedStream, writeStream, 1024);
					}
				}
				// The code branches because File.Move fails when the destination exists;
				// File.Replace with a null backup path overwrites the file and keeps no backup.
				if (File.Exists(savePath)) {
					File.Replace(tmpPath, savePath, null);
				} else {
					File.Move(tmpPath, savePath);
				}
				deferred.Resolve();
			} catch (Exception exp) {
				// Any failure, such as directory creation, corrupt zlib data or a disk error,
				// rejects the promise with the exception attached; SE9AssetBundleError maps that
				// exception to a code.
				var error = new JobError() { AssetBundleName = AssetBundleName, Exception = exp };
				deferred.Reject(error);
			}
		}

		/// <summary>
		/// Rejects the promise with no exception and IsAborted set, which SE9AssetBundleError maps
		/// to DownloadCancelled.
		/// </summary>
		public void Abort() {
			deferred.Reject(new JobError {
				AssetBundleName = AssetBundleName,
				IsAborted = true
			});
		}

		//======================================================

		/// <summary>
		/// 解凍終了を通知するDeferred。
		/// </summary>
		IDeferred deferred;

		/// <summary>
		/// 展開したファイルの保存先のファイルパス。
		/// </summary>
		string savePath;

		/// <summary>
		/// 解凍中に使う一時ファイルの保存先。
		/// </summary>
		string tmpPath;
	}

	/// <summary>
	/// Describes a failed or aborted job. The worker sets either Exception or IsAborted, never
	/// both.
	/// </summary>
	public class JobError {
		public string AssetBundleName { get; set; }
		public Exception Exception { get; set; }
		public bool IsAborted { get; set; }
		public override string ToString() {
			return string.Format("[JobError: AssetBundleName={0}, Exception={1}, IsAborted={2}]", AssetBundleName, Exception, IsAborted);
		}
	}
}
