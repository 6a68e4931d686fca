/*
 * Dialog list view of harapeko history. Each AddItem call adds one entry holding the history
 * record and its friend, with auto reposition.
 */
using System.Collections;

/// <summary>
/// ilsdialog_harapeko_history_minで見えるTownのリストビューはこいつ
/// </summary>
public class LSHarapekoHistoryListView : SE9UIDialogListView
{
	public LSHarapekoHistoryListView()
	{
	}
	
	public void AddItem(PlayerHarapekoFeedHistory historyData, LSFriend friendData)
	{
		Hashtable hash;
		hash = new Hashtable();
        hash["HARAPEKO_HISTORY_DATA"] = historyData;
        hash["HARAPEKO_HISTORY_FRIEND_DATA"] = friendData;
		
		AddItem(hash, true);
	}
}
