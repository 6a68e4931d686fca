/*
 * Holds the largest size, 170 by 170, for a sprite image in this dialog.
 */
using UnityEngine;

public static class HarapekoDialogConstant
{
    public static readonly Vector2 spriteImageMaxSize = new Vector2(170.0f, 170.0f);
}
