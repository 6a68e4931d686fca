/*
 * Cause objects for a refused shop purchase. Each class returns a fixed ShopBuyRejectionCauseType.
 * Classes that need detail carry it in a property set only by the constructor: the required level,
 * the required mission id or the payment error information. Classes without detail are plain
 * markers whose only content is their type.
 */
namespace ShopBuyRejectionCauses
{
	public class LevelConditionNotSatisfied : ShopBuyRejectionCause
	{
		public LevelConditionNotSatisfied(int requiredLevel)
		{
			this.RequiredLevel = requiredLevel;
		}

		/// <summary>
		/// The level passed in at construction; it cannot change afterwards.
		/// </summary>
		public int RequiredLevel
		{
			get;
			private set;
		}

		public ShopBuyRejectionCauseType CauseType
		{
			get { return ShopBuyRejectionCauseType.LevelConditionNotSatisfied; }
		}
	}


	public class MissionConditionNotSatisfied : ShopBuyRejectionCause
	{
		public MissionConditionNotSatisfied(int requiredMissionId)
		{
			this.RequiredMissionId = requiredMissionId;
		}

		public int RequiredMissionId
		{
			get;
			private set;
		}

		public ShopBuyRejectionCauseType CauseType
		{
			get { return ShopBuyRejectionCauseType.MissionConditionNotSatisfied; }
		}
	}


	public class DisplayConditionNotSatisfied : ShopBuyRejectionCause
	{
		public ShopBuyRejectionCauseType CauseType
		{
			get { return ShopBuyRejectionCauseType.DisplayConditionNotSatisfied; }
		}
	}


	public class CouldNotPayPrice : ShopBuyRejectionCause
	{
		public CouldNotPayPrice(BuyErrorInformation detail)
		{
			this.Detail = detail;
		}

		/// <summary>
		/// The BuyErrorInformation passed in at construction; it cannot change afterwards.
		/// </summary>
		public BuyErrorInformation Detail
		{
			get;
			private set;
		}

		public ShopBuyRejectionCauseType CauseType
		{
			get { return ShopBuyRejectionCauseType.CouldNotPayPrice; }
		}
	}


	public class NoAvailableSections : ShopBuyRejectionCause
	{
		public ShopBuyRejectionCauseType CauseType
		{
			get { return ShopBuyRejectionCauseType.NoAvailableSections; }
		}
	}


	public class ReachedToPossessionsLimit : ShopBuyRejectionCause
	{
		public ShopBuyRejectionCauseType CauseType
		{
			get { return ShopBuyRejectionCauseType.ReachedToPossessionsLimit; }
		}
	}
}
