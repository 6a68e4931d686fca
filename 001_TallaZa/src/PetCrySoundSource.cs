/*
 * Sound source whose tag id is the PetCrySoundTag value; LoadWithPet hands it to the pet for
 * loading unless that tag is 0.
 */
using UnityEngine;

public class PetCrySoundSource : LSAssetBundleSoundEffectSourceBase
{
    public PetCrySoundTag tag;
    public override int TagId
    {
        get
        {
            return (int)tag;
        }
        set
        {
            tag =(PetCrySoundTag)value;
        }
    }

    public void LoadWithPet(PetData pet)
    {
        var tagId = (int)tag;
        if (tagId == 0)
        {
            return;
        }
        pet.LoadSEContainer(this);
    }

}
