/*
 * Points the floor sprite at a new atlas and sprite name, then places and scales it by the current
 * scene. The sweets scene gets a raised, taller layout, and every other scene gets the default
 * one.
 */
using UnityEngine;

public class FloorUtil : MonoBehaviour
{
    public UISprite targetFloorSprite;

    //--- 床画像のデフォルト配置／大きさ
    readonly Vector3 FLOOR_DEFAULT_POSITION = new Vector3(0, -90, 0);
    const float FLOOR_SPRITE_SIZE_X = 380;
    const float FLOOR_SPRITE_DEFAULT_SIZE_Y = 250;

    //--- スイーツシーンの床画像配置／大きさ
    readonly Vector3 FLOOR_SWEETS_POSITION = new Vector3(0, -10, 0);
    const float FLOOR_SPRITE_SWEETS_SIZE_Y = 500;

    /// <summary>
    /// Convenience overload that takes the floor sprite name and atlas from a scene composition.
    /// </summary>
    public void ChangeTile(SceneCompositionData sceneConfig)
    {
        ChangeTile(sceneConfig.floorSpriteName, sceneConfig.FloorAtlas);
    }

    public void ChangeTile(string spriteName, UIAtlas atlas)
    {
        //--- ターゲットの画像を更新
        targetFloorSprite.atlas = atlas;
        targetFloorSprite.spriteName = spriteName;

        //--- シーンにより、床画像の配置／サイズを変更
        Vector3 position = Vector3.zero;
        Vector3 size = Vector3.zero;
        // Example: in the sweets scene the sprite goes to (0, -10, 0) with scale 380×500×1, and in
        // any other scene to (0, -90, 0) with 380×250×1.
        switch (LSGameManager.CurrentScene)
        {
            //--- スイーツランド
            case scenes_id.Sweets:
                position = FLOOR_SWEETS_POSITION;
                size = new Vector3(FLOOR_SPRITE_SIZE_X, FLOOR_SPRITE_SWEETS_SIZE_Y, 1.0f);
                break;
            //--- その他（ストリートシーン）
            default:
                position = FLOOR_DEFAULT_POSITION;
                size = new Vector3(FLOOR_SPRITE_SIZE_X, FLOOR_SPRITE_DEFAULT_SIZE_Y, 1.0f);
                break;
        }
        targetFloorSprite.gameObject.transform.localPosition = position;
        targetFloorSprite.gameObject.transform.localScale = size;
    }
}
