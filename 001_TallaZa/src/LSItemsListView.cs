/*
 * Plain list view with no behaviour beyond SE9UIListView.
 */
using UnityEngine;

///
/// リストビュー基底
///
public class LSItemsListView : SE9UIListView
{
	public LSItemsListView ()
	{
	}
}
