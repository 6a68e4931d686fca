/*
 * CharacterSprite subtype that ResidentMove requires; its Start only runs the base Start.
 */
using UnityEngine;

public class ResidentSprite : CharacterSprite
{
    protected override void Start()
    {
        base.Start();
    }
}
