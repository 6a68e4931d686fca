/*
 * Spends marbles to buy a reservation for a player building. It keeps two ids: the player building
 * id, which the reservation is created for, and the building data id, which goes into the
 * consumption log. Both are written to and read back from the data dictionary.
 */
using System;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

public class LSMarbleReservationBuyAction : LSMarbleRemoveAction
{
	public const string ITEM_TYPE_CODE = "dreamgarden_coin_009";
	private const string DATA_KEY_RESERVATION_PLAYER_BUILDING_ID = "reservationPlayerBuildingId";
	private const string DATA_KEY_RESERVATION_BUILDING_ID = "reservationBuildingId";

	private int playerBuildingId;
	private int buildingId;

	public LSMarbleReservationBuyAction(TallaZa.Data.GameContext context, int marbleAmount, PlayerBuilding targetPlayerBuilding)
		: base(context, LSMarbleActionType.BuyReservation, marbleAmount, ITEM_TYPE_CODE)
	{
		this.playerBuildingId = targetPlayerBuilding.Id;
		// Taken from the building's data at construction time, so the log still has it even if the
		// building changes later.
		this.buildingId = targetPlayerBuilding.BuildingData.Id;
	}

	public LSMarbleReservationBuyAction(
		TallaZa.Data.GameContext context,
		Dictionary<string, object> data)
		: base(context, data)
	{
		this.playerBuildingId = (int)GetSafely<long>(data, DATA_KEY_RESERVATION_PLAYER_BUILDING_ID);
		this.buildingId = (int)GetSafely<long>(data, DATA_KEY_RESERVATION_BUILDING_ID);
	}

	/// <summary>
	/// No existence check is made here; the reservation is created from the stored id in every
	/// case.
	/// </summary>
	protected override void ExecuteAction()
	{
		// ログを送る
		try
		{
			APISingletonModel<LogConsumptionAPI>.Instance.LogBuyReservation(MarbleAmount, LSGameManager.CurrentScene, this.buildingId);
		}
		catch (System.IO.IOException e)
		{
			Debug.LogWarning("An IOException thrown while logging cash payment: " + e);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			LSErrorReport.OnUnexpectedException(e, LSErrorReportType.UnexpectedException);
		}

		// Created after the log call; the try block keeps logging errors from stopping the
		// reservation.
		LSGameManager.GameContext.Street.PlayerReservationBuildings.Create(this.playerBuildingId);
	}

	public override Dictionary<string, object> GetDataDictionary()
	{
		var dictionary = base.GetDataDictionary();
		dictionary[DATA_KEY_RESERVATION_PLAYER_BUILDING_ID] = this.playerBuildingId;
		dictionary[DATA_KEY_RESERVATION_BUILDING_ID] = this.buildingId;
		return dictionary;
	}
}
