using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
// =====================================================================
public class LSGameAtlass : ScriptableObject
{
	// -------------------------------------------------------
	public List<UIAtlas> atlass = new List<UIAtlas>();
};
