// Stand-in for the OBS-based push helper TalviRixObsPush.exe: a plain host program that listens
// for socketModelInfo requests on UDP 127.0.0.1:[BASIC] Port of config.ini in its working folder
// and answers each one with an acknowledgement and the protocol's error code. It keeps the push
// address and the preview window it was given, but captures, records and pushes nothing.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

using TalviRix.Client.Common;

using static TalviRix.Framework.ObsDirector.socketModelInfo;
using static TalviRix.Framework.ObsDirector.socketModelInfo.stPushStreamMsg_Push_Req;

namespace TalviRix.ObsPush
{
    internal class Program
    {
        private string pushAddress = "";
        private uint previewWindow;

        private static void Main()
        {
            string ini = Path.Combine(Environment.CurrentDirectory, "config.ini");
            int port = int.Parse(new ConfigIniHelper().ReadIniData("BASIC", "Port", "18801", ini));
            var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            Console.WriteLine("TalviRixObsPush listening on 127.0.0.1:" + port);
            var program = new Program();
            var remote = new IPEndPoint(IPAddress.Any, 0);
            while (true)
            {
                try
                {
                    byte[] data = udp.Receive(ref remote);
                    if (data.Length < 7 || data[2] != (byte)enum_MessageType.enum_MessageType_Req)
                        continue;
                    var state = program.Handle(data);
                    Console.WriteLine("command " + data[6] + " -> " + state);
                    Console.Out.Flush();
                    udp.Send(new byte[] { 0, 0, (byte)enum_MessageType.enum_MessageType_Ack, 1, 0, 0, data[6], (byte)state }, 8, remote);
                }
                catch (SocketException)
                {
                    // A reset left by a reply to a client that has gone.
                }
            }
        }

        private enum_ErrorCode Handle(byte[] data)
        {
            stPushStreamMsg_Push_Req req;
            try
            {
                req = Parse(data);
            }
            catch (EndOfStreamException)
            {
                return enum_ErrorCode.enum_ErrorCode_Unkown;
            }
            string address = Encoding.UTF8.GetString(req.m_szPushAddress);
            switch ((enum_PushStreamCommandID)data[6])
            {
                case enum_PushStreamCommandID.enum_PushStreamCommandID_Sate:
                    return enum_ErrorCode.enum_ErrorCode_Suceed;
                case enum_PushStreamCommandID.enum_PushStreamCommandID_Push:
                    if (address.Length > 0)
                        pushAddress = address;
                    if (!IsPushUrl(pushAddress))
                        return enum_ErrorCode.enum_ErrorCode_InvalidURL;
                    if (previewWindow == 0)
                        return enum_ErrorCode.enum_ErrorCode_PushWindNotExit;
                    return enum_ErrorCode.enum_ErrorCode_Suceed;
                case enum_PushStreamCommandID.enum_PushStreamCommandID_StopPush:
                    return enum_ErrorCode.enum_ErrorCode_Suceed;
                case enum_PushStreamCommandID.enum_PushStreamCommandID_SetPushAddress:
                    if (!IsPushUrl(address))
                        return enum_ErrorCode.enum_ErrorCode_InvalidURL;
                    pushAddress = address;
                    return enum_ErrorCode.enum_ErrorCode_Suceed;
                case enum_PushStreamCommandID.enum_PushStreamCommandID_SetPreWinID:
                    if (req.m_uiWindID == 0)
                        return enum_ErrorCode.enum_ErrorCode_PushWindNotExit;
                    previewWindow = req.m_uiWindID;
                    return enum_ErrorCode.enum_ErrorCode_Suceed;
                case enum_PushStreamCommandID.enum_PushStreamCommandID_SetPushWinName:
                case enum_PushStreamCommandID.enum_PushStreamCommandID_AnimationID:
                case enum_PushStreamCommandID.enum_PushStreamCommandID_RecCurrVideo:
                case enum_PushStreamCommandID.enum_PushStreamCommandID_StopRecVideo:
                case enum_PushStreamCommandID.enum_PushStreamCommandID_RecScreenVideo:
                case enum_PushStreamCommandID.enum_PushStreamCommandID_StopRecScreenVideo:
                case enum_PushStreamCommandID.PUSH_PVW_TRTC:
                    return enum_ErrorCode.enum_ErrorCode_Suceed;
                default:
                    return enum_ErrorCode.enum_ErrorCode_Unkown;
            }
        }

        private static bool IsPushUrl(string address)
        {
            return Uri.TryCreate(address, UriKind.Absolute, out Uri uri) && (uri.Scheme == "rtmp" || uri.Scheme == "rtmps");
        }

        /// <summary>
        /// The payload after the seven-byte header: each length byte and its array, then the
        /// window id, width and height (little-endian).
        /// </summary>
        private static stPushStreamMsg_Push_Req Parse(byte[] data)
        {
            using (var reader = new BinaryReader(new MemoryStream(data, 7, data.Length - 7)))
            {
                var req = new stPushStreamMsg_Push_Req();
                req.m_PushAddressLen = reader.ReadByte();
                req.m_szPushAddress = ReadExactly(reader, req.m_PushAddressLen);
                req.m_WindNameLen = reader.ReadByte();
                req.m_szWindName = ReadExactly(reader, req.m_WindNameLen);
                req.m_uiWindID = reader.ReadUInt32();
                req.m_uiWidth = reader.ReadInt32();
                req.m_uiHeight = reader.ReadInt32();
                return req;
            }
        }

        private static byte[] ReadExactly(BinaryReader reader, int count)
        {
            var bytes = reader.ReadBytes(count);
            if (bytes.Length != count)
                throw new EndOfStreamException();
            return bytes;
        }
    }
}
