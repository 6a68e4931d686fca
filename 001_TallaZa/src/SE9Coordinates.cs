/*
 * A MonoBehaviour with no members, so attaching it adds no behaviour.
 */
using UnityEngine;

public class SE9Coordinates : MonoBehaviour
{

}
