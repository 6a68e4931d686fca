// Stand-in for NGUI's UIDragObject: only its drag effect kinds are used by the game.
using UnityEngine;

public class UIDragObject : MonoBehaviour
{
	public enum DragEffect { None, Momentum, MomentumAndSpring }
}
