// Stand-in for NGUI's UISpriteAnimation (with the game's Stop): plays the atlas sprites whose names start with a
// prefix, in name order, on the sprite of its object.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public string namePrefix = "";
	public bool loop = true;

	UISprite mSprite;
	float mDelta = 0f;
	int mIndex = 0;
	bool mActive = true;
	readonly List<string> mSpriteNames = new List<string>();

	public bool isPlaying { get { return mActive; } }

	void Start() { RebuildSpriteList(); }

	void Update()
	{
		if (!mActive || mSpriteNames.Count < 2 || framesPerSecond <= 0) return;
		mDelta += Time.deltaTime;
		float rate = 1f / framesPerSecond;
		while (rate < mDelta)
		{
			mDelta -= rate;
			if (++mIndex >= mSpriteNames.Count)
			{
				mIndex = 0;
				if (!loop)
				{
					mActive = false;
					return;
				}
			}
			mSprite.spriteName = mSpriteNames[mIndex];
			mSprite.MakePixelPerfect();
		}
	}

	void RebuildSpriteList()
	{
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		mSpriteNames.Clear();
		if (mSprite == null || mSprite.atlas == null) return;
		foreach (UIAtlas.Sprite s in mSprite.atlas.sprites)
			if (string.IsNullOrEmpty(namePrefix) || s.name.StartsWith(namePrefix)) mSpriteNames.Add(s.name);
		mSpriteNames.Sort(string.CompareOrdinal);
	}

	/// Plays again from the first frame.
	public void Reset()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
		if (mSprite == null || mSpriteNames.Count == 0) RebuildSpriteList();
		if (mSprite != null && mSpriteNames.Count > 0)
		{
			mSprite.spriteName = mSpriteNames[0];
			mSprite.MakePixelPerfect();
		}
	}

	/// Stops on the current frame.
	public void Stop()
	{
		mActive = false;
	}
}
