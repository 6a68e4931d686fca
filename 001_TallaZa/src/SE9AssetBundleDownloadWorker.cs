/*
 * Downloads asset bundles through a prioritised queue served by up to MAX_PARALLEL_REQUESTS
 * coroutine loops running on one scene-persistent object. EnqueueJob keys each request by name,
 * version and base URL; a repeat request for a job still pending joins it, possibly moving it to a
 * smaller priority value, and gets the same promise. Each loop takes one job at a time: Do
 * resolves at once if the bundle is already downloaded, otherwise tries the local StreamingAssets
 * copy, falls back to the remote server, and hands the bytes to SE9AssetBundleManager.Import.
 * RequestStop lets the loops finish their current jobs, optionally cancels the waiting ones, then
 * reopens the worker for new requests.
 */
using EVVEVEX.Promise;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


// we want to download data from the remote asset bundle server. 
// However, it is not the case that the logic we have implemented is exceedingly complex but instead
// there is a method of processing the job's queue according to the priority.
// there are many asset bundles on the server
// 
// let's make asynchronously downloaded module called SE9AssetBundleDownloadWorker.
// using SE9PriorityQueue. 

public class SE9AssetBundleDownloadWorker : SE9Singleton<SE9AssetBundleDownloadWorker> 
{
    /// <summary>
    /// Caps how many CoroutineLoop instances EnqueueJob starts, and so how many jobs can be in
    /// flight at once, since each loop handles one job at a time.
    /// </summary>
    public const int MAX_PARALLEL_REQUESTS = 5;
    /// <summary>
    /// Thirty seconds, set as each remote request's read/write timeout; a request that does not end
    /// as Finished with a successful response rejects the job.
    /// </summary>
    public const int READ_WRITE_TIMEOUT_MILLISECONDS = 30000;

    /// <summary>
    /// Jobs waiting for a loop; a job leaves the queue when a loop dequeues it, after which only
    /// jobMap still refers to it.
    /// </summary>
    private SE9PriorityQueue<Job> jobQueue;
    /// <summary>
    /// Queued and running jobs by key, used to merge duplicate requests; a loop removes a job's
    /// entry once it settles, and stopping with clearQueue empties it.
    /// </summary>
    private Dictionary<JobKey, Job> jobMap;
    /// <summary>
    /// The loops started so far; the list only grows until a stop clears it, so its count is the
    /// number of loops alive.
    /// </summary>
    private List<Coroutine> coroutines;
    /// <summary>
    /// Set while a stop is in progress: loops exit at their next check and EnqueueJob rejects new
    /// work until _RequestStop resets it.
    /// </summary>
    private bool shouldStop = false;

    protected override void Awake()
    {
        base.Awake();
        // Keeps the worker, and the coroutines it hosts, alive across scene loads.
        DontDestroyOnLoad(gameObject);
        jobQueue = new SE9PriorityQueue<Job>();
        jobMap = new Dictionary<JobKey, Job>();
        coroutines = new List<Coroutine>();
    }

    /// <summary>
    /// Identity of a download; two requests merge only when name, version and base URL all match,
    /// so one bundle asked for from two base URLs gives two jobs.
    /// </summary>
    private struct JobKey
    {
        public string Name { get; set; }
        public int Version { get; set; }
        public string RemoteBaseURL { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != typeof(JobKey))
            {
                return false;
            }
            JobKey that = (JobKey)obj;
            return this.Name == that.Name &&
                Version == that.Version &&
                RemoteBaseURL == that.RemoteBaseURL;
        }

        /// <summary>
        /// Equal keys give equal hashes because each part hashes the same way, with a null string
        /// counted as 0.
        /// </summary>
        public override int GetHashCode()
        {
            return (this.Name == null ? 0 : this.Name.GetHashCode()) 
                ^ Version.GetHashCode() 
                ^ (RemoteBaseURL == null ? 0 : RemoteBaseURL.GetHashCode());
        }
    }

    /// <summary>
    /// One download of one bundle, owning the deferred whose promise every merged request receives.
    /// </summary>
    private class Job
    {
        public SE9AssetBundleDownloadWorker Worker { get; private set; }
        public int Priority { get; set; }
        public string Name { get; private set; }
        public int Version { get; private set; }
        public string RemoteBaseURL { get; private set; }
        public IPromise JobPromise { get; private set; }
        public event Action<float> OnProgress;
        public JobKey Key
        {
            get
            {
                return new JobKey()
                {
                    Name = this.Name,
                    Version = this.Version,
                    RemoteBaseURL = this.RemoteBaseURL
                };
            }
        }

        /// <summary>
        /// True once the promise is resolved or rejected, including by Cancel; EnqueueJob then
        /// starts a fresh job instead of joining this one.
        /// </summary>
        public bool IsDone
        {
            get
            {
                return this.JobPromise.State != PromiseState.Pending;
            }
        }

        private IDeferred deferred;

        // constructor
        public Job(SE9AssetBundleDownloadWorker worker, 
           int priority, string name, int version, 
            string remoteBaseURL, Action<float> onProgress = null)
        {
            this.Worker = worker;
            this.Priority = priority;
            this.Name = name;
            this.Version = version;
            this.RemoteBaseURL = remoteBaseURL;
            this.OnProgress += onProgress;
            this.deferred = Promise.Defer();
            this.JobPromise = this.deferred.Promise;
        }

        public void Do() {
             
            // An already downloaded bundle resolves at once, without network access or any
            // progress report.
            if (SE9AssetBundleManager.IsDownloaded(Name, Version) )
            {
                deferred.Resolve();
                return;
            }
            // Any failure of the local read, whatever its cause, falls through to the remote
            // server; a remote or import failure is logged and rejects the job's promise.
            DownloadFromStreamingAssets(Name, Version)
                // if downloading was failed in Local, downloading do in area of server.
                .CatchToPromise(_ => DownloadFromRemote(RemoteBaseURL, Name, Version, Priority))
                .ThenPromiseVoid(downloadedData => Import(Name, Version, downloadedData, Priority)) 
                .Then(deferred.Resolve)
                .Catch((object error) =>
                {
                    UnityEngine.Debug.LogWarning(string.Format("AssetBundle Download Error !!! : {0} {1}", Name, error));
                    deferred.Reject(error);
                    return;
                });
        }
        static bool ExistsInResources(string name)
        {
            var hitResources = Resources.LoadAll(name);
            if (hitResources != null && hitResources.Length > 0)
            {
                return true;
            }

            return false;
        }
        private IPromise<byte[]> DownloadFromStreamingAssets(string name, int version)
        {
            string streamingAssetsPath = string.Format("{0}/{1}", SE9IOHelper.GetStreamingAssetsPath(true), "AssetBundle");
            string url = SE9AssetBundleManager.ComposeURL(streamingAssetsPath, name, version);
            var request = new WWW(url);
            // The WWW request runs as a coroutine hosted by the worker, so it only advances while
            // that object is active.
            return Promise.FromCoroutine(() => WrapWWW(request), Worker)
                .Then<byte[]>(deferred =>
                {
                    // A null error means the local file was read; progress jumps straight to 1
                    // because local reads report no partial progress.
                    if (request.error == null)
                    {
                        UnityEngine.Debug.Log("use local asset bundle " + Name);
                        if (OnProgress != null)
                        {
                            this.OnProgress.Invoke(1);
                        }
                        deferred.Resolve(request.bytes);
                    }
                    else
                    {
                        deferred.Reject(new SE9AssetBundleError(SE9AssetBundleErrorCode.LocalDownloadFailed, request.error, url.ToString()));
                    }
                })
                .Finally(() =>
                {
                    // Disposes the WWW whether the read succeeded or failed.
                    if (request != null)
                    {
                        request.Dispose();
                    }
                });
        }

        /// <summary>
        /// Rejects with DownloadCancelled; _RequestStop calls this on jobs still waiting in the
        /// queue.
        /// </summary>
        public void Cancel()
        {
            deferred.Reject(new SE9AssetBundleError(SE9AssetBundleErrorCode.DownloadCancelled));
        }

        /// <summary>
        /// Yielding the WWW suspends the coroutine until the request completes.
        /// </summary>
        private static IEnumerator WrapWWW(WWW www)
        {
            yield return www;
        }

        private IPromise<byte[]> DownloadFromRemote(string baseURL, string name, int version, int priority)
        {
            return Promise.Create<byte[]>((onResolved, onRejected) =>
            {
                var url = SE9AssetBundleManager.ComposeURL(baseURL, name, version);
                var request = new BestHTTP.HTTPRequest(new Uri(url));
                request.ReadWriteTimeout = TimeSpan.FromMilliseconds(READ_WRITE_TIMEOUT_MILLISECONDS);
                // Passes the job's priority on to the HTTP request as well.
                request.Priority = priority;
                request.Callback += new BestHTTP.OnRequestFinishedDelegate((req, resp) =>
                {
                    if (req.State == BestHTTP.HTTPRequestStates.Finished && resp.IsSuccess)
                    {
                        onResolved(resp.Data);
                    }
                    else
                    {
                        onRejected(new SE9AssetBundleError(req));
                    }
                });

                // The progress hook is attached only if a listener exists when the request is
                // built; it reads the event at each call, so listeners EnqueueJob adds later are
                // reached through that same hook.
                if (this.OnProgress != null)
                {
                    request.OnProgress += (_1, _2, _3) =>
                    {
                        this.OnProgress.Invoke(BestHTTPUtils.GetProgress(request));
                    };
                }

                request.Send();
            });
        }

        private IPromise Import(string name, int version, byte[] downloadedData, int priority)
        {
            return SE9AssetBundleManager.Import(priority, name, version, downloadedData);
        }
    }

    // we should register the case when a download is requested
    // if there is same item in the casualty then you should get that request
    // add request to the que
    public IPromise EnqueueJob(int priority, string name, int version, 
                               string remoteBaseURL = "" , System.Action<float> onProgress = null) {
        // While a stop is running, new requests are refused at once with DownloadCancelled instead
        // of being queued.
        if (shouldStop)
        {
            return Promise.Reject(new SE9AssetBundleError(SE9AssetBundleErrorCode.DownloadCancelled));
        }

        var key = new JobKey()
        {
            Name = name,
            Version = version,
            RemoteBaseURL = remoteBaseURL
        };

        Job job;
        // A key whose job has already settled counts as new, so a failed or cancelled download can
        // be requested again.
        if (this.jobMap.TryGetValue(key, out job) && !job.IsDone)
        {
            // if this is an existing job that is not done, attach the callback action, update the priority if necessary
            if (job.Priority > priority)
            {
                // Only a smaller number replaces the current one: a job at 10 requested again at 3
                // is requeued at 3, while a request at 20 leaves it at 10.
                job.Priority = priority;
                this.jobQueue.Requeue(priority, job);
            }
            job.OnProgress += onProgress;
            return job.JobPromise;
        }

        // if this is a new job, enqueue it to the queue and the dictionary
        job = new Job(this, priority, name, version, remoteBaseURL, onProgress);
        this.jobQueue.Enqueue(priority, job);
        // Overwrites any settled job still stored under the same key.
        this.jobMap[job.Key] = job;

        //クルチンの数が最大数を下回り、かつキューにジョブがある場合は新しいクルチんを発行する
        if (coroutines.Count <= jobQueue.Count && coroutines.Count < MAX_PARALLEL_REQUESTS) {
            coroutines.Add(StartCoroutine(CoroutineLoop()));
        }

        return job.JobPromise;
    }

    private IEnumerator CoroutineLoop()
    {
        while (!shouldStop)
        {
            if (this.jobQueue.Count > 0)
            {
                // Once dequeued the job belongs to this loop, out of reach of the queue-cancelling
                // step in _RequestStop.
                Job job = this.jobQueue.Dequeue();
                job.Do();
                // The next job is taken only after this job's promise has settled.
                yield return StartCoroutine(job.JobPromise.Wait());
                Job jobOnMap;
                // The entry is removed only if it still holds this job, since a new request for
                // the same key may have replaced the finished one in the meantime.
                if (this.jobMap.TryGetValue(job.Key, out jobOnMap) && jobOnMap == job)
                {
                    this.jobMap.Remove(job.Key);
                }
                job = null;
                jobOnMap = null;
            }
            // Yields one frame per pass, so an idle loop keeps polling the queue every frame
            // instead of exiting.
            yield return null;
        }
    }

    //make stop dowload method. 
    public Coroutine RequestStop(bool clearQueue = true)
    {
        // Returns the coroutine so a caller can yield on it and continue once every loop has
        // stopped.
        return StartCoroutine(_RequestStop(clearQueue));
    }

    private IEnumerator _RequestStop(bool clearQueue = true)
    {
        // Every loop exits after its current job. clearQueue only decides whether waiting jobs
        // are cancelled.
        shouldStop = true;
        try
        {
            foreach (var coroutine in coroutines)
            {
                yield return coroutine; // wait for all the download coroutines to stop
            }
        }
        finally
        {
            if (shouldStop)
            {
                // Clearing the list lets the next EnqueueJob start loops again from zero.
                coroutines.Clear();
            }
            if (clearQueue)
            {
                // Cancelling rejects each waiting job's promise; without clearQueue the jobs stay
                // queued and run once the next EnqueueJob starts a loop.
                while (jobQueue.Count > 0)
                {
                    jobQueue.Dequeue().Cancel();
                }
                jobMap.Clear();
            }
            // Reopens the worker so EnqueueJob accepts requests again.
            shouldStop = false;
        }
    }
}
