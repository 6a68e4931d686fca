/*
 * Slows coins. A body tagged CoinObject that enters the trigger loses gravity and drifts down at
 * one unit per second; when it leaves, it is put to sleep and stopped.
 */
using UnityEngine;

public class LSCoinStopperController : MonoBehaviour {
	void OnTriggerEnter(Collider other)
	{
        if(other.gameObject.tag == "CoinObject")
        {
            other.rigidbody.useGravity = false;
            
            other.rigidbody.velocity = new Vector3(0,-1,0);
        }
	}
	
	void OnTriggerExit(Collider other){
        if(other.gameObject.tag == "CoinObject")
        {
            other.rigidbody.Sleep();
            other.rigidbody.useGravity = false;
            other.rigidbody.velocity = Vector3.zero;
        }
	}
}
