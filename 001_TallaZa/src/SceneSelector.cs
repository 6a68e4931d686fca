/*
 * Debug menu that draws three fixed OnGUI buttons, each loading its named scene through
 * Application.LoadLevel.
 */
using UnityEngine;

public class SceneSelector : MonoBehaviour {

	const string LOFT="MainStreet";
	const string FOREST="ForestComposition";
	const string CRAFT="MountainComposition";

	void OnGUI(){
		if (GUI.Button (new Rect (150, 20, 150, 60), "LOFT")) {
			Application.LoadLevel (LOFT);
		}
		if (GUI.Button (new Rect (150, 120, 150, 60), "FOREST")) {
			Application.LoadLevel (FOREST);
		}

		if (GUI.Button (new Rect (150, 220, 150, 60), "CRAFT")) {
			Application.LoadLevel (CRAFT);
		}
	}
}
