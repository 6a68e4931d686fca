/// <summary>
/// Shows a PlayerItem's master item: its name in the label and its atlas sprite, resized to pixel
/// size.
/// </summary>
public class LSReservedItemDialog : SE9UIDialog {

  public UILabel itemName;

  public UISprite itemSprite;

  public void DialogSettings(PlayerItem playerItem) {
    itemName.text = playerItem.MasterItem.Name;

    Item itemData = playerItem.MasterItem;
    itemSprite.atlas = itemData.Sprite.Atlas;
    itemSprite.spriteName = itemData.Sprite.Name;
    itemSprite.MakePixelPerfect();
  }
}
