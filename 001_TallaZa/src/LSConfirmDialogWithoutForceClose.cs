/*
 * Adds nothing to LSConfirmDialog and behaves exactly like its base.
 */
using UnityEngine;

public class LSConfirmDialogWithoutForceClose : LSConfirmDialog
{
}
