// Stand-in for NGUI's UIRoot (with the game's FixedWidthIfTooShortRatio style): scales the UI so that its virtual
// height fits the screen, and broadcasts messages to every root.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public enum Scaling { PixelPerfect, FixedSize, FixedSizeOnMobiles, FixedWidthIfTooShortRatio }

	static List<UIRoot> mRoots = new List<UIRoot>();

	public Scaling scalingStyle = Scaling.FixedSize;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	/// The height of the screen in UI units.
	public virtual int activeHeight
	{
		get
		{
			int height = Mathf.Max(2, Screen.height);
			if (scalingStyle == Scaling.FixedSize || scalingStyle == Scaling.FixedSizeOnMobiles) return manualHeight;
			if (height < minimumHeight) return minimumHeight;
			if (height > maximumHeight) return maximumHeight;
			return height;
		}
	}

	/// UI units per screen pixel for a screen of the given height.
	public virtual float GetPixelSizeAdjustment(int height)
	{
		height = Mathf.Max(2, height);
		if (scalingStyle == Scaling.FixedSize || scalingStyle == Scaling.FixedSizeOnMobiles) return (float)manualHeight / height;
		if (height < minimumHeight) return (float)minimumHeight / height;
		if (height > maximumHeight) return (float)maximumHeight / height;
		return 1f;
	}

	protected virtual void OnEnable() { mRoots.Add(this); }

	protected virtual void OnDisable() { mRoots.Remove(this); }

	protected virtual void Update()
	{
		float size = 2f / Mathf.Max(2, activeHeight);
		Transform t = transform;
		Vector3 ls = t.localScale;
		if (ls.x != size || ls.y != size || ls.z != size) t.localScale = new Vector3(size, size, size);
	}

	/// Sends funcName to every object under every active root.
	static public void Broadcast(string funcName)
	{
		UIRoot[] roots = mRoots.ToArray();
		foreach (UIRoot root in roots)
			if (root != null) root.BroadcastMessage(funcName, SendMessageOptions.DontRequireReceiver);
	}

	/// Sends funcName with param to every object under every active root.
	static public void Broadcast(string funcName, object param)
	{
		if (param == null)
		{
			Broadcast(funcName);
			return;
		}
		UIRoot[] roots = mRoots.ToArray();
		foreach (UIRoot root in roots)
			if (root != null) root.BroadcastMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
	}
}
