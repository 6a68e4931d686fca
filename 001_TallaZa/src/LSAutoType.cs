using UnityEngine;

/// <summary>
/// Types a message into its label one character at a time (typewriter). ForceFinishTyping shows
/// the rest at once.
/// </summary>
public class LSAutoType : MonoBehaviour
{
	public UILabel label;

	/// <summary>Seconds between two characters.</summary>
	public float typeInterval = 0.05f;

	private string message = string.Empty;
	private int shownLength = 0;
	private float elapsed = 0f;

	public bool IsTypeFinished
	{
		get { return this.shownLength >= this.message.Length; }
	}

	private UILabel Label
	{
		get
		{
			if (this.label == null)
			{
				this.label = this.GetComponent<UILabel>();
			}
			return this.label;
		}
	}

	public void ShowText(string text)
	{
		this.message = text ?? string.Empty;
		this.shownLength = 0;
		this.elapsed = 0f;
		this.Label.text = string.Empty;
	}

	public void ResetText()
	{
		this.ShowText(string.Empty);
	}

	public virtual void ForceFinishTyping()
	{
		this.shownLength = this.message.Length;
		this.Label.text = this.message;
	}

	private void Update()
	{
		if (this.IsTypeFinished)
		{
			return;
		}
		this.elapsed += Time.deltaTime;
		while (this.elapsed >= this.typeInterval && !this.IsTypeFinished)
		{
			this.elapsed -= this.typeInterval;
			this.shownLength++;
		}
		this.Label.text = this.message.Substring(0, this.shownLength);
	}
}
