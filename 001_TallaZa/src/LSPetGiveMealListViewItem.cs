/*
 * Pet meal picker row. On Start it waits one frame, then creates one child per PetMeal returned by
 * GetMyPet, filtered by the parent list view's isMyPetAction flag. Special meals go under
 * specialGrid and normal meals under normalGrid. Both grids then reposition, an empty section is
 * hidden, and the outer table repositions.
 */
using System.Collections;
using TallaZa.Data;
using UnityEngine;

public class LSPetGiveMealListViewItem : SE9UIListViewItem
{
    //////////////////////////////////////////////////
    // Definition
    //////////////////////////////////////////////////

    public const string KEY_PLAYER_ITEM = "PetMealItem";

    const string NAME_OBJECT_NAME = "name";
    const string QUANTITY_OBJECT_NAME = "quantity";
    const string SPRITE_OBJECT_NAME = "itemSprite";

    public UITable collectionTable;

    public GameObject specialChildListViewItem;
    public GameObject normalChildListViewItem;

    public GameObject specialParent;
    public UIGrid specialGrid;
    public GameObject normalParent;
    public UIGrid normalGrid;

    protected override void Start()
    {
        StartCoroutine(SetIconContents());
    }

    IEnumerator SetIconContents()
    {
        yield return null;

        var petMealsManager = LSGameManager.GameContext.PetMeals;

        // The as-cast gives null when the parent list is not an LSPetGiveMealListView, and reading
        // isMyPetAction then throws.
        foreach (PetMeal item in petMealsManager.GetMyPet((listView as LSPetGiveMealListView).isMyPetAction))
        {
            GetNewContentObject(item);
        }

        specialGrid.repositionNow = true;
        // A section stays visible only if its grid received at least one child.
        specialParent.SetActive(specialGrid.transform.childCount > 0);
        normalGrid.repositionNow = true;
        normalParent.SetActive(normalGrid.transform.childCount > 0);

        collectionTable.repositionNow = true;
    }

    GameObject GetNewContentObject(PetMeal petMealTableItem)
    {
        GameObject newObject = null;

        // Rarities other than Special and Normal create no object, so the method returns null.
        switch (petMealTableItem.RarityType)
        {
            case pet_meals_rarity_type.Special:
                newObject = Instantiate(specialChildListViewItem) as GameObject;
                // Reparenting keeps the world transform, so local position and scale are reset to
                // zero and one below.
                newObject.transform.parent = specialGrid.transform;
                break;
            case pet_meals_rarity_type.Normal:
                newObject = Instantiate(normalChildListViewItem) as GameObject;
                newObject.transform.parent = normalGrid.transform;
                break;
        }

        if (newObject != null)
        {
            newObject.GetComponent<LSPetGiveMealItem>().SetItem(petMealTableItem);
            newObject.transform.localPosition = Vector3.zero;
            newObject.transform.localScale = Vector3.one;
        }

        return newObject;
    }
}
