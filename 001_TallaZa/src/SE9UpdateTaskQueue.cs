/*
 * Named work queues, each on its own GameObject kept across scene loads, that run queued actions
 * one per frame in the order they were added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class SE9UpdateTaskQueue : MonoBehaviour {
    const string DEFAULT_QUEUE_NAME = "_Default";

    private static Dictionary<string, SE9UpdateTaskQueue> instances = new Dictionary<string, SE9UpdateTaskQueue>();

    public static SE9UpdateTaskQueue GetInstance() {
        return GetInstance(DEFAULT_QUEUE_NAME);
    }

    public static SE9UpdateTaskQueue GetInstance(string queueName) {
        SE9UpdateTaskQueue result;
        // The first request for a name creates its queue, and later requests return the same
        // instance from the static dictionary.
        if (!instances.TryGetValue(queueName, out result)) {
            var go = new GameObject("SE9UpdateTaskQueue(" + queueName + ")");
            DontDestroyOnLoad(go);
            result = go.AddComponent<SE9UpdateTaskQueue>();
            instances[queueName] = result;
        }
        return result;
    }

    private Queue<Action> queue = new Queue<Action>();

    public void Enqueue(Action action) {
        queue.Enqueue(action);
    }

    private void Update() {
        // At most one action runs per frame. It is removed before it runs, so an action that
        // throws is not retried.
        if (queue.Count > 0) {
            var item = queue.Dequeue();
            item();
        }
    }
}
