/*
 * Holds an experience and coin pair, set at construction and read-only afterwards.
 */
using UnityEngine;
using TallaZa.Data;

public class InventoryReward
{
	public int Experience {
		get;
		private set;
	}

	public int Coin {
		get;
		private set;
	}

	public InventoryReward (int experience, int coin)
	{
		Experience = experience;
		Coin = coin;
	}
}
