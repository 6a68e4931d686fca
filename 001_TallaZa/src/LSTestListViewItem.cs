/*
 * A list item that overrides Start with an empty body and does nothing per frame.
 */
using UnityEngine;

public class LSTestListViewItem : SE9UIListViewItem {
	// 初期化
	protected override void Start (){
	}
	
	// 毎フレーム
	void Update () {
	}
}
