/*
 * Checks TImSdkService, the instance from GetInstance, after PointClientAtMe aims the client at
 * the fixture server. InitTImSdk refuses to start while sdkAppID is zero or userSign is empty. A
 * config file given to SetConfigJsonPath before init is the one init reads. A delegate passed for
 * one SDK call stays reachable after a later call overwrites NativeTIm.tIMCommCallbackDelegate.
 * Each test sets the sdkInfo fields it depends on before it calls init.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using TalviRix.Framework.Lib;
using TalviRix.Tests.Server;
using TImSdk;
using Xunit;

namespace TalviRix.Tests.Im
{
    /// <summary>
    /// TImSdkService's own rules, on the native IM SDK stand-in libImSDK.so. Chat between members
    /// is run by the chat and notice room tests, the kicked-offline callback by the account tests.
    /// </summary>
    [Collection(ClientCollection.Name)]
    public class TImSdkServiceTests
    {
        private readonly ServerFixture server;

        public TImSdkServiceTests(ServerFixture server) => this.server = server;

        [Fact]
        public void Init_is_refused_without_sdkAppID_or_userSign_and_then_logs_in()
        {
            server.PointClientAtMe();
            var tim = TImSdkService.GetInstance;
            var info = tim.ConfigSetting.sdkInfo;
            info.sdkAppID = 1400000001;
            // A valid app ID with an empty sign must make init return -1.
            info.userSign = "";
            Assert.Equal(-1, tim.InitTImSdk().Code);
            info.userSign = "sign";
            // The reverse case, a sign with a zero app ID, must also return -1.
            info.sdkAppID = 0;
            Assert.Equal(-1, tim.InitTImSdk().Code);
            info.sdkAppID = 1400000001;
            // With both fields filled, init returns 0, and only then is the login tried.
            Assert.Equal(0, tim.InitTImSdk().Code);
            Assert.Equal(0, tim.Login("im-user", "im-user").Code);
        }

        [Fact]
        public void A_config_path_set_before_init_is_the_one_init_reads()
        {
            server.PointClientAtMe();
            var tim = TImSdkService.GetInstance;
            // Clearing userSign means a successful init can only come from the sign written into
            // the file below.
            tim.ConfigSetting.sdkInfo.userSign = "";
            // A GUID file name keeps this config from colliding with any other file in the temp
            // folder.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            File.WriteAllText(path, "{\"sdkInfo\":{\"sdkAppID\":1400000001,\"userSign\":\"sign\"},\"sdkConfig\":{},\"tIMSetConfig\":{}}");
            try
            {
                tim.SetConfigJsonPath(path);
                Assert.Equal(0, tim.InitTImSdk().Code);
            }
            finally
            {
                // The file is deleted even when the assertion above fails.
                File.Delete(path);
            }
        }

        /// <summary>
        /// The first login answer blocks for up to ten seconds, until Release is set, so it holds
        /// the SDK's answering thread. Any later answer, here the logout's, sets LoggedOut.
        /// </summary>
        private class Logins : ITIMLoginCallabck
        {
            public readonly ManualResetEventSlim Release = new ManualResetEventSlim(), LoggedOut = new ManualResetEventSlim();
            private int count;

            public void OnTIMLoginCallback(uint code, string desc)
            {
                if (++count == 1) Release.Wait(10000); else LoggedOut.Set();
            }
        }

        /// <summary>Quits a group, then makes another call that sets the shared callback; the quit's delegate.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WeakReference QuitThenConfig(TImSdkService tim)
        {
            // The 0 is what the call returns at once. The SDK's answer to it stays queued behind
            // the blocked login answer.
            Assert.Equal(0, tim.TIMGroupQuit("no-such-group").Code);
            // A weak reference lets the collection in the caller free the delegate if nothing but
            // the shared static field had held it.
            var quit = new WeakReference(NativeTIm.tIMCommCallbackDelegate);
            // This call writes its own delegate into the same static field, so the field no longer
            // refers to the quit's delegate.
            Assert.Equal(0, tim.SetTImConfig().Code);
            return quit;
        }

        [Fact]
        public void The_callback_of_a_call_stays_alive_until_the_SDK_answers_after_a_later_call()
        {
            server.PointClientAtMe();
            var tim = TImSdkService.GetInstance;
            tim.ConfigSetting.sdkInfo.sdkAppID = 1400000001;
            tim.ConfigSetting.sdkInfo.userSign = "sign";
            Assert.Equal(0, tim.InitTImSdk().Code);
            var logins = new Logins();
            // Setting the callback makes the first login answer block, as Logins does.
            tim.tIMLoginCallabck = logins;
            try
            {
                // The SDK answers in order on one thread: held in the login's answer, it answers
                // the quit only after the next call and a collection.
                Assert.Equal(0, tim.Login("im-quit", "im-quit").Code);
                var quit = QuitThenConfig(tim);
                GC.Collect();
                GC.WaitForPendingFinalizers();
                // The quit's delegate has survived a full collection while its answer is still
                // pending.
                Assert.True(quit.IsAlive);
                // Releasing the blocked answer lets the SDK deliver the queued answers, ending
                // with the logout's.
                logins.Release.Set();
                Assert.Equal(0, tim.TIMLogout().Code);
                Assert.True(logins.LoggedOut.Wait(10000));
            }
            finally
            {
                // Clearing the callback keeps later logins from blocking in Logins.
                tim.tIMLoginCallabck = null;
            }
        }
    }
}
