/*
 * Singleton that counts down NPC help. OnHelped decrements requiredCount and logs how many remain,
 * or logs a limit message when the count reaches exactly zero.
 */
using UnityEngine;

public class LSNpcHelpEvent : MonoBehaviour {

	private static LSNpcHelpEvent instance;
	public int requiredCount=3;
	
	public static LSNpcHelpEvent Instance {
		get{
			if (instance == null) {
				instance = FindObjectOfType(typeof(LSNpcHelpEvent)) as LSNpcHelpEvent;
			}
			if (instance == null) {
				GameObject go = new GameObject("LSNpcHelpEvent");
				instance = go.AddComponent(typeof(LSNpcHelpEvent)) as LSNpcHelpEvent;
			}
			return instance;
		}
	}

	void OnApplicationQuit () {	
		Destroy(instance);
	}

	public void OnHelped(){
		requiredCount--;
		// Only the step to exactly zero logs the limit.
		if(requiredCount==0){
			OnMaxCountReached();
		}else{
			NGUIDebug.Log("help count left = "+requiredCount);	
		}
	}

	private void OnMaxCountReached(){
		NGUIDebug.Log("Npc help has reached is max....cannot help anymore..");	
	}

	public void ResetRequiredCount(int val){
		requiredCount=val;
	}

}
