using System.Collections;
using UnityEngine;

/// <summary>
/// Label that counts a number of seconds down and shows it as HH:MM:SS. StartCount takes one
/// off Value every interval (one second by default) until it reaches ValueToStop.
/// </summary>
public class SE9CountingLabel : UILabel
{
	private int value = 0;
	private float interval = 1f;
	// Each StartCount runs under a new number; a count whose number is no longer current stops.
	private int countId = 0;

	public int ValueToStop = 0;

	public int Value
	{
		get { return this.value; }
		set
		{
			this.value = value;
			this.text = Format(value);
		}
	}

	public void SetInterval(float seconds)
	{
		this.interval = seconds;
	}

	public void StartCount()
	{
		this.countId++;
		if (this.gameObject.activeInHierarchy)
		{
			this.StartCoroutine(this.Count(this.countId));
		}
	}

	public void StopCount()
	{
		this.countId++;
	}

	/// <summary>Shows the text instead of the number until Value is set again.</summary>
	public void ForceSetText(string text)
	{
		this.text = text;
	}

	private IEnumerator Count(int id)
	{
		while (id == this.countId && this.value > this.ValueToStop)
		{
			yield return new WaitForSeconds(this.interval);
			if (id != this.countId)
			{
				yield break;
			}
			this.Value = this.value - 1;
		}
	}

	private static string Format(int seconds)
	{
		if (seconds < 0)
		{
			seconds = 0;
		}
		return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, (seconds / 60) % 60, seconds % 60);
	}
}
