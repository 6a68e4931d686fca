/*
 * Holds references to the completed and unfinished display objects for one clock item.
 */
using UnityEngine;

public class ClockItemParameter : MonoBehaviour
{
	public GameObject completeItem;
	public GameObject unfinished;
}
