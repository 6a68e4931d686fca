// Stand-in for NGUI's UpdateManager: calls registered late-update delegates once a frame, in order, while their owner lives.
using System.Collections.Generic;
using UnityEngine;

public class UpdateManager : MonoBehaviour
{
	public delegate void OnUpdate(float delta);

	class Entry
	{
		public int index;
		public MonoBehaviour mb;
		public OnUpdate func;
	}

	static UpdateManager mInst;
	readonly List<Entry> mLate = new List<Entry>();

	static UpdateManager Instance
	{
		get
		{
			if (mInst == null)
			{
				mInst = Object.FindObjectOfType(typeof(UpdateManager)) as UpdateManager;
				if (mInst == null)
				{
					GameObject go = new GameObject("_UpdateManager");
					Object.DontDestroyOnLoad(go);
					mInst = go.AddComponent<UpdateManager>();
				}
			}
			return mInst;
		}
	}

	/// Registers func to run in LateUpdate every frame while mb exists; lower updateOrder runs first.
	static public void AddLateUpdate(MonoBehaviour mb, int updateOrder, OnUpdate func)
	{
		List<Entry> list = Instance.mLate;
		Entry e = new Entry { index = updateOrder, mb = mb, func = func };
		int at = list.FindIndex(x => x.index > updateOrder);
		if (at < 0) list.Add(e); else list.Insert(at, e);
	}

	void LateUpdate()
	{
		float delta = Time.deltaTime;
		for (int i = 0; i < mLate.Count; )
		{
			Entry e = mLate[i];
			if (e.mb == null || e.func == null)
			{
				mLate.RemoveAt(i);
				continue;
			}
			if (e.mb.enabled && e.mb.gameObject.activeInHierarchy) e.func(delta);
			++i;
		}
	}
}
