/// <summary>
/// ilsdialog_messageで見えるTownのリストビューはこいつ
/// </summary>
public class LSMessageListView : SE9UIDialogListView
{
	public LSMessageListView ()
	{
	}
}
