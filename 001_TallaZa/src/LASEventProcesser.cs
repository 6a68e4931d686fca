/*
 * Runs queued actions on Unity's main thread, in the order they were queued. QueueEvent adds to
 * one list under a lock; each Update moves that list into a second list under the same lock, then
 * runs the actions with the lock released, so an action that queues another event does not block,
 * and that event runs the next frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LASEventProcesser : MonoBehaviour
{
	private static LASEventProcesser _instance;
	
	public static LASEventProcesser instance
	{
		get
		{
			// Reuses an existing processor in the scene; otherwise it creates one that is kept
			// across scene loads.
			if (!_instance)
			{
				_instance = FindObjectOfType (typeof(LASEventProcesser)) as LASEventProcesser;
				if (!_instance)
				{
					GameObject eventProcessor = new GameObject("LASEventProcessor");
					DontDestroyOnLoad(eventProcessor);
					_instance = eventProcessor.AddComponent<LASEventProcesser>();
				}
			}
			return _instance;
		}
	}
	
	private object _queueLock = new object();
	
	private List<Action> _queuedEvents = new List<Action>();
	
	private List<Action> _executingEvents = new List<Action>();
	
	public void QueueEvent (Action action)
	{
		lock(_queueLock)
        {
			_queuedEvents.Add(action);
        }
	}
	
	private void Update ()
	{
		MoveQueuedEventsToExecuting();
		
		while(_executingEvents.Count > 0)
		{
			Action action = _executingEvents[0];
			_executingEvents.RemoveAt(0);
			action();
		}
	}
	
	private void MoveQueuedEventsToExecuting ()
	{
		lock(_queueLock)
		{
			while(_queuedEvents.Count > 0)
			{
				Action action = _queuedEvents[0];
				_executingEvents.Add(action);
				_queuedEvents.RemoveAt(0);
			}
		}
	}
}
