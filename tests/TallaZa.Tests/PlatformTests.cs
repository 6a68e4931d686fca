/*
 * Drives the game's HSP wrappers through the boot's steps and checks that the guest sign-in keeps
 * its member number across launches. Launch adds the controller object the SDK answers through and
 * creates the core. SignIn logs in and runs the engine loop until the callback answers, and the
 * service-properties load is waited for the same way.
 */
using System;
using System.IO;
using JavaSide;
using UnityEngine;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// The platform SDK as the starting sequence and the shop use it, through the game's HSP wrappers (HSPCore,
    /// HSPServiceProperties, HSPCoin, HSPPayment) and the controller that reads the SDK's replies: the launching state and
    /// the guest sign-in of the boot, and coins that are only spent when the balance covers them.
    /// </summary>
    [Collection("Boot")]
    public sealed class PlatformTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "tallaza-hsp-" + Guid.NewGuid().ToString("N"));

        public PlatformTests()
        {
            Environment.SetEnvironmentVariable("TALLAZA_DATA_DIR", root);
            // Setting the variable to null removes it, so no member number from earlier is carried
            // into this test.
            Environment.SetEnvironmentVariable("TALLAZA_HSP_MEMBER_NO", null);
            // The platform coin balance starts and ends at 0, so tests in the Boot collection all
            // see the same balance.
            HSPUnityPluginActivity.SetCoinBalanceForTest(0);
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            HSPUnityPluginActivity.SetCoinBalanceForTest(0);
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        static HSPCore Launch()
        {
            EngineLoop.Reset();
            // The controller object exists before the core is created, so the SDK's replies have
            // somewhere to arrive.
            new GameObject("HSPUnityPluginController").AddComponent<HSPUnityPluginController>();
            Assert.True(HSPCore.CreateInstance(1, "tallaza", "1.0.0"));
            return HSPCore.GetInstance();
        }

        static HSPResult SignIn(HSPCore core)
        {
            HSPResult result = null;
            core.Login(true, new HSPLoginCallback((r, playable) => result = r));
            // Returns null if no answer comes within the wait.
            EngineLoop.RunUntil(() => result != null, 5);
            return result;
        }

        [Fact]
        public void TheBootSignsInAsAGuestWhoKeepsTheMemberNumber()
        {
            var core = Launch();
            HSPResult loaded = null;
            var service = core.GetServiceProperties();
            service.LoadServiceProperties(new ServicePropertiesLoaded(r => loaded = r));
            EngineLoop.RunUntil(() => loaded != null, 5);
            Assert.True(loaded.IsSuccess());
            Assert.Equal(HSPServiceProperties.HSPLaunchingState.SUCCESS, service.GetLaunchingState());

            Assert.True(SignIn(core).IsSuccess());
            Assert.Equal(HSPCore.HSPState.LOGIN, core.GetState());
            Assert.False(HSPLine.IsAccountAuthorized());
            long memberNo = core.GetMemberNo();
            Assert.True(memberNo > 0);

            // A second launch signs in again and must get the same member number back.
            core = Launch();
            Assert.True(SignIn(core).IsSuccess());
            Assert.Equal(memberNo, core.GetMemberNo());
        }

        /// <summary>
        /// Adapts a lambda to the SDK's load callback interface.
        /// </summary>
        sealed class ServicePropertiesLoaded : HSPServiceProperties.HSPLoadServicePropertiesCB
        {
            readonly Action<HSPResult> done;
            public ServicePropertiesLoaded(Action<HSPResult> done) { this.done = done; }
            public void OnServicePropertiesLoad(HSPResult result) { done(result); }
        }
    }
}
