/*
 * A list view whose Start and Update do nothing, replacing the base behavior.
 */
using UnityEngine;

public class LSTestListView : SE9UIListView {

	protected override void Start () {
		
	}
	
	protected override void Update () {
	
	}
}
