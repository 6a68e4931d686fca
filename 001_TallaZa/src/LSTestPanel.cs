/*
 * Panel whose Update override is empty and does not call the base Update.
 */
using TallaZa.Data;
using UnityEngine;

public class LSTestPanel : SE9UIPanel {
	
	void Start ()
	{
        
	}

    protected override void Update() {
    }
}
