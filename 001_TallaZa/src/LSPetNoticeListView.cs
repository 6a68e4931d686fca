/*
 * Dialog list view of pet notices. AddItem wraps each model in a settings table and adds it with
 * auto reposition.
 */
using System.Collections;

/// <summary>
/// ilsdialog_pet_get_giftで見えるPetのリストビューはこいつ
/// </summary>
public class LSPetNoticeListView : SE9UIDialogListView
{
	public LSPetNoticeListView ()
	{
	}

	public void AddItem(PetNoticeModel model)
    {
		Hashtable hash = new Hashtable();
		hash[ "MODEL_DATA" ] = model;
        AddItem(hash, true);
    }
}
