using UnityEngine;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>The studio framework the windows stand on: a dialog of the game shown and closed through SE9UIManager.</summary>
    [Collection("Engine")]
    public class FrameworkTests
    {
        [Fact]
        public void AGameDialogShownThroughTheManagerOpensAndClosesWithItsCallbacks()
        {
            ManagersTests.NewGame();
            JobsGamesTests.Windows(typeof(LSConfirmDialog));
            // As LSPanelPet shows its error dialog.
            var dialog = SE9UIManager.CreateWindow<LSConfirmDialog>(string.Empty, true);
            dialog.SetDialogType(ConfirmDialogType.Simple);
            dialog.SetMessage("message");
            bool shown = false, closed = false;
            dialog.OnShowFinished += () => shown = true;
            dialog.OnClose += () => closed = true;

            Assert.True(SE9UIManager.ShowWindow(dialog));
            EngineLoop.RunFrames(30);
            Assert.Equal(SE9UIWindowState.Opened, dialog.State);
            Assert.True(dialog.Shown);
            Assert.True(shown);

            // The OK button is a UIButtonMessage.
            dialog.SendMessage("Ok_Click", dialog.okButton);
            EngineLoop.RunFrames(30);
            Assert.True(closed);
            Assert.Equal(SE9UIWindowState.Ready, dialog.State);
            Assert.False(dialog.Shown);
            Assert.Null(SE9UIManager.GetShownWindow<LSConfirmDialog>());
        }
    }
}
