// Stand-in for NGUI's NGUIDebug: on-screen debug lines become log lines (nothing is drawn).
using UnityEngine;

public class NGUIDebug : MonoBehaviour
{
	static public void Log(string text)
	{
		Debug.Log(text);
	}
}
