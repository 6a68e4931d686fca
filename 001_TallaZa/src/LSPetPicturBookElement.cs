/*
 * Fills one picture-book entry for a pet tribe. It resets the entry to the default background,
 * then sums the breeding counts of every PetData in the tribe. A tribe with at least one bred pet
 * shows its name, description, count, background and open animation; otherwise it shows the
 * localized closed label and the closed animation.
 */
using UnityEngine;


public class LSPetPicturBookElement : MonoBehaviour {

    private const string DEFALT_BACKGROUND_SPRITE_NAME = "pet_zukan_pic5";

    public UILabel petId;
    public UILabel petType;
    public UILabel petDescription;
    public UILabel petBreedingNum;
    public UISprite petBackground;
	public PetSprite petSprite;
    public UIAtlas petCommonAtlas;

    private void ResetElement()
    {
        petId.text = string.Empty;
        petType.text = string.Empty;
        petDescription.text = string.Empty;
        petBreedingNum.text = string.Empty;
        petBackground.atlas = petCommonAtlas;
        petBackground.spriteName = DEFALT_BACKGROUND_SPRITE_NAME;
        // Clearing the sprite lets SetElement pick the first PetData of the tribe.
        petSprite.Pet = null;   
    }
    public void SetElement(int id, PetTribe item)
    {
        ResetElement();
        
        int breedNum = 0;

        //繁殖していないペットのチェック
        if (item != null)
        {
            foreach (PetData petData in LSGameManager.GameContext.PetData.FindAllByPetTribeId(item.Id))
            {
                breedNum += petData.GetBreedingNum();
                // Only the first PetData found is displayed; the later ones only add to the count.
                if (petSprite.Pet == null)
                {
                    petSprite.Pet = petData;
                }
            }
        }

        petId.text = id.ToString();

        // A null item leaves breedNum at 0 and takes the closed branch, so item is only
        // dereferenced here when a count was found.
        if ( breedNum > 0)
        {
            // Without a tribe background, the default sprite set by ResetElement stays.
            if (item.BackgroundSprite != null)
            {
                petBackground.SetSpriteImage(item.BackgroundSprite);                
            }
			petSprite.AnimationTag = PetAnimationTag.PictureBookOpenUI;
			petType.text = item.Name;
            petDescription.text = item.Description;
            petBreedingNum.text = breedNum.ToString();     
        }
		else
		{
            string dummyData = Localization.instance.Get("Pet_PictureBook_CloseLabel");
            petSprite.AnimationTag = PetAnimationTag.PictureBookCloseUI;
            petType.text = dummyData;
            petDescription.text = dummyData;
            petBreedingNum.text = breedNum.ToString();     
		}
    }
}
