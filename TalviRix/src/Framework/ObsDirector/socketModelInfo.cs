/*
 * Declares the byte layouts of push-stream control messages along with the enums whose byte values
 * fill them. A message starts with the seven-byte header, whose m_MessageType says whether it is a
 * request or an answer and whose m_CommandID picks the operation. An answer, read as
 * stPushStreamMsg_Push_Reveice, adds one state byte holding an error code. The enums give later
 * names to existing members, so both names map to the same byte on the wire.
 */
using System.Runtime.InteropServices;

namespace TalviRix.Framework.ObsDirector
{
    public class socketModelInfo
    {
        /// <summary>
        /// The outer class only groups the nested types and holds no state.
        /// </summary>
        public socketModelInfo()
        {
        }

        /// <summary>
        /// Sequential layout with Pack = 1 places the fields in declared order with no padding, so
        /// this header is exactly 7 bytes. Reordering the fields changes the wire layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct stPushStreamMsgHeader
        {
            public byte m_CRC;                                                //CRC校验字节默认填0
            public byte m_CRC1;                                               //CRC校验字节默认填0
            public byte m_MessageType;                                        //消息类型
            /// <summary>
            /// One byte, so the length can be at most 255.
            /// </summary>
            public byte m_Len;                                                //命令长度
            public byte m_DstID;                                              //目标应用进程标识 默认填0
            public byte m_SrcID;                                              //源别用进程标识 默认填0
            public byte m_CommandID;                                          //App各模块命令ID
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct stPushStreamMsg_Push_Req
        {
            /// <summary>
            /// Each array is preceded by a byte giving its length, which caps the address and the
            /// window name at 255 bytes each.
            /// </summary>
            public byte m_PushAddressLen;                                         //推流地址字节长度
            public byte[] m_szPushAddress;                                        //推流地址数据
            public byte m_WindNameLen;                                            //直播窗口名称字节长度
            public byte[] m_szWindName;                                           //直播窗口名称数据
            public uint m_uiWindID;                                               //直播窗口ID
            public int m_uiWidth;                                                 //推流窗口显示宽度
            public int m_uiHeight;                                                //推流窗口显示高度
            /// <summary>
            /// Members without explicit values count up from 0: Unkown 0, Suceed 1, PushWindNotExit
            /// 2, InvalidURL 3, ConnectToServerFaild 4, InvalidStream 5, ERR_BIND_WINDOW 6.
            /// Inserting a member earlier in the list would shift every later code.
            /// </summary>
            public enum enum_ErrorCode : byte
            {
                enum_ErrorCode_Unkown,                                           //未知错误
                enum_ErrorCode_Suceed,                                           //成功
                enum_ErrorCode_PushWindNotExit,                                  //推流窗口不存在
                enum_ErrorCode_InvalidURL,                                       //无效地址
                enum_ErrorCode_ConnectToServerFaild,                             //连接服务器失败
                enum_ErrorCode_InvalidStream,                                    //无效视频流
                ERR_BIND_WINDOW,                                                 //绑定预览窗口失败，客户端重发预览窗口
                // Names the client uses for the codes above; the wire values stay.
                ERR_SUCCESSE = enum_ErrorCode_Suceed,
                ERR_NO_WINDOW = enum_ErrorCode_PushWindNotExit,
                ERR_INVALID_URL = enum_ErrorCode_InvalidURL,
                ERR_CREATE_SERVER_FAIL = enum_ErrorCode_ConnectToServerFaild,
                ERR_INVALID_STREAM = enum_ErrorCode_InvalidStream,
            }

            /// <summary>
            /// These values go into the header's m_MessageType byte.
            /// </summary>
            public enum enum_MessageType : byte
            {
                enum_MessageType_Req = 0,                                        //请求消息
                enum_MessageType_Ack = 1,                                        //应答消息
            }

            /// <summary>
            /// Commands count from 0 in declared order: Sate 0, Push 1, StopPush 2 and so on up to
            /// PUSH_PVW_TRTC 11. Because the aliases below take explicit values, adding an alias
            /// moves no existing number, while adding a member above PUSH_PVW_TRTC does.
            /// </summary>
            public enum enum_PushStreamCommandID : byte
            {
                enum_PushStreamCommandID_Sate,                                   //状态恢复
                enum_PushStreamCommandID_Push,                                   //推流消息
                enum_PushStreamCommandID_StopPush,                               //停止推流
                enum_PushStreamCommandID_SetPushAddress,                         //设置推流地址
                enum_PushStreamCommandID_SetPushWinName,                         //设置推流窗口名称
                enum_PushStreamCommandID_SetPreWinID,                            //设置预览窗口ID
                enum_PushStreamCommandID_AnimationID,                            //动画ID
                enum_PushStreamCommandID_RecCurrVideo,                           //录制本路视频
                enum_PushStreamCommandID_StopRecVideo,                           //停止录制视频
                enum_PushStreamCommandID_RecScreenVideo,                         //录制屏幕
                enum_PushStreamCommandID_StopRecScreenVideo,                     //停止录制屏幕
                PUSH_PVW_TRTC,                                                   //发送会议房间号
                // Names the client uses for the commands above; the wire values stay.
                PUSH_START = enum_PushStreamCommandID_Push,
                PUSH_STOP = enum_PushStreamCommandID_StopPush,
                SET_ADD_PUSH_STREAM = enum_PushStreamCommandID_SetPushAddress,
                PUSH_PVW_SETING = enum_PushStreamCommandID_SetPushWinName,
                PUSH_PVW = enum_PushStreamCommandID_SetPreWinID,
                PUSH_REOCDING_START = enum_PushStreamCommandID_RecCurrVideo,
                PUSH_REOCDING_STOP = enum_PushStreamCommandID_StopRecVideo,
                PushStreamCommandID_StartRecording = enum_PushStreamCommandID_RecScreenVideo,
                PushStreamCommandID_StopRecording = enum_PushStreamCommandID_StopRecScreenVideo,
            }
        }
        /// <summary>
        /// Header followed by one state byte. enum_ErrorCode is byte-based, so with Pack = 1 this
        /// answer is 8 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct stPushStreamMsg_Push_Reveice
        {
            public stPushStreamMsgHeader m_PushStreamMsgHeader;
            /// <summary>
            /// A value of 1 means success (Suceed, also named ERR_SUCCESSE) and 0 means unknown. A
            /// byte outside 0–6 is still stored, as an unnamed enum value.
            /// </summary>
            public stPushStreamMsg_Push_Req.enum_ErrorCode m_State;
        }
    }
}
