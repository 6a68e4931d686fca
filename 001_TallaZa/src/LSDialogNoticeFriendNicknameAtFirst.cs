/*
 * Static helpers that show a simple confirmation dialog titled with LineNotice_Nickname and worded
 * with LineNotice_NamaeDeHyoujiSaremasu, passing the close callback through. ShowDialog uses
 * LSConfirmDialog and returns it so callers can keep a reference; ShowOverlapDialog uses the
 * overlap variant and returns nothing.
 */
using UnityEngine;
using System;

public class LSDialogNoticeFriendNicknameAtFirst
{
  public static LSConfirmDialog ShowDialog(Action OnCloseAction = null)
  {
    var dialog = SE9UIManager.CreateWindow<LSConfirmDialog>( string.Empty);
    dialog.SetTitle(Localization.instance.Get("LineNotice_Nickname"));
    dialog.SetMessage(Localization.instance.Get("LineNotice_NamaeDeHyoujiSaremasu"));
    dialog.SetDialogType(ConfirmDialogType.Simple);
    dialog.OnClose = OnCloseAction;
    dialog.Show( false );

    return dialog;
  }

  public static void ShowOverlapDialog(Action OnCloseAction = null)
  {
	LSConfirmDialogOverlap dialog = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>( string.Empty);

    dialog.SetTitle(Localization.instance.Get("LineNotice_Nickname"));
    dialog.SetMessage(Localization.instance.Get("LineNotice_NamaeDeHyoujiSaremasu"));
    dialog.SetDialogType(ConfirmDialogType.Simple);
    dialog.OnClose = OnCloseAction;
    dialog.Show( false );
  }

}
