/*
 * Keeps an in-memory count per ActionCounterType behind one lazily created instance; each Regist
 * call adds one to that type's count and logs the new total.
 */
using System.Collections.Generic;

/// <summary>
/// プレイヤーの操作の回数を数える (ActionCounterType ごと)。
/// </summary>
public class ActionCounterSender
{
	private static ActionCounterSender instance;

	public static ActionCounterSender Instance
	{
		get
		{
			if (instance == null) {
				instance = new ActionCounterSender();
			}
			return instance;
		}
	}

	private readonly Dictionary<ActionCounterType, int> counts = new Dictionary<ActionCounterType, int>();

	/// <summary>
	/// 操作を 1 回数える。
	/// </summary>
	public void Regist(ActionCounterType type)
	{
		int count;
		// An absent type leaves count at 0, so its first call stores 1.
		counts.TryGetValue(type, out count);
		counts[type] = count + 1;
		SE9Logger.LogDebug(string.Format("action counter {0}: {1}", type, count + 1));
	}
}
