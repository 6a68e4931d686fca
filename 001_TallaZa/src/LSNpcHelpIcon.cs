/*
 * On each press, resets the shared help count to 3 once it is spent, then records one help.
 */
using UnityEngine;

public class LSNpcHelpIcon : MonoBehaviour {


	void OnPress(bool isDown){
		if(isDown){
				
			if(LSNpcHelpEvent.Instance.requiredCount <=0){
				LSNpcHelpEvent.Instance.ResetRequiredCount(3);	
			}
			
			LSNpcHelpEvent.Instance.OnHelped();
		}
	}
}
