/*
 * Each pair holds a command name a sender uses and the name its receiver waits for. A
 * WSMessageInfo carrying the first is sent through a JSON round trip, and its Command must come
 * back equal to the second. So the two names in a pair must stand for the same value.
 * GuestModifyName and Page each appear in two pairs, so each of them must equal two receiver
 * names.
 */
using MeldaVex.DapperFramework.Entity;
using Newtonsoft.Json;
using Xunit;

namespace TalviRix.Tests.Framework
{
    public class WsCommandNamesTests
    {
        [Fact]
        public void Commands_sent_under_the_senders_names_arrive_as_the_receivers()
        {
            var pairs = new[]
            {
                (CustomCommand.OffMic, CustomCommand.Microphone_BreakOff), (CustomCommand.OnMic, CustomCommand.Microphone_BreakOn),
                (CustomCommand.CloseMicAll, CustomCommand.Mic_Off), (CustomCommand.OpenMicAll, CustomCommand.Mic_On),
                (CustomCommand.GuestCloseCamera, CustomCommand.Camera_Off), (CustomCommand.GuestOpenCamera, CustomCommand.ControlCameraOn),
                (CustomCommand.GuestModifyName, CustomCommand.Rename), (CustomCommand.GuestModifyName, CustomCommand.CMD_WS_MEETING_RENAME),
                (CustomCommand.RemoveGuest, CustomCommand.Remove_Attendee), (CustomCommand.AssignMaster, CustomCommand.ChangeDirector),
                (CustomCommand.ShutUp, CustomCommand.NoSpeaking), (CustomCommand.声道置顶, CustomCommand.DermeetSelectAttendeeSecretary),
                (CustomCommand.Page, CustomCommand.SocketCommandSendRequest), (CustomCommand.Page, CustomCommand.UpdateLeader),
            };
            foreach (var (sent, awaited) in pairs)
            {
                // The websocket carries WSMessageInfo as JSON, as HttpAccessor.WsSend and its
                // receive handler do.
                var json = JsonConvert.SerializeObject(new WSMessageInfo { Command = sent });
                Assert.Equal(awaited, JsonConvert.DeserializeObject<WSMessageInfo>(json).Command);
            }
        }
    }
}
