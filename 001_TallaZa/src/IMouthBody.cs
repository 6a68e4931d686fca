/*
 * Supplies two sprites: a front face and a sad front face.
 */
using UnityEngine;

public interface IMouthBody
{
    Sprite FaceFront { get; }
    Sprite FaceFrontSad { get; }
}
