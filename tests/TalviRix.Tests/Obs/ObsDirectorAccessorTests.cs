/*
 * Runs the push helper as its own process in a fresh temp folder, using a copy of the shipped
 * config.ini whose port is rewritten to a free loopback port, and drives it through
 * ObsDirectorAccessor. The constructor waits for the helper's listening line before it makes the
 * accessor, so no command goes out before the helper is bound. Replies raised by ObsPushChanged
 * queue up in replies, and Expect takes them one per command, in the order sent. Dispose stops the
 * receive thread, ends the helper and deletes the folder.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using TalviRix.Client.Accessors;
using TalviRix.Client.Common;
using Xunit;
using static TalviRix.Framework.ObsDirector.socketModelInfo;
using static TalviRix.Framework.ObsDirector.socketModelInfo.stPushStreamMsg_Push_Req;

namespace TalviRix.Tests.Obs
{
    /// <summary>
    /// The accessor against the push-helper stand-in, started as the program starts it: in its own
    /// folder, with the shipped config.ini, here given a free loopback port.
    /// </summary>
    public class ObsDirectorAccessorTests : IDisposable
    {
        private const string Address = "rtmp://127.0.0.1/live/room1";
        /// <summary>
        /// A new Guid per instance gives each test its own folder, so the config copy and the final
        /// delete never touch another run's files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "obspush-" + Guid.NewGuid().ToString("N"));
        private readonly string ini;
        private readonly Process helper;
        private readonly ObsDirectorAccessor accessor;
        /// <summary>
        /// The event handler adds here and Expect takes with a timeout, so a reply raised off the
        /// test's thread still reaches the assertions.
        /// </summary>
        private readonly BlockingCollection<stPushStreamMsg_Push_Reveice> replies = new BlockingCollection<stPushStreamMsg_Push_Reveice>();

        public ObsDirectorAccessorTests()
        {
            string bin = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ObsPushs", "ObsPush", "bin", "64bit");
            Directory.CreateDirectory(folder);
            ini = Path.Combine(folder, "config.ini");
            File.Copy(Path.Combine(bin, "config.ini"), ini);
            int port;
            // Binding port 0 lets the OS choose a free port; the probe is disposed at once,
            // releasing the port for the helper.
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            // The director settings write the video folder into the same file the port is read from.
            var iniHelper = new ConfigIniHelper();
            Assert.True(iniHelper.WriteIniData("BASIC", "Port", port.ToString(), ini));
            Assert.True(iniHelper.WriteIniData("BASIC", "VideoPath", folder.Replace("\\", "/"), ini));
            Assert.Equal(port.ToString(), iniHelper.ReadIniData("BASIC", "Port", "", ini));

            string exe = Path.Combine(bin, "TalviRixObsPush.exe");
            // Under Mono the exe is started through the mono runtime with its path quoted;
            // otherwise it runs directly with no arguments.
            bool mono = Type.GetType("Mono.Runtime") != null;
            helper = Process.Start(new ProcessStartInfo(mono ? "mono" : exe, mono ? "\"" + exe + "\"" : "")
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
            });
            // ReadLine blocks until the helper prints its first line, which must name the port
            // written above.
            Assert.Contains("listening on 127.0.0.1:" + port, helper.StandardOutput.ReadLine());

            // The accessor is made only after the helper is listening.
            accessor = new ObsDirectorAccessor(ini);
            accessor.ObsPushChanged += (s, e) => replies.Add(e);
        }

        public void Dispose()
        {
            // threadReceive is static, so without this abort a receive thread from one test would
            // live on into the next.
            ObsDirectorAccessor.threadReceive?.Abort();
            if (!helper.HasExited)
                helper.Kill();
            // Waiting for exit before the delete lets the helper release its files in the folder.
            helper.WaitForExit();
            Directory.Delete(folder, true);
        }

        private void Expect(enum_PushStreamCommandID command, enum_ErrorCode state)
        {
            // TryTake returns false after 5000 ms, and the message then names the command that got
            // no reply.
            Assert.True(replies.TryTake(out var reply, 5000), "no reply to " + command);
            Assert.Equal((byte)enum_MessageType.enum_MessageType_Ack, reply.m_PushStreamMsgHeader.m_MessageType);
            Assert.Equal((byte)command, reply.m_PushStreamMsgHeader.m_CommandID);
            Assert.Equal(state, reply.m_State);
        }

        [Fact]
        public void Push_starts_once_the_preview_window_is_set_and_stops()
        {
            accessor.UdpSend(Address, enum_PushStreamCommandID.PUSH_START);
            // Before the preview setup steps below, PUSH_START is refused with ERR_NO_WINDOW, so
            // the test checks both states in this order.
            Expect(enum_PushStreamCommandID.PUSH_START, enum_ErrorCode.ERR_NO_WINDOW);

            accessor.UdpPVWSeetingSend(enum_PushStreamCommandID.PUSH_PVW_SETING);
            Expect(enum_PushStreamCommandID.PUSH_PVW_SETING, enum_ErrorCode.ERR_SUCCESSE);
            accessor.UdpSendPVW(0x2A0B12, 1280, 720, enum_PushStreamCommandID.PUSH_PVW);
            Expect(enum_PushStreamCommandID.PUSH_PVW, enum_ErrorCode.ERR_SUCCESSE);
            accessor.UdpSend("1001", enum_PushStreamCommandID.PUSH_PVW_TRTC);
            Expect(enum_PushStreamCommandID.PUSH_PVW_TRTC, enum_ErrorCode.ERR_SUCCESSE);

            accessor.UdpSend(Address, enum_PushStreamCommandID.PUSH_START);
            Expect(enum_PushStreamCommandID.PUSH_START, enum_ErrorCode.ERR_SUCCESSE);
            accessor.UdpSend(Address, enum_PushStreamCommandID.PUSH_STOP);
            Expect(enum_PushStreamCommandID.PUSH_STOP, enum_ErrorCode.ERR_SUCCESSE);
        }

        [Fact]
        public void A_recording_command_is_acknowledged()
        {
            // The room's LocalRecording and the console's recording send their commands this way.
            accessor.UdpSendRocding(enum_PushStreamCommandID.PUSH_REOCDING_START);
            Expect(enum_PushStreamCommandID.PUSH_REOCDING_START, enum_ErrorCode.ERR_SUCCESSE);
        }
    }
}
