/*
 * Builds one slide per invitation event for the player's language when the component wakes, then
 * runs a timed carousel over the first targetCount of them. Awake instantiates the prefab per
 * event, gives it the event data and scroll sprite, and collects the InvitationBonus components.
 * ResetSlideShow lays the slides out side by side. StartSlideShow resets and launches the
 * SlideSprite coroutine, which starts itself again after each pass while isPlaying stays true.
 * CurrentIndex marks the slide at the front, which is the only one whose complete label may show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TallaZa.Data;
using UnityEngine;

public class InviteDialogSlideShowController : MonoBehaviour
{
	public GameObject bonuesPrefab;

	public float slideTime = 1f;

	public float showSpriteTimeSeconds = 4f;

	public List<InvitationEvent> invitationEventsList = new List<InvitationEvent>();

	public List<InvitationBonus> invitationBonusesList = new List<InvitationBonus>();

	private List<TweenPosition> tweenPositions = new List<TweenPosition>();

	private UIGrid grid;

	private bool isPlaying;

	/// <summary>
	/// Number of slides the carousel cycles through, taken from the valid series count; layout and
	/// wrapping use it rather than the list size.
	/// </summary>
	private int targetCount;

	public int CurrentIndex { get; set; }

	private void Awake()
	{
		GameContext gameContext = LSGameManager.GameContext;
		Player player = gameContext.Player;
		grid = SE9UnityTools.GetOrAddComponent<UIGrid>(base.gameObject);
		targetCount = gameContext.InvitationEvents.GetValidSeriesCount(player.Language);
		foreach (InvitationEvent invitationEventsData in gameContext.InvitationEvents.GetInvitationEventsDataList(player.Language))
		{
			invitationEventsList.Add(invitationEventsData);
			GameObject gameObject = UnityEngine.Object.Instantiate(bonuesPrefab) as GameObject;
			SE9UnityTools.SetTransformPositionZ(gameObject.transform, -1f);
			gameObject.name = invitationEventsData.Id.ToString();
			gameObject.transform.parent = base.gameObject.transform;
			gameObject.transform.localScale = Vector3.one;
			InvitationBonus component = gameObject.GetComponent<InvitationBonus>();
			if (component == null)
			{
				component = gameObject.AddComponent<InvitationBonus>();
			}
			component.invitationEventsData = invitationEventsData;
			var scrollSprite = LSGameManager.GameContext.Sprites.Get(invitationEventsData.ScrollSpriteId);
			component.spriteImage.atlas = scrollSprite.Atlas;
			component.spriteImage.spriteName = scrollSprite.SpriteEntry.name;
			invitationBonusesList.Add(component);
		}
	}

	public void ResetSlideShow()
	{
		StopSlideShow();
		CurrentIndex = 0;
		for (int i = 0; i < targetCount; i++)
		{
			Vector3 localPosition = invitationBonusesList[i].transform.localPosition;
			// Slide i sits at x = cellWidth * i, so with cellWidth 400 the slides stand at 0, 400
			// and 800.
			invitationBonusesList[i].transform.localPosition = new Vector3(grid.cellWidth * (float)i, localPosition.y, localPosition.z);
			if (i == CurrentIndex)
			{
				GameContext gameContext = LSGameManager.GameContext;
				// The front slide shows its complete label only when its reward has been received.
				bool active = gameContext.InvitationEvents.IsRewardReceived(invitationBonusesList[i].invitationEventsData);
				invitationBonusesList[i].completeLabel.SetActive(active);
			}
			else
			{
				invitationBonusesList[i].completeLabel.SetActive(false);
			}
		}
	}

	public void StartSlideShow()
	{
		ResetSlideShow();
		// The coroutine's first step is a wait, so isPlaying is already true by the time a pass
		// checks it.
		StartCoroutine("SlideSprite");
		isPlaying = true;
	}

	private IEnumerator SlideSprite()
	{
		yield return new WaitForSeconds(showSpriteTimeSeconds);
		int nextIndex = GetNextIndex();
		invitationBonusesList[CurrentIndex].completeLabel.SetActive(false);
		int i = 0;
		while (i < targetCount)
		{
			Vector3 localPosition = invitationBonusesList[i].transform.localPosition;
			// Every slide shifts so the next one lands at x = 0: with cellWidth 400 and nextIndex
			// 1, slides 0, 1 and 2 move to -400, 0 and 400.
			Vector3 to = new Vector3(grid.cellWidth * (float)(i - nextIndex), localPosition.y, localPosition.z);
			tweenPositions.Add(TweenPosition.Begin(invitationBonusesList[i].gameObject, slideTime, to));
			if (nextIndex == i)
			{
				GameContext gameContext = LSGameManager.GameContext;
				bool isComplete = gameContext.InvitationEvents.IsRewardReceived(invitationBonusesList[i].invitationEventsData);
				tweenPositions[i].onFinished = delegate
				{
					// CurrentIndex is read when the tween finishes, and by then it already holds
					// nextIndex.
					invitationBonusesList[CurrentIndex].completeLabel.SetActive(isComplete);
				};
			}
			i++;
		}
		CurrentIndex = nextIndex;
		if (isPlaying)
		{
			// The next pass is started by its name so that StopCoroutine("SlideSprite") can stop
			// it. The first pass is started by its name as well.
			StartCoroutine("SlideSprite");
		}
		yield return null;
	}

	public void StopSlideShow()
	{
		isPlaying = false;
		// Stopping by name matches the name-based starts, and the running tweens are then
		// disabled.
		StopCoroutine("SlideSprite");
		for (int i = 0; i < tweenPositions.Count; i++)
		{
			if (tweenPositions[i] != null)
			{
				tweenPositions[i].enabled = false;
			}
		}
	}

	private int GetNextIndex()
	{
		// Wraps around: with targetCount 3 and CurrentIndex 2, the result is 3 % 3 = 0.
		int nextIndex = CurrentIndex + 1;
		return nextIndex % targetCount;
	}
}
