namespace TallaZa.Data.ModLib
{
	/// <summary>
	/// 住人移動イベントの進み具合 (ResidentMoveEvent.EventProgressState)。
	/// </summary>
	public enum EventState
	{
		none,
		progressing,
		waitingForUserAction,
	}
}
