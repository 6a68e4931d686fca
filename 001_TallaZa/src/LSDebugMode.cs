using DeviceKit;
using MiniJSON; 
using TallaZa.DataStore;
using UnityEngine;
using TallaZa.Data;
using TallaZa.Data.DataStore;

/// <summary>
/// Has no members; adding it to a GameObject does nothing.
/// </summary>
public class LSDebugMode : MonoBehaviour
{
}
