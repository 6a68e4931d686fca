/// <summary>
/// ilsdialog_gacha_top_messageで見えるTownのリストビューはこいつ
/// </summary>
public class LSGachaPrizesListView : SE9UIDialogListView
{
	/// <summary>
	/// Adds nothing to SE9UIDialogListView beyond this empty constructor.
	/// </summary>
	public LSGachaPrizesListView()
	{
	}
}
