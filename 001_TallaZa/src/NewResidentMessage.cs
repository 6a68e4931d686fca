using UnityEngine;

/// <summary>
/// Asset that holds two named message strings and a further list of messages.
/// </summary>
public class NewResidentMessage : ScriptableObject
{
	public string marcMessage;

	public string chloeMessage;

	public string[] messages;
}
