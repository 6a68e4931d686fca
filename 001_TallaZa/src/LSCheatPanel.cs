/*
 * Declares an empty MonoBehaviour component with no members of its own.
 */
using MiniJSON; 
using UnityEngine;
using TallaZa.Data;



public class LSCheatPanel : MonoBehaviour
{
}
