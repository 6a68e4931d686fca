using UnityEngine;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>The studio framework the windows stand on: a dialog of the game shown and closed through SE9UIManager; a progress bar;
    /// a request retried until it succeeds or is cancelled.</summary>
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

        [Fact]
        public void AProgressBarsArrowMovesFromWhereItFirstStoodByTheFilledWidth()
        {
            EngineLoop.Reset();
            // A bar 200 wide whose arrow stands at x -50, set up while inactive as a prefab's fields are.
            var holder = new GameObject("ProgressBar");
            holder.SetActive(false);
            var bar = holder.AddComponent<ProgressBar>();
            bar.foreground = new GameObject("Foreground").transform;
            bar.foreground.gameObject.AddComponent<UISprite>();
            bar.foreground.localScale = new Vector3(200f, 10f, 1f);
            bar.valueArrow = new GameObject("Arrow").transform;
            bar.valueArrow.localPosition = new Vector3(-50f, 3f, 0f);
            holder.SetActive(true);

            bar.progressPercentage = 50f;
            Assert.Equal(100f, bar.foreground.localScale.x);
            Assert.Equal(new Vector3(50f, 3f, 0f), bar.valueArrow.localPosition);
        }

        /// <summary>A request the server first answers with an error to retry, then with one that cancels it.</summary>
        sealed class CancelledOnItsRetry : RetriableRequestAction
        {
            int sent;
            public int CancelledCount;

            public CancelledOnItsRetry() : base(retriable_request_actions_type.ReceivePresent) { }

            protected override EVVEVEX.Promise.IPromise SendRequest()
            {
                return EVVEVEX.Promise.Promise.Reject(sent++ == 0 ? (object)new RetriableRequestErrorToRetry() : new RetriableRequestCancelledError());
            }

            protected override void OnCancelled() { CancelledCount++; }
        }

        [Fact]
        public void ARequestCancelledOnItsRetryIsCancelledOnce()
        {
            EngineLoop.Reset();
            var game = new TallaZa.Data.GameContext();
            game.RetriableRequestActions = new RetriableRequestActionSet(game);
            var request = new CancelledOnItsRetry();
            game.RetriableRequestActions.Add(request);
            int cancelledEvents = 0;
            request.Cancelled += _ => cancelledEvents++;
            object error = null;

            request.Execute(false).Catch(e => error = e);
            EngineLoop.RunUntil(() => error != null, 300);

            Assert.IsType<RetriableRequestCancelledError>(error);
            Assert.Equal(1, request.CancelledCount);
            Assert.Equal(1, cancelledEvents);
            Assert.False(game.RetriableRequestActions.Contains(request));
        }
    }
}
