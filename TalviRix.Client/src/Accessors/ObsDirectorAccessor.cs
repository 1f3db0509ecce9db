using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

using TalviRix.Client.Common;

using NLog;

using static TalviRix.Framework.ObsDirector.socketModelInfo;

namespace TalviRix.Client.Accessors
{
    /// <summary>
    /// obs推流助手通信。Talks to the push helper (TalviRixObsPush.exe) over UDP on loopback: each
    /// request is the socketModelInfo header plus a stPushStreamMsg_Push_Req payload, sent to the
    /// port in [BASIC] Port of the helper's config.ini. The helper answers to the sending socket
    /// with an eight-byte stPushStreamMsg_Push_Reveice, raised as ObsPushChanged.
    /// </summary>
    public class ObsDirectorAccessor
    {
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The receive loop of the accessor that started last. It starts with the first send after
        /// it has stopped, so an aborted loop comes back when the director console sends again.
        /// </summary>
        public static Thread threadReceive;

        public event EventHandler<stPushStreamMsg_Push_Reveice> ObsPushChanged;

        private readonly UdpClient udpClient;
        private readonly IPEndPoint helperEndPoint;
        private Thread receiveThread;

        public ObsDirectorAccessor()
            : this(Path.Combine(Environment.CurrentDirectory, @"ObsPushs\ObsPush\bin\64bit\config.ini"))
        {
        }

        public ObsDirectorAccessor(string iniFilePath)
        {
            // Without a config.ini the helper's own default port is used.
            var port = new ConfigIniHelper().ReadIniData("BASIC", "Port", "18801", iniFilePath);
            helperEndPoint = new IPEndPoint(IPAddress.Loopback, int.Parse(port));
            udpClient = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            // A timeout lets the loop return to managed code, so Abort takes effect.
            udpClient.Client.ReceiveTimeout = 500;
        }

        /// <summary>
        /// 发送推流地址或房间号
        /// </summary>
        public void UdpSend(string data, stPushStreamMsg_Push_Req.enum_PushStreamCommandID commandId)
        {
            Send(commandId, new stPushStreamMsg_Push_Req { m_szPushAddress = Encoding.UTF8.GetBytes(data ?? "") });
        }

        /// <summary>
        /// 发送预览窗口
        /// </summary>
        public void UdpSendPVW(int hwnd, int width, int height, stPushStreamMsg_Push_Req.enum_PushStreamCommandID commandId)
        {
            Send(commandId, new stPushStreamMsg_Push_Req { m_uiWindID = (uint)hwnd, m_uiWidth = width, m_uiHeight = height });
        }

        /// <summary>
        /// 发送模板
        /// </summary>
        public void UdpPVWSeetingSend(stPushStreamMsg_Push_Req.enum_PushStreamCommandID commandId)
        {
            Send(commandId, new stPushStreamMsg_Push_Req());
        }

        /// <summary>
        /// 录制开关; the helper records into [BASIC] VideoPath of its config.ini.
        /// </summary>
        public void UdpSendRocding(stPushStreamMsg_Push_Req.enum_PushStreamCommandID commandId)
        {
            Send(commandId, new stPushStreamMsg_Push_Req());
        }

        private void Send(stPushStreamMsg_Push_Req.enum_PushStreamCommandID commandId, stPushStreamMsg_Push_Req req)
        {
            if (receiveThread == null || !receiveThread.IsAlive)
            {
                receiveThread = new Thread(Receive) { IsBackground = true, Name = "ObsDirectorReceive" };
                receiveThread.Start();
                threadReceive = receiveThread;
            }
            var data = Pack(commandId, req);
            try
            {
                udpClient.Send(data, data.Length, helperEndPoint);
            }
            catch (SocketException ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Header, then each length byte and its array, then the window id, width and height
        /// (little-endian). m_Len counts the payload after the header.
        /// </summary>
        private static byte[] Pack(stPushStreamMsg_Push_Req.enum_PushStreamCommandID commandId, stPushStreamMsg_Push_Req req)
        {
            var address = Limit(req.m_szPushAddress);
            var windName = Limit(req.m_szWindName);
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream))
            {
                int payload = 1 + address.Length + 1 + windName.Length + 12;
                writer.Write(new byte[] { 0, 0, (byte)stPushStreamMsg_Push_Req.enum_MessageType.enum_MessageType_Req, (byte)Math.Min(payload, 255), 0, 0, (byte)commandId });
                writer.Write((byte)address.Length);
                writer.Write(address);
                writer.Write((byte)windName.Length);
                writer.Write(windName);
                writer.Write(req.m_uiWindID);
                writer.Write(req.m_uiWidth);
                writer.Write(req.m_uiHeight);
            }
            return stream.ToArray();
        }

        private static byte[] Limit(byte[] data)
        {
            if (data == null)
                return new byte[0];
            if (data.Length <= 255)
                return data;
            var cut = new byte[255];
            Array.Copy(data, cut, cut.Length);
            return cut;
        }

        private void Receive()
        {
            var remote = new IPEndPoint(IPAddress.Any, 0);
            while (true)
            {
                byte[] data;
                try
                {
                    data = udpClient.Receive(ref remote);
                }
                catch (SocketException)
                {
                    // Timeout, or a reset left by a send to a helper that is not running.
                    continue;
                }
                if (data.Length < 8 || data[2] != (byte)stPushStreamMsg_Push_Req.enum_MessageType.enum_MessageType_Ack)
                    continue;
                var reply = new stPushStreamMsg_Push_Reveice
                {
                    m_PushStreamMsgHeader = new stPushStreamMsgHeader
                    {
                        m_CRC = data[0],
                        m_CRC1 = data[1],
                        m_MessageType = data[2],
                        m_Len = data[3],
                        m_DstID = data[4],
                        m_SrcID = data[5],
                        m_CommandID = data[6],
                    },
                    m_State = (stPushStreamMsg_Push_Req.enum_ErrorCode)data[7],
                };
                try
                {
                    ObsPushChanged?.Invoke(this, reply);
                }
                catch (Exception ex) when (!(ex is ThreadAbortException))
                {
                    logger.Error(ex);
                }
            }
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetWindowRect(IntPtr hWnd, ref RECT lpRect);

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }
    }
}
