using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using TImSdk;

namespace TalviRix.Framework.Lib
{
    // Callback types of the native IM SDK. Every string crosses as UTF-8; user_data is handed back
    // as it was given (TImSdkService passes an int mode/module in its place for two of them).

    /// <summary>
    /// 通用回调，json_params 为字符串
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void TIMCommCallback(uint code, [MarshalAs(UnmanagedType.LPUTF8Str)] string desc, [MarshalAs(UnmanagedType.LPUTF8Str)] string json_params, IntPtr user_data);

    /// <summary>
    /// 通用回调，json_params 为指向 UTF-8 字符串的指针
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void TIMValueCallback(uint code, [MarshalAs(UnmanagedType.LPUTF8Str)] string desc, IntPtr json_params, IntPtr user_data);

    /// <summary>
    /// 通用回调，user_data 为调用时传入的 int
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void TIMModuleValueCallback(uint code, [MarshalAs(UnmanagedType.LPUTF8Str)] string desc, IntPtr json_params, int user_data);

    /// <summary>
    /// 事件回调，参数为 JSON 数组
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void TIMJsonArrayCallback(IntPtr json_array, IntPtr user_data);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void TIMConvEventCallback(TIMConvEvent conv_event, IntPtr json_conv_array, IntPtr user_data);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void TIMNetworkStatusListenerCallback(TIMNetworkStatus status, int code, [MarshalAs(UnmanagedType.LPUTF8Str)] string desc, IntPtr user_data);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void TIMKickedOfflineCallback(IntPtr user_data);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void TIMMsgElemUploadProgressCallback(IntPtr json_msg, uint index, uint cur_size, uint total_size, IntPtr user_data);

    /// <summary>
    /// The log text is copied into a new managed string on every call, so each logged line costs an
    /// allocation.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void TIMLogCallback(TIMLogLevel level, [MarshalAs(UnmanagedType.LPUTF8Str)] string log, IntPtr user_data);

    /// <summary>
    /// The native IM SDK's C functions (ImSDK.dll on Windows, libImSDK.so elsewhere). The static
    /// delegate fields keep the callbacks handed to the SDK from being collected while it holds them.
    /// </summary>
    public static class NativeTIm
    {
        /// <summary>
        /// Given without prefix or extension, so the runtime adds the platform's own file name; one
        /// declaration serves Windows and the other platforms.
        /// </summary>
        private const string ImSDK = "ImSDK";

        /// <summary>
        /// Every distinct delegate ever set as tIMCommCallbackDelegate. Entries are never removed,
        /// so the function pointers handed to the SDK for those calls stay valid for the life of
        /// the process.
        /// </summary>
        private static readonly List<TIMCommCallback> commCallbacks = new List<TIMCommCallback>();
        private static TIMCommCallback commCallback;

        /// <summary>
        /// The one-shot callback of the latest call that shares it. Every handler set here keeps one
        /// delegate for good, so a call's answer that arrives after a later call has set another
        /// handler still reaches a live delegate.
        /// </summary>
        public static TIMCommCallback tIMCommCallbackDelegate
        {
            get { return commCallback; }
            set
            {
                // The lock stops two threads that set handlers at once from both missing the same
                // delegate and adding it twice. The getter reads without it.
                lock (commCallbacks)
                {
                    // Delegates compare equal by target and method, so a fresh delegate for an
                    // already kept method reuses the kept instance and the list does not grow.
                    // Setting A, then B, then A again keeps two delegates, and A's first instance
                    // becomes current.
                    commCallback = commCallbacks.Find(kept => kept.Equals(value));
                    if (commCallback == null)
                        commCallbacks.Add(commCallback = value);
                }
            }
        }

        /// <summary>
        /// Each of these holds only its latest delegate. It must not get a different one while a
        /// call that was handed the previous one can still answer, or that delegate may be
        /// collected before the SDK calls it.
        /// </summary>
        public static TIMCommCallback onTIMLoginCallbackDelegate;
        public static TIMCommCallback onTIMFriendshipModifyFriendProfileCallBackDelegate;

        public static TIMValueCallback onTIMConvGetLocalConvListCallBackDelegate;
        public static TIMValueCallback onTIMSendTIMMsgReportReadedDelegate;
        public static TIMValueCallback onTIMMsgGetMsgListCallbackDelegate;
        public static TIMValueCallback onTIMFriendshipGetFriendProfileListCallBackDelegate;
        public static TIMValueCallback onTIMFriendshipGetPendencyListCallBackDelegate;
        public static TIMValueCallback onTIMFriendshipAddFriendCallBackDelegate;
        public static TIMValueCallback onTIMProfileModifySelfUserProfileCallBackDelegate;
        public static TIMValueCallback onTIMMsgDownloadElemToPathCallbackDelegate;

        /// <summary>
        /// user_data is an int here, matching the int that TIMMsgSendNewMsg and
        /// TIMProfileGetUserProfileList take, so the value given at the call comes back in the
        /// callback.
        /// </summary>
        public static TIMModuleValueCallback onTIMMsgSendNewMsgCallBackDelegate;
        public static TIMModuleValueCallback onTIMProfileGetUserProfileListCallBackDelegate;

        /// <summary>
        /// A listener field must keep the delegate last registered with the SDK for as long as that
        /// registration stands. Assigning another without registering it again leaves the
        /// registered one collectable.
        /// </summary>
        public static TIMJsonArrayCallback tIMRecvNewMsgCallbackDelegate;
        public static TIMJsonArrayCallback tIMRemoveRecvNewMsgCallbackDelegate;
        public static TIMJsonArrayCallback tIMMsgReadedReceiptCallbackDelegate;
        public static TIMJsonArrayCallback tIMMsgRevokeCallbackDelegate;
        public static TIMJsonArrayCallback tIMGroupTipsEventCallbackDelegate;
        public static TIMJsonArrayCallback tIMUserSigExpiredCallbackDelegate;
        public static TIMJsonArrayCallback tIMOnAddFriendCallbackDelegate;
        public static TIMJsonArrayCallback tIMOnDeleteFriendCallbackDelegate;
        public static TIMJsonArrayCallback tIMUpdateFriendProfileCallbackDelegate;
        public static TIMJsonArrayCallback tIMFriendAddRequestCallbackDelegate;
        public static TIMJsonArrayCallback tIMMsgUpdateCallbackDelegate;

        /// <summary>
        /// Like the array listeners above, each of these must outlive its registration.
        /// </summary>
        public static TIMConvEventCallback tIMConvEventCallbackDelegate;
        public static TIMNetworkStatusListenerCallback tIMNetworkStatusListenerCallbackDelegate;
        public static TIMKickedOfflineCallback tIMKickedOfflineCallbackDelegate;
        public static TIMMsgElemUploadProgressCallback tIMMsgElemUploadProgressCallbackDelegate;
        public static TIMLogCallback tIMLogCallbackDelegate;

        // 初始化
        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIMInit(long sdk_app_id, [MarshalAs(UnmanagedType.LPUTF8Str)] string json_sdk_config);

        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIMUninit();

        /// <summary>
        /// Returns IntPtr rather than string because a string return would make the marshaller free
        /// the returned pointer with CoTaskMemFree.
        /// </summary>
        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr TIMGetSDKVersion();

        /// <summary>
        /// The marshaller keeps a delegate argument alive only for the call itself. The SDK answers
        /// later, so the delegate passed here and in the calls below must also be held in one of
        /// the static fields.
        /// </summary>
        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIMSetConfig([MarshalAs(UnmanagedType.LPUTF8Str)] string json_config, TIMCommCallback cb, IntPtr user_data);

        // 登录
        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIMLogin([MarshalAs(UnmanagedType.LPUTF8Str)] string user_id, [MarshalAs(UnmanagedType.LPUTF8Str)] string user_sig, TIMCommCallback cb, IntPtr user_data);

        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIMLogout(TIMCommCallback cb, IntPtr user_data);

        // 会话
        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIMConvCreate([MarshalAs(UnmanagedType.LPUTF8Str)] string conv_id, TIMConvType conv_type, TIMCommCallback cb, IntPtr user_data);

        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIMConvDelete([MarshalAs(UnmanagedType.LPUTF8Str)] string conv_id, TIMConvType conv_type, TIMCommCallback cb, IntPtr user_data);

        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIMConvGetConvList(TIMValueCallback cb, IntPtr user_data);

        // 消息
        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIMMsgReportReaded([MarshalAs(UnmanagedType.LPUTF8Str)] string conv_id, TIMConvType conv_type, [MarshalAs(UnmanagedType.LPUTF8Str)] string json_msg_param, TIMValueCallback cb, IntPtr user_data);

        /// <summary>
        /// A byte[] is passed as a pointer to its first element, pinned for the call only, and no
        /// terminator is added. As with every byte[] parameter here, the caller supplies UTF-8
        /// bytes that end in a zero.
        /// </summary>
        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIMMsgGetMsgList([MarshalAs(UnmanagedType.LPUTF8Str)] string conv_id, TIMConvType conv_type, byte[] json_get_msg_param, TIMValueCallback cb, IntPtr user_data);

        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIMMsgSendNewMsg([MarshalAs(UnmanagedType.LPUTF8Str)] string conv_id, TIMConvType conv_type, byte[] json_msg_param, TIMModuleValueCallback cb, int user_data);

        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIMMsgDownloadElemToPath(byte[] json_download_elem_param, byte[] path, TIMValueCallback cb, IntPtr user_data);

        // 群组
        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIMGroupJoin([MarshalAs(UnmanagedType.LPUTF8Str)] string group_id, [MarshalAs(UnmanagedType.LPUTF8Str)] string hello_msg, TIMCommCallback cb, IntPtr user_data);

        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIMGroupQuit([MarshalAs(UnmanagedType.LPUTF8Str)] string group_id, TIMCommCallback cb, IntPtr user_data);

        // 资料
        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIMProfileGetUserProfileList(byte[] json_get_user_profile_list_param, TIMModuleValueCallback cb, int user_data);

        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIMProfileModifySelfUserProfile([MarshalAs(UnmanagedType.LPUTF8Str)] string json_modify_self_user_profile_param, TIMValueCallback cb, IntPtr user_data);

        // 关系链
        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIMFriendshipGetFriendProfileList(TIMValueCallback cb, IntPtr user_data);

        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIMFriendshipModifyFriendProfile(byte[] json_modify_friend_info_param, TIMCommCallback cb, IntPtr user_data);

        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIMFriendshipGetPendencyList(byte[] json_get_pendency_list_param, TIMValueCallback cb, IntPtr user_data);

        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIMFriendshipAddFriend(byte[] json_add_friend_param, TIMValueCallback cb, IntPtr user_data);

        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIMFriendshipHandleFriendAddRequest(byte[] json_handle_friend_add_param, TIMCommCallback cb, IntPtr user_data);

        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern int TIMFriendshipDeleteFriend(byte[] json_delete_friend_param, TIMCommCallback cb, IntPtr user_data);

        // 监听
        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern void TIMAddRecvNewMsgCallback(TIMJsonArrayCallback cb, IntPtr user_data);

        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern void TIMSetMsgReadedReceiptCallback(TIMJsonArrayCallback cb, IntPtr user_data);

        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern void TIMSetMsgRevokeCallback(TIMJsonArrayCallback cb, IntPtr user_data);

        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern void TIMSetMsgElemUploadProgressCallback(TIMMsgElemUploadProgressCallback cb, IntPtr user_data);

        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern void TIMSetGroupTipsEventCallback(TIMJsonArrayCallback cb, IntPtr user_data);

        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern void TIMSetConvEventCallback(TIMConvEventCallback cb, IntPtr user_data);

        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern void TIMSetNetworkStatusListenerCallback(TIMNetworkStatusListenerCallback cb, IntPtr user_data);

        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern void TIMSetKickedOfflineCallback(TIMKickedOfflineCallback cb, IntPtr user_data);

        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern void TIMSetUserSigExpiredCallback(TIMJsonArrayCallback cb, IntPtr user_data);

        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern void TIMSetOnAddFriendCallback(TIMJsonArrayCallback cb, IntPtr user_data);

        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern void TIMSetOnDeleteFriendCallback(TIMJsonArrayCallback cb, IntPtr user_data);

        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern void TIMSetUpdateFriendProfileCallback(TIMJsonArrayCallback cb, IntPtr user_data);

        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern void TIMSetFriendAddRequestCallback(TIMJsonArrayCallback cb, IntPtr user_data);

        [DllImport(ImSDK, CallingConvention = CallingConvention.Cdecl)]
        public static extern void TIMSetMsgUpdateCallback(TIMJsonArrayCallback cb, IntPtr user_data);
    }
}
