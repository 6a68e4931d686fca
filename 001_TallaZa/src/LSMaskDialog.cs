/*
 * Dialog with no behaviour of its own beyond SE9UIDialog.
 */
using UnityEngine;

public class LSMaskDialog : SE9UIDialog
{
    
}
