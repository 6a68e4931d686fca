/*
 * List view of mission libraries. AddItem wraps each MissionLibrary in a settings table and adds
 * it with auto reposition.
 */
using System.Collections;

/// <summary>
/// ilsdialog_mission_library_miniで見えるTownのリストビューはこいつ
/// </summary>
public class LSMissionLibrariesListView : SE9UIListView
{
    public LSMissionLibrariesListView()
	{
	}

	public void AddItem(MissionLibrary missionLibrarieTableItem)
	{
		Hashtable hash;
		hash = new Hashtable();
		hash["MISSION_LIBRARIEY_DATA"] = missionLibrarieTableItem;
		
		AddItem(hash, true);
	}
}
