/// <summary>
/// Exposes the two front face sprites of a body table row, plain and sad, and attaches both to a
/// character sprite with AttachIfNotNull.
/// </summary>
public class MouthBodyTableItem : Body, IMouthBody
{
    public Sprite FaceFront
    {
        get
        {
            return GetSprite(FaceF1SpriteId);
        }
    }

    public Sprite FaceFrontSad
    {
        get
        {
            return GetSprite(FaceF2SpriteId);
        }
    }

    public override void AttachPartsTo(CharacterSprite sprite, bool merge = true) {
        AttachIfNotNull(sprite, CharacterPartType.FaceFront, FaceFront, merge);
        AttachIfNotNull(sprite, CharacterPartType.FaceFrontSad, FaceFrontSad, merge);
    }
}
