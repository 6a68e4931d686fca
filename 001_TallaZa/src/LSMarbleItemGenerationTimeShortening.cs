/*
 * Spends marbles to finish an item that is generating now, and to start the reserved item's
 * generation at once. The action stores only item ids. The first constructor takes them from live
 * items. The dictionary constructor reads them back from what GetDataDictionary wrote, so a saved
 * action can be rebuilt and executed later. ExecuteAction looks both items up in the street's
 * player items and applies the effect before sending the consumption log.
 */
using System;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;


public class LSMarbleItemGenerationTimeShortening : LSMarbleRemoveAction
{
	public const string ITEM_TYPE_CODE = "dreamgarden_coin_013";
	private const string DATA_KEY_GENERATING_PLAYER_ITEM_ID = "generatingPlayerItemId";
	private const string DATA_KEY_RESERVATION_GENERATING_PLAYER_ITEM_ID = "reservationGeneratingPlayerItemId";

	/// <summary>
	/// Id of the item currently generating; both getters look the item up again on every access.
	/// </summary>
	private int generatingPlayerItemId;
	private int reservationGeneratingPlayerItemId;

	public LSMarbleItemGenerationTimeShortening(TallaZa.Data.GameContext context, int marbleAmount,
									  PlayerItem generatingPlayerItem, PlayerItem reservationGeneratingPlayerItem)
		: base(context, LSMarbleActionType.ItemGenerationTimeShortening, marbleAmount, ITEM_TYPE_CODE)
	{
		this.generatingPlayerItemId = generatingPlayerItem.Id;
		// 0 stands for having no reserved item.
		this.reservationGeneratingPlayerItemId = reservationGeneratingPlayerItem == null ? 0 : reservationGeneratingPlayerItem.Id;
	}

	public LSMarbleItemGenerationTimeShortening(
		TallaZa.Data.GameContext context,
		Dictionary<string, object> data)
		: base(context, data)
	{
		// Read back as long and narrowed to int; this cast is unchecked by default, so a value
		// outside the int range wraps.
		this.generatingPlayerItemId = (int)GetSafely<long>(data, DATA_KEY_GENERATING_PLAYER_ITEM_ID);
		this.reservationGeneratingPlayerItemId = (int)GetSafely<long>(data, DATA_KEY_RESERVATION_GENERATING_PLAYER_ITEM_ID);
	}

	public PlayerItem GeneratingPlayerItem
	{
		get
		{
			return Context.Street.PlayerItems.Get(generatingPlayerItemId);
		}
	}

	public PlayerItem ReservationGeneratingPlayerItem
	{
		get
		{
			return Context.Street.PlayerItems.Get(reservationGeneratingPlayerItemId);
		}
	}

	protected override void ExecuteAction()
	{
		if (GeneratingPlayerItem == null)
		{
			return;
		}

		GeneratingPlayerItem.ShortenGeneratingTimeTo(0);

		if (ReservationGeneratingPlayerItem != null)
		{
			// The reserved item's generation starts from the current Japan time, right after the
			// current item is finished.
			ReservationGeneratingPlayerItem.GenerationStartDateTime = LSDateTime.JapanNow;
		}

		// ログを送る
		try
		{
			// Logging runs after the effect, and every exception is caught without being rethrown,
			// so a failed log never undoes or blocks the shortening.
			APISingletonModel<LogConsumptionAPI>.Instance.LogItemGeneratingWaitTimeShorten(MarbleAmount, LSGameManager.CurrentScene, (items_id) GeneratingPlayerItem.ItemId);
		}
		catch(System.IO.IOException e)
		{
			Debug.LogWarning("An IOException thrown while logging cash payment: " + e);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			LSErrorReport.OnUnexpectedException(e, LSErrorReportType.UnexpectedException);
		}
	}

	public override Dictionary<string, object> GetDataDictionary()
	{
		var dictionary = base.GetDataDictionary();
		// These keys must match the ones read in the dictionary constructor.
		dictionary[DATA_KEY_GENERATING_PLAYER_ITEM_ID] = generatingPlayerItemId;
		dictionary[DATA_KEY_RESERVATION_GENERATING_PLAYER_ITEM_ID] = reservationGeneratingPlayerItemId;
		return dictionary;
	}
}
