/*
 * List view of auto-collection results. Each AddItem call wraps an item and its quantity in a
 * settings table and adds it.
 */
using System.Collections;

public class LSItemAutoCollectionResultListView : SE9UIListView {
    public LSItemAutoCollectionResultListView() {
    }

    public SE9UIListViewItem AddItem(Item item, int quantity, bool autoReposition) {
        Hashtable settings;
        settings = new Hashtable ();
        settings.Add ("Item", item);
        settings.Add ("Quantity", quantity);
        return AddItem (settings, autoReposition);
    }
}
