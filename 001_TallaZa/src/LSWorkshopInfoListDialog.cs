/*
 * Lists the street's craft buildings, in scene id order, in a list view that is built afresh each
 * time the dialog opens.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class LSWorkshopInfoListDialog : SE9UIDialog
{
  public const string SETTINGS_KEY_PLAYER_BUILDING_DATA = "PlayerBuilding";

  public Transform topLeft;

  public Transform bottomRight;

  protected override IEnumerator OnShow()
  {
    // Clearing first keeps windows from a previous show out of the relational set.
    this.relationalWindows.Clear();

    this.animationType = SE9AnimationManager.AnimationType.UnderAnimation;

    var listView = SE9UIManager.CreateListView<LSWorkshopInfoListView>();
    listView.TopLeft      = this.topLeft;
    listView.BottomRight  = this.bottomRight;
    listView.ParentWindow = this;
    this.relationalListView = listView;

    var playerBuildings = LSGameManager.GameContext.Street.PlayerBuildings
      .Where(x => x.BuildingType == buildings_building_type.Craft)
      .OrderBy(x => x.SceneId);

    foreach (var playerBuilding in playerBuildings)
    {
      // Buildings with the Unknown scene, or with a value outside the scenes_id enum, are left
      // out.
      if (playerBuilding.SceneId == scenes_id.Unknown) continue;
      if (!System.Enum.IsDefined(typeof(scenes_id), playerBuilding.SceneId)) continue;

      listView.AddItem(playerBuilding);
    }

    listView.CheckCanDrag();
    this.ShowRelational();

    yield return StartCoroutine(base.OnShow());
  }
}
