using System.Collections.Generic;

/// <summary>
/// 重み付きの抽選。キーごとの重みに比例した確率で 1 つを当てる。
/// 重みが 0 以下のキーは当たらない。
/// </summary>
public class Gacha<T>
{
	private readonly IDictionary<T, float> weights;

	/// <param name="weights">キーと当たりの重み</param>
	public Gacha(IDictionary<T, float> weights)
	{
		this.weights = weights;
	}

	/// <summary>
	/// 抽選する。当たるキーがなければ giftKey は default(T)。
	/// </summary>
	public GachaResult<T> DoGacha()
	{
		float total = 0f;
		foreach (var pair in weights) {
			if (pair.Value > 0f) {
				total += pair.Value;
			}
		}

		var result = new GachaResult<T>();
		if (total <= 0f) {
			return result;
		}

		// A point in [0, total) picks the key whose cumulative range contains it.
		float point = UnityEngine.Random.value * total;
		float cumulative = 0f;
		foreach (var pair in weights) {
			if (pair.Value <= 0f) {
				continue;
			}
			cumulative += pair.Value;
			result.giftKey = pair.Key;
			if (point < cumulative) {
				break;
			}
		}
		return result;
	}
}
