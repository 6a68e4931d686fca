using System.Collections.Generic;

/// <summary>
/// Overall progress (0 to 1) of several tasks, each counted by its weight: the weighted mean of the
/// tasks' own progress.
/// </summary>
public class LSProgressCalculator<T>
{
	private readonly Dictionary<T, float> weights = new Dictionary<T, float>();
	private readonly Dictionary<T, float> progresses = new Dictionary<T, float>();

	public void Add(T task, float weight)
	{
		this.weights[task] = weight;
		if (!this.progresses.ContainsKey(task))
		{
			this.progresses[task] = 0f;
		}
	}

	/// <summary>Takes over the progress of the added tasks from the table; others are ignored.</summary>
	public void SyncWith(IDictionary<T, float> progress)
	{
		foreach (var task in this.weights.Keys)
		{
			float p;
			if (progress.TryGetValue(task, out p))
			{
				this.progresses[task] = p < 0f ? 0f : (p > 1f ? 1f : p);
			}
		}
	}

	public float Progress
	{
		get
		{
			float total = 0f;
			float done = 0f;
			foreach (var pair in this.weights)
			{
				total += pair.Value;
				done += pair.Value * this.progresses[pair.Key];
			}
			return total > 0f ? done / total : 0f;
		}
	}
}
