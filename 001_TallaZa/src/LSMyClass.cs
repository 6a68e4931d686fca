/*
 * Declares an empty class that has no members and no behaviour.
 */
using UnityEngine;

public class LSMyClass
{

}
