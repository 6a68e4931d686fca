/// <summary>
/// ilsdialog_pet_give_mealアイテムのリストビューはこいつ
/// </summary>
public class LSPetGiveMealListView : SE9UIDialogListView
{
    /// <summary>
    /// Defaults to true until CheckPetAction is called.
    /// </summary>
    public bool isMyPetAction = true;

    public LSPetGiveMealListView()
	{
	}

    /// <summary>
    /// No visit record, which is the default, sets isMyPetAction true; any record sets it false.
    /// </summary>
    public void CheckPetAction(PlayerPetVisit playerPetVisitTableItem = null)
    {
        if (playerPetVisitTableItem == null) {
            isMyPetAction = true;
        }else{
            isMyPetAction = false;
        }
    }
}
