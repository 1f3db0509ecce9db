using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using MeldaVex.DapperFramework.Entity;
using RENRILIO.Widgets;
using TalviRix.Client.Accessors;
using Xunit;

namespace TalviRix.Tests.Trtc
{
    /// <summary>
    /// TrtcAccessor on the TRTC stand-in (stubs/ManageLiteAV): configure, enter a room (the enter task
    /// completes through onEnterRoom), local mic and camera on and off, leave; an enter failure reported
    /// by onError. Not run here: onDeviceChange (it queues on a WPF Dispatcher), the render center's
    /// drawing (D3DImageSource and ImageSource are WPF types) and the view models that show the video;
    /// the stand-in produces no frames, volumes or remote users.
    /// </summary>
    public class TrtcAccessorTests
    {
        static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(5), "timed out");
                Thread.Sleep(10);
            }
        }

        [Fact]
        public async Task Enters_the_room_turns_local_mic_and_camera_on_and_off_and_leaves()
        {
            var trtc = new TrtcAccessor();
            trtc.UserEnterLeaveRoom += (s, e) => Task.CompletedTask;
            trtc.StateChanged += (s, e) => Task.CompletedTask;
            trtc.Config("user-sig", 1400000001);

            var enter = trtc.EnterRoomAsync(1001, "u1", CustomMembers.Compere);
            Assert.True(await enter.WithTimeout());
            // The local user joins the member list once the SDK reports the entry.
            WaitFor(() => trtc.MeetMembers.ContainsKey("u1"));
            var me = trtc.MeetMembers["u1"];

            trtc.TurnMic(true);
            trtc.TurnCamera(true);
            Assert.True(trtc.IsMicOn && trtc.IsCameraOn);
            WaitFor(() => me.IsMicOn && me.IsCameraOn);

            trtc.TurnMic(false);
            trtc.TurnCamera(false);
            Assert.False(trtc.IsMicOn || trtc.IsCameraOn);
            WaitFor(() => !me.IsMicOn && !me.IsCameraOn);

            // Leaving with the camera on, then entering again: the camera turns on anew.
            trtc.TurnCamera(true);
            trtc.ExitRoom();
            Assert.Empty(trtc.MeetMembers);
            var again = trtc.EnterRoomAsync(1001, "u1", CustomMembers.Compere);
            // Waited for, not awaited: what follows must not run on the SDK's callback thread.
            Assert.True(again.Wait(5000) && again.Result);
            WaitFor(() => trtc.MeetMembers.ContainsKey("u1"));
            trtc.TurnCamera(true);
            WaitFor(() => trtc.MeetMembers["u1"].IsCameraOn);
            trtc.ExitRoom();
        }

        [Fact]
        public async Task An_enter_failure_reported_by_onError_faults_the_enter_task()
        {
            var trtc = new TrtcAccessor();
            // Not configured: no signature, so the SDK refuses the room.
            var enter = trtc.EnterRoomAsync(1001, "u2", CustomMembers.Compere);
            var ex = await Assert.ThrowsAsync<TxLiteAvException>(() => enter.WithTimeout());
            Assert.Equal(ManageLiteAV.TXLiteAVError.ERR_ROOM_ENTER_FAIL, ex.ErrorCode);
        }
    }

    static class TaskTimeout
    {
        public static async Task<T> WithTimeout<T>(this Task<T> task)
        {
            if (await Task.WhenAny(task, Task.Delay(5000)) != task) throw new TimeoutException();
            return await task;
        }
    }
}
