/*
 * A dialog list whose AddItem wraps a PlayerBuilding in settings and adds it.
 */
using System.Collections;

public class LSWorkshopInfoListView : SE9UIDialogListView
{
    public void AddItem( PlayerBuilding playerBuilding )
    {
        var dict = new Hashtable();
        dict["PlayerBuilding"] = playerBuilding;
        AddItem(dict, true, null);
    }
}
