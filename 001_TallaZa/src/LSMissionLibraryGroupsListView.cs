/*
 * List view of mission library groups. AddItem wraps each group in a settings table and adds it
 * with auto reposition.
 */
using System.Collections;

/// <summary>
/// ilsdialog_mission_library_mini_top_villageで見えるグループ名リストビューはこいつ
/// </summary>
public class LSMissionLibraryGroupsListView : SE9UIListView
{
    public LSMissionLibraryGroupsListView()
	{
	}

    public void AddItem(MissionLibraryGroup missionLibraryGroup)
	{
		Hashtable hash;
		hash = new Hashtable();
        hash["MISSION_LIBRARY_GROUP_DATA"] = missionLibraryGroup;

		AddItem(hash, true);
	}
}
