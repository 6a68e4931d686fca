/*
 * Overlay whose Update overrides the base and does not call base.Update.
 */
using UnityEngine;

public class TestOverlap : SE9UIOverlap {

	void Start () {
	
	}
	
	protected override void Update() {
		
	}
}
