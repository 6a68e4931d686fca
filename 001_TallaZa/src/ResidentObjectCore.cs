/*
 * Empty CharacterObjectCore subtype that ResidentMove requires on resident objects.
 */
using UnityEngine;

public class ResidentObjectCore : CharacterObjectCore
{
}
