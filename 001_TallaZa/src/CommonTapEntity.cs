/*
 * Runs a tappable object that accepts a limited number of taps. Each tap plays a sound, the sprite
 * animation and an icon, notifies a progress bar, and can add quantity of an item. The tap that
 * brings the counter to zero starts a final animation; once it ends and timeForNextApparition has
 * passed, the counter is restored from the base class's stored value. Until then, further taps are
 * ignored.
 */
using UnityEngine;
using System.Collections;

public class CommonTapEntity : LSTapEntity
{
	public ProgressBarType pBar;
	public int quantity = 1;
	public bool storeInDatabase;
	public items_id itemToStore;
	public Vector2 startPosition;
	public float timeForNextApparition;
	
	protected override void Start()
	{
		base.Start();
		
		transform.localPosition = startPosition;
		// This turns anchor from an offset into a world-space point, which is what EntityTapped
		// receives on each tap.
		anchor += transform.position;
		if(tapCounterLimit > 1)
			ssSprite.SetPlayDirection(SsAnimePlayDirection.RoundTrip);
		else
			ssSprite.SetPlayDirection();
	}
	
	protected override void OnTapDetected(TapGesture gesture)
	{
		if(tapCounterLimit > 0)
		{
			tapCounterLimit--;
			SoundManager.Instance.PlaySe(SoundManager.SeType.se31);
			ProgressBarNotificationCenter.EntityTapped(pBar, anchor);
			if (ssSprite)
			{
				ssSprite.Play();
			}
			
			if(storeInDatabase == true) {
				LSGameManager.GameContext.Street.PlayerItems.IncrementItem((int)itemToStore, quantity);
			}
			if(tapCounterLimit == 0)
			{
				StartCoroutine("LastAnimationPlay");
			}
			
			ShowIcon();
		}
	}
	
	protected IEnumerator LastAnimationPlay()
	{
		SE9Logger.LogDebug(gameObject.name + " : Last animation...");
			
		ssSprite.SetPlayDirection();
		while(!ssSprite.IsAnimationFinished()) yield return null;
		
		SE9Logger.LogDebug("animation ended..");
		Invoke ("WaitForNextApparition", timeForNextApparition);
	}
	
	private void WaitForNextApparition()
	{
		SE9Logger.LogDebug(gameObject.name + " show again");
		ssSprite.AnimFrame = 0.0f;
		tapCounterLimit = storedTapCounter;
		if(tapCounterLimit > 1)
			ssSprite.SetPlayDirection(SsAnimePlayDirection.RoundTrip);
		else
			ssSprite.SetPlayDirection();
		SoundManager.Instance.PlaySe(SoundManager.SeType.se30);
	}
}
