/*
 * Holds atlas, part, sprite and sizing settings as fields; Start and Update are empty.
 */
using UnityEngine;

public class partstest : MonoBehaviour {

    public UIAtlas atlas;
    public string partName;
    public string spriteName;
    public bool keepOriginalSize;
	void Start () {
	}
	
	void Update () {
	}
}
