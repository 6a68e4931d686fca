/*
 * Holds a Unity asset's list of reward entries, each with one texture reference that starts as
 * null.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

// =====================================================================
public class RewardDialogSettings : ScriptableObject
{
	// -------------------------------------------------------
	public List<RewardTexture> rewardTextureList = new List<RewardTexture>();
};

/// <summary>
/// Serializable so Unity saves each entry inside the asset's list.
/// </summary>
[System.Serializable]
public class RewardTexture
{
	public Texture texture 	= null;
	public RewardTexture()
	{
		texture = null;
	}
};
