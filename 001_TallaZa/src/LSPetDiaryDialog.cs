/*
 * Pages through a pet's diaries, newest Id first, one entry at a time, and fetches the next server
 * page once the loaded entries run out. The caller sets PlayerPetDiaries, HasNext and PageCount
 * before showing; OnShow sorts the list and starts at index 0. nowCount is the index on screen,
 * and SetButton works out both arrows from it and the count. Close ignores further calls until
 * doingAction is cleared, which Reset and the finally blocks of the tap coroutines do.
 */
using EVVEVEX;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class LSPetDiaryDialog : SE9UIDialog
{
	public PetDiaryObjects firstViewObject;
	public GameObject backButton;
	public GameObject nextButton;
	/// <summary>
	/// Cached count of PlayerPetDiaries, refreshed whenever the list is sorted or extended.
	/// </summary>
	private int diarieyCount;
	private int nowCount;
	private PetDiaryObjects nextViewObject;
	private PetDiaryObjects mainViewObject;
	private bool doingAction = false;

	public List<PlayerPetDiary> PlayerPetDiaries { get; set; }
	public bool HasNext { get; set;  }
	public int PageCount { get; set; }

	public override void Reset ()
	{
		this.doingAction = false;

		base.Reset ();
	}

	protected override IEnumerator OnShow ()
	{
		// Requires PlayerPetDiaries to be set before showing; LINQ throws on a null list.
		this.PlayerPetDiaries = PlayerPetDiaries.OrderByDescending (x => x.Id).ToList ();
		diarieyCount = this.PlayerPetDiaries.Count;
		nowCount = 0;
 
		StartCoroutine (Setting ());
		yield return StartCoroutine (base.OnShow ());
	}

	private IEnumerator Setting ()
	{
		var petDiary = PlayerPetDiaries.FirstOrDefault ();
		
		// With an empty list no diary is drawn, and SetButton hides back and shows next only if
		// HasNext.
		if (petDiary != null )
		{
			SetDiary ();
		}

		SetButton ();

		yield return null;
	}

	private IEnumerator NextButton_Tap ()
	{
		// An entry already loaded is shown without asking the server.
		if (nowCount + 1 < diarieyCount)
		{
			nowCount++;
			SetDiary ();
			SetButton ();
			yield break;
		}

		// ローディング出す
		var metaData = LoadingAnimationManager.Instance.CreateLoadingAnimation (LoadingAnimationType.Wait);
		LoadingAnimationManager.Instance.ShowLoadingAnimation (metaData);
		bool isCallbackEnd = false;
		// Asks the server for the page after PageCount; PageCount is advanced once that page
		// arrives.
		int page = PageCount + 1;
		try
		{
			// A page with entries is appended and the whole list is sorted again by descending Id
			// before moving forward one entry. An empty page shows an error and leaves nowCount
			// and PageCount as they were.
			LSNetManager.PlayerPetDiary (page, (result, playerPetDiaries, hasNext) =>
			{
				if (playerPetDiaries.Any ())
				{
					this.PlayerPetDiaries.AddRange (playerPetDiaries);
					this.HasNext = hasNext;
					this.PlayerPetDiaries = this.PlayerPetDiaries.OrderByDescending (diary => diary.Id).ToList ();
					diarieyCount = PlayerPetDiaries.Count;
					PageCount = page;
					nowCount++;
					SetDiary ();
					SetButton ();
				}
				else
				{
					this.ShowErrorDialog();
				}

				isCallbackEnd = true;
			});
			while(!isCallbackEnd) yield return null;
		}
		finally
		{
			// Runs even if the coroutine is stopped early, so the loading animation is always
			// dismissed and Close works again.
			metaData.Dismiss ();
			this.doingAction = false;
		}
	}

	private IEnumerator BackButton_Tap ()
	{
		// ローディング出す
		var metaData = LoadingAnimationManager.Instance.CreateLoadingAnimation(LoadingAnimationType.Wait);
		LoadingAnimationManager.Instance.ShowLoadingAnimation (metaData);
		try
		{
			yield return null;
			// Waits one frame with the loading animation up, then steps back one entry.
			nowCount--;
			SetDiary ();
			SetButton ();
		}
		finally
		{
			metaData.Dismiss ();
			this.doingAction = false;
		}
	}

	private void SetDiary ()
	{
		var diary = PlayerPetDiaries[nowCount];
		firstViewObject.SetItem(diary);
	}

	private void SetButton ()
	{
		// With five diaries, nowCount 4 shows next only if HasNext, while nowCount 2 always shows
		// it.
		if (diarieyCount <= nowCount + 1)
		{
			nextButton.SetActive(HasNext);
		}
		else
		{
			nextButton.SetActive(true);
		}

		// Back is hidden only on the first entry, where nowCount is 0.
		if (0 > nowCount - 1)
		{
			backButton.SetActive(false);
		}
		else
		{
			backButton.SetActive(true);
		}
	}

	private void ShowErrorDialog ()
	{
		var localization = Localization.instance;

		var dialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap> (string.Empty, true);
		dialog.SetTitle (localization.Get("pet_diary_error_title"));
		dialog.SetMessage (localization.Get("pet_diary_error_message"));
		dialog.SetDialogType(ConfirmDialogType.Simple);
		dialog.Show (false);
	}

	public override void Close ()
	{
		// Returns without closing while doingAction is still set from an earlier Close.
		if (this.doingAction)
		{
			return;
		}

		this.doingAction = true;

		base.Close ();
	}
}
