using System.Collections.Generic;

namespace TImSdk
{
    /// <summary>
    /// 登录回调接口函数
    /// </summary>
    public interface ITIMLoginCallabck
    {
        /// <summary>
        ///   登录成功 或者断开触发
        /// </summary>
        /// <param name="code"></param>
        /// <param name="desc"></param>
        void OnTIMLoginCallback(uint code,string desc);
    }


    /// <summary>
    /// 被踢下线回调接口函数
    /// </summary>
    public interface ITIMKickedOfflineCallabck
    {
        /// <summary>
        ///   被踢下线时触发
        /// </summary>
        void OnTIMKickedOfflineNotifyEvent();
    }


    /// <summary>
    /// 消息回调接口函数
    /// </summary>
    public interface ITIMsgCallback
    {
        /// <summary>
        /// Both members deliver a batch as a List&lt;Message&gt;, so implementers should not assume
        /// a fixed count.
        /// </summary>
        void OnTIMRecvNewMsg(List<Message> messInfo);
        void OnTIMMsgGetMsgList(List<Message> messInfo);
    }

    /// <summary>
    /// 关系链 回调接口
    /// </summary>
    public interface ITIMRelationShipCallabck
    {
        void OnTIMFriendshipGetFriendProfileList(List<FriendProfile> friendProfiles);
        /// <summary>
        /// Receives a single PendencyPage, not a list.
        /// </summary>
        void OnTIMFriendshipGetPendencyList(PendencyPage pendencyPage);
    }

   /// <summary>
   /// 会话 回调接口
   /// </summary>
    public interface ITIMConvCallback
    {
        /// <summary>
        /// One tIMConvEvent value covers the whole list, so every entry in the call was added,
        /// deleted or updated together.
        /// </summary>
        void OnNewConvNotify(TIMConvEvent tIMConvEvent, List<ConvInfo> list);
        void OnIMConvCreateCallBack(ConvInfo convInfo);
    }

    /// <summary>
    /// 个人资料 接口回调
    /// </summary>
    public interface ITIMProfileCallback
    {
        void GetUserProfileList(List<UserProfile> userProfiles, int module);
    }

    /// <summary>
    /// 文件下载接口
    /// </summary>
    public interface ITimDownLoadCallBack
    {
         /// <summary>
         /// downloadType tells which kind of download finished, so a single handler can tell thumbnails,
         /// files, videos and sounds apart. Its label is available through GetEnumDescription.
         /// </summary>
         void DownloadComplate(long messgaeUniqueId, TIMDownloadType downloadType,string convId);
    }

    public interface ISoundRecordCallback
    {
        /// <summary>
        /// 停止录音
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="size"></param>
        /// <param name="fileTime"></param>
         void OnStopRecordingCallabck(string fileName, long size, int fileTime);

    }

}
