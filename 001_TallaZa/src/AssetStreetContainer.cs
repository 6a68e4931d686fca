using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// マスタのアセットストリートデータのすべてをしまうためのコンテナ
/// </summary>
public class AssetStreetContainer : ScriptableObject
{
    /// <summary>
    /// マスタのPlayerSceneデータ
    /// </summary>
    public PlayerScene sceneItem;
    /// <summary>
    /// マスタのPlayerBuildingデータ
    /// </summary>
    public List<PlayerBuilding> buildingItem;
    /// <summary>
    /// マスタのPlayerCharacterデータ
    /// </summary>
    public List<PlayerCharacter> characterItem;

}
