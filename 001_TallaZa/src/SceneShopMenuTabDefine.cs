/*
 * Serializable tab list for one scene, defaulting to the Loft scene with myStreet set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;

[Serializable]
public class SceneShopMenuTabDefine
{
    public bool myStreet = true;
    public scenes_id scene = scenes_id.Loft;
    public List<TabDefine> tabDefineList = new List<TabDefine>();
}
