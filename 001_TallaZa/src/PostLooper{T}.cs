/*
 * Keeps outgoing posts in a first-in, first-out queue and in a map keyed by URL. Both are saved to
 * XML files after every change and read back in the constructor. A coroutine started with
 * CyclicQueuePosting sends the head of the queue once per cycle and dequeues it only after a
 * successful response. RequestStop sets flags that each loop checks after its wait, so a stop
 * takes effect at the loop's next wake.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using BestHTTP;

public class PostLooper<T> where T : IWWWCreatable
{
    public Queue<T> PostingQueueObject { get; set; }
    public SerializableDictionary<string, T> UniquePostdataDictionary { get; set; }

    public bool IsQueuePosting { get; set; }
    public bool IsUniquePostdataPosting { get; set; }

    private const string SAVE_FILE_NAME_FOR_QUEUE = "queue.xml";
    private const string SAVE_FILE_NAME_FOR_UNIQUE_POSTDATA = "uniquePostdata.xml";
    private const int MAX_QUEUE_COUNT=100;

    private bool shouldStopQueuePosting;
    private bool shouldStopUniqueDataPosting;

    public PostLooper()
    {
        IsQueuePosting = false;
        IsUniquePostdataPosting = false;

        // These overridable loaders run inside the base constructor, before any derived
        // constructor body runs, so an override can't rely on state that body sets. A null result
        // becomes an empty collection.
        PostingQueueObject = GetLocalSavedPostingQueue();
        if (PostingQueueObject == null)
        {
            PostingQueueObject = new Queue<T>();
        }

        UniquePostdataDictionary = GetLocalSavedUniquePostdataDictionary();
        if (UniquePostdataDictionary == null)
        {
            UniquePostdataDictionary = new SerializableDictionary<string, T>();
        }
    }

	#region Log Queue Control
    public void AddQueue(T postDataInformation)
    {
        // Below the limit the item is simply appended. At the limit, the head entry is dequeued
        // first and then the new item is appended, so a full queue of 100 stays at 100 and loses
        // its oldest entry.
        if (GetQueueCount() < MAX_QUEUE_COUNT)
        {
            PostingQueueObject.Enqueue(postDataInformation);
        }
        else
        {
            PostingQueueObject.Reverse();
            PostingQueueObject.Dequeue();
            PostingQueueObject.Reverse();
            PostingQueueObject.Enqueue(postDataInformation);
        }

        // Saved on every add, so the queue written to queue.xml always matches memory and is what
        // the next constructor reads back.
        SavePostingQueueLocally();
    }

    public void RemoveQueue()
    {
        // Dequeue on an empty queue throws InvalidOperationException.
        PostingQueueObject.Dequeue();
        SavePostingQueueLocally();
    }

    private int GetQueueCount()
    {
        return PostingQueueObject.Count;
    }

    private bool IsQueueEmpty()
    {
        return PostingQueueObject.Count < 1;
    }

    protected virtual Queue<T> GetLocalSavedPostingQueue()
    {
        Queue<T> savedQueue = PostDataSerializer.DeserializeXmlToQueue<T>(SAVE_FILE_NAME_FOR_QUEUE);
        return savedQueue;
    }

    protected virtual void SavePostingQueueLocally()
    {
        PostDataSerializer.SerializeQueueToXml(SAVE_FILE_NAME_FOR_QUEUE, PostingQueueObject);
    }

    public IEnumerator CyclicQueuePosting(float postingCycle)
    {
        float nextClock = postingCycle;
        // Marked running as soon as the coroutine starts, so RequestStop can flag a stop at any
        // point after that.
        IsQueuePosting = true;

        while (true)
        {
            yield return new WaitForSeconds(nextClock);
            nextClock = postingCycle;

            // An empty queue also ends the loop, so the coroutine must be started again after
            // later AddQueue calls. Both flags are cleared on the way out so that the next start
            // isn't stopped at once.
            if (shouldStopQueuePosting || IsQueueEmpty())
            {
                IsQueuePosting = false;
                shouldStopQueuePosting = false;

                yield break;
            }

            // One post a cycle, oldest first; a post that fails stays at the head for the next cycle.
            HTTPRequest request = PostingQueueObject.Peek().CreateRequest();
            request.Send();
            // Waits one frame at a time. The next cycle's wait starts only after the request
            // finishes, so with a 5 second cycle and a 2 second request, posts go out about 7
            // seconds apart.
            while (!request.IsDone())
            {
                yield return null;
            }
            // A missing response counts as a failure, the same as an unsuccessful one.
            if (request.Response != null && request.Response.IsSuccess)
            {
                RemoveQueue();
            }
        }
    }
    #endregion Log Queue Control

    #region UniquePostdata Control
    public void AddUniquePostdata(T postDataInformation)
    {
        string key = postDataInformation.Url;

        // One entry per URL: a later post for the same URL replaces the earlier one.
        if (!UniquePostdataDictionary.ContainsKey(key))
        {
            UniquePostdataDictionary.Add(key, postDataInformation);
        }
        else
        {
            UniquePostdataDictionary.Remove(key);
            UniquePostdataDictionary.Add(key, postDataInformation);
        }

        SaveUniquePostdataDictionary();
    }

    public void RemoveUniquePostdata(string apiName)
    {
        // The key compared here is the one AddUniquePostdata stored, the post's Url. The file is
        // rewritten only when an entry was actually removed.
        if (UniquePostdataDictionary.ContainsKey(apiName))
        {
            UniquePostdataDictionary.Remove(apiName);
            SaveUniquePostdataDictionary();
        }
    }

    private bool IsUniquePostdataDictionaryEmpty()
    {
        if (UniquePostdataDictionary.Count < 1)
        {
            return true;
        }

        return false;
    }

    protected virtual SerializableDictionary<string, T> GetLocalSavedUniquePostdataDictionary()
    {
        return PostDataSerializer.DeserializeXmlToUniquePostdataDictionary<T>(SAVE_FILE_NAME_FOR_UNIQUE_POSTDATA);
    }

    protected virtual void SaveUniquePostdataDictionary()
    {
        PostDataSerializer.SerializeUniquePostdataToXml(SAVE_FILE_NAME_FOR_UNIQUE_POSTDATA, UniquePostdataDictionary);
    }

    public IEnumerator CyclicUniquePostdataPosting(float postingCycle)
    {
        // Each pass waits one cycle, and the loop ends only when the stop flag is seen after a
        // wait; the flags are then cleared.
        float nextClock = postingCycle;

        while (true)
        {
            yield return new WaitForSeconds(nextClock);
            nextClock = postingCycle;

            if (shouldStopUniqueDataPosting)
            {
                IsUniquePostdataPosting = false;
                shouldStopUniqueDataPosting = false;

                yield break;
            }
        }
    }
    #endregion UniquePostdata Control

    public void RequestStop()
    {
        // Each flag is set only for a loop that is marked running, so a call while idle leaves no
        // stop pending.
        if (IsQueuePosting == true)
            shouldStopQueuePosting = true;
        if (IsUniquePostdataPosting == true)
            shouldStopUniqueDataPosting = true;
    }
}
