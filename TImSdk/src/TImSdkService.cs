/*
 * Wraps a native IM library behind a lazily created shared instance. Each request method turns its
 * arguments into JSON, often as UTF-8 bytes, and calls a NativeTIm function. It then turns the
 * returned int into a DoTIMResult whose text comes from the TIMResult enum. The outcome of the
 * request arrives later on a callback. InitCallbackDelegate stores every handler in a static
 * NativeTIm field, and AddListenerCallback registers the event handlers, so both run only after
 * the native init succeeds. Handlers decode UTF-8 from native pointers, deserialize it and pass it
 * to the app's callback interfaces or to an EventServer.
 */
using TalviRix.Framework.Interface;
using TalviRix.Framework.Lib;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using TImSdk.Util;

namespace TImSdk
{
    /// <summary>
    /// The constructor is public, so GetInstance is not the only way to get an instance. Every
    /// instance writes the same static NativeTIm delegate fields, so the last instance to
    /// initialise is the one whose handlers the native side calls.
    /// </summary>
    public class TImSdkService
    {

        /// <summary>
        /// 日志
        /// </summary>
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 单例
        /// </summary>
        private static TImSdkService mInstance;


        /// <summary>
        /// 配置文件
        /// 第一次初始化TimSdk时，来获取sdkAppId和userId
        /// </summary>
        public ConfigSetting ConfigSetting { get; set; }

        //回调事件
        public ITIMKickedOfflineCallabck tIMKickedOfflineCallabck { get; set; }

        /// <summary>
        /// Receives successful conversation creations and new-conversation events. While it is
        /// null, those events are still parsed and then dropped.
        /// </summary>
        public ITIMConvCallback tIMConvCallback { get; set; }

        /// <summary>
        /// Receives history lists from TIMMsgGetMsgList and incoming batches. It also receives each
        /// successfully sent message, wrapped as a one-item list.
        /// </summary>
        public ITIMsgCallback tIMsgCallback { get; set; }

        /// <summary>
        /// Only code and desc reach it. TIMLogout passes the same native delegate as Login, so
        /// logout results arrive here too.
        /// </summary>
        public ITIMLoginCallabck tIMLoginCallabck { get; set; }

        /// <summary>
        /// Gets friend profile lists and pendency pages. It hears only of successful results that
        /// deserialize to a non-null value.
        /// </summary>
        public ITIMRelationShipCallabck tIMRelationShipCallabck { get; set; }

        /// <summary>
        /// GetUserProfileList receives the module number given to TIMProfileGetUserProfileList, so
        /// the app can tell concurrent requests apart.
        /// </summary>
        public ITIMProfileCallback tIMProfileCallback { get; set; }

        /// <summary>
        /// Called once per download, when the reported current size equals the total size. It gets
        /// the unique id, the download type and the conversation id carried with the request.
        /// </summary>
        public ITimDownLoadCallBack timDownLoadCallBack { get; set; }
        /// <summary>
        /// Joined with a backslash, so the default is a Windows-style path under the working
        /// directory at the moment the instance is created.
        /// </summary>
        private string configJsonPath = Environment.CurrentDirectory + "\\Config.json";

        /// <summary>
        /// 设置配置文件配置路径
        /// </summary>
        /// <param name="path"></param>
        public void SetConfigJsonPath(string path)
        {
            // ConfigSetting was loaded in the constructor from the default path; it is read again
            // from the new one, so a path set before InitTImSdk is the one init uses.
            configJsonPath = path;
            // The whole ConfigSetting object is replaced. The callback properties and any native
            // state set up earlier are left as they were.
            this.ConfigSetting = Tools.GetConfigSetting<ConfigSetting>(configJsonPath);
        }

        /// <summary>
        /// 获取单例
        /// </summary>
        public static TImSdkService GetInstance
        {
            get
            {
                // The outer check skips the lock once the instance exists. The inner check stops
                // two threads that both saw null from each building an instance.
                if (mInstance == null)
                {
                    lock (lockobj)
                    {
                        if (mInstance == null)
                        {
                            // Building the instance loads the settings file, so the first read of
                            // GetInstance also does that file access.
                            mInstance = new TImSdkService();
                        }
                    }
                }
                // Every later read returns this same object until the process ends; nothing here
                // resets mInstance.
                return mInstance;
            }
        }


        /// <summary>
        /// configJsonPath is set by its field initializer before this constructor body runs, so the
        /// config is first loaded from the working-directory Config.json; SetConfigJsonPath loads
        /// it again from another path.
        /// </summary>
        public TImSdkService()
        {
            
            //加载配置文件
            this.ConfigSetting = Tools.GetConfigSetting<ConfigSetting>(configJsonPath);


        }

        /// <summary>
        /// 注销委托
        /// </summary>
        private void UnInitCallbackDelegate()
        {
        }


        /// <summary>
        /// 初始化SDK
        /// </summary>
        /// <returns></returns>
        public DoTIMResult InitTImSdk()
        {
            // Init is refused without sdkInfo, a non-empty userSign and a non-zero sdkAppID. These
            // come from Config.json, which is read in the constructor or by SetConfigJsonPath.
            if (this.ConfigSetting.sdkInfo == null || string.IsNullOrEmpty(this.ConfigSetting.sdkInfo.userSign) || this.ConfigSetting.sdkInfo.sdkAppID == 0)
                return GetTIMResult(-1, "缺少sdkAppId或userSign");

            // Native config is applied before the native init. A non-zero code from it is returned
            // unchanged, and TIMInit is not called.
            DoTIMResult doTIMResult = SetTImConfig();
            if (doTIMResult.Code == 0)
            {
                // Unlike most calls here, sdkConfig goes to the native side as a JSON string, not
                // as UTF-8 bytes.
                string initJson = Newtonsoft.Json.JsonConvert.SerializeObject(this.ConfigSetting.sdkConfig);

                // sdkAppID is the same non-zero value checked above. A null sdkConfig serializes
                // as the JSON text null.
                int code = NativeTIm.TIMInit(this.ConfigSetting.sdkInfo.sdkAppID, initJson);
                if (code == 0)
                {
                    //初始成功，设置委托及回调
                    InitCallbackDelegate();
                    // Must follow InitCallbackDelegate. The listeners registered here are the
                    // static fields that call fills, and in the other order they would still be
                    // null.
                    AddListenerCallback();
                }

                // Success and failure codes alike are turned into text through the TIMResult
                // descriptions. Callbacks are wired only when this code is 0.
                return GetTIMResult<TIMResult>(code);
            }
            else
                return doTIMResult;

        }


        /// <summary>
        /// 反初始化SDK
        /// </summary>
        /// <returns></returns>
        public DoTIMResult UnInitTImSdk()
        {
            // Only the native side is shut down. The static delegate fields and the app callback
            // properties keep their values, so a later InitTImSdk assigns them again.
            int code = NativeTIm.TIMUninit();

            return GetTIMResult<TIMResult>(code);
        }


        /// <summary>
        /// 获取最新SDK版本
        /// </summary>
        /// <returns></returns>
        public string GetTIMGetSDKVersion()
        {
            // The returned pointer is read as ANSI text, not through the UTF-8 path used for
            // callback data.
            IntPtr intPtr = NativeTIm.TIMGetSDKVersion();
            return PtrToString(intPtr);
        }


        /// <summary>
        /// 根据对应的枚举获取message
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="code"></param>
        /// <returns></returns>
        public static DoTIMResult GetTIMResult<T>(int code)
        {
            // The description comes from the member of enum T that matches code, looked up by an
            // extension method in TImSdk.Util.
            return new DoTIMResult(code, code.GetEnumDescription<T>());
        }


        /// <summary>
        /// 获取自定义的DoTIMResult
        /// </summary>
        /// <param name="code"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static DoTIMResult GetTIMResult(int code, string message)
        {
            // Used where the text is not taken from an enum, as for the -1 that InitTImSdk returns
            // when the app id or user sign is missing.
            return new DoTIMResult(code, message);
        }


        /// <summary>
        /// 网络状态
        /// </summary>
        /// <param name="status"></param>
        /// <param name="code"></param>
        /// <param name="desc"></param>
        /// <param name="user_data"></param>
        private static void OnIMNetworkStatusListenerCallbackEvent(TIMNetworkStatus status, int code, string desc, IntPtr user_data)
        {

        }

        /// <summary>
        /// 被踢下线
        /// </summary>
        /// <param name="user_data"></param>
        private void OnTIMKickedOfflineCallbackEvent(IntPtr user_data)
        {
            // The app interface is told first, and only if it is set. The EventServer notice is
            // sent either way, on a new EventServer made for this event.
            Console.WriteLine("被踢下线");
            tIMKickedOfflineCallabck?.OnTIMKickedOfflineNotifyEvent();
            new EventServer().KickedOffline();

        }


        /// <summary>
        /// 创建会话
        /// </summary>
        /// <param name="conv_id"></param>
        /// <param name="conv_type"></param>
        /// <returns></returns>
        public int IMConvCreate(string conv_id, TIMConvType conv_type)
        {
            // The delegate is kept by a static NativeTIm property so the GC does not collect it while
            // native code still holds the function pointer. Several methods share the property; it
            // keeps one delegate for each handler set, not only the latest.
            NativeTIm.tIMCommCallbackDelegate = OnIMConvCreateCallBack;
            // Returns the raw native code instead of a DoTIMResult, unlike the other request
            // methods. The created conversation arrives in OnIMConvCreateCallBack.
            return NativeTIm.TIMConvCreate(conv_id, conv_type, NativeTIm.tIMCommCallbackDelegate, IntPtr.Zero);
        }


        /// <summary>
        /// 创建会话回调
        /// </summary>
        /// <param name="code"></param>
        /// <param name="desc"></param>
        /// <param name="jsonConvInfo"></param>
        /// <param name="user_data"></param>
        private void OnIMConvCreateCallBack(uint code, string desc, string jsonConvInfo, IntPtr user_data)
        {
            // A failure code or empty info ends here without telling the app, so tIMConvCallback
            // hears only of conversations that were created.
            if (code == 0)
            {
                if (!string.IsNullOrEmpty(jsonConvInfo))
                {
                    // Converted with the StringToObject extension, not JsonConvert directly,
                    // unlike the conversation-event handler below.
                    ConvInfo convInfo = jsonConvInfo.StringToObject<ConvInfo>();
                    tIMConvCallback?.OnIMConvCreateCallBack(convInfo);
                }
            }
        }

        /// <summary>
        /// 会话回调
        /// </summary>
        /// <param name="tIMConvEvent"></param>
        /// <param name="jsonConvArray"></param>
        /// <param name="user_data"></param>
        public void OnTIMConvCreateCallBackEvent(TIMConvEvent tIMConvEvent, IntPtr jsonConvArray, IntPtr user_data)
        {
            // A null pointer gives null and an empty string gives "", and both skip parsing.
            var str = MarshalNativeToManaged(jsonConvArray);
            if (!string.IsNullOrEmpty(str))
            {
                // Anything thrown by parsing or by the app's OnNewConvNotify is caught here, so it
                // does not unwind into the native caller.
                try
                {
                    var convInfos = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ConvInfo>>(str);
                    // An empty array is not forwarded, so OnNewConvNotify always receives at least
                    // one conversation.
                    if (convInfos != null && convInfos.Count > 0)
                    {
                        tIMConvCallback?.OnNewConvNotify(tIMConvEvent, convInfos);
                    }
                }
                catch (Exception)
                {

                }
            }
        }


        /// <summary>
        /// 获取本地会话
        /// </summary>
        /// <returns></returns>
        public DoTIMResult TIMConvGetLocalConvList()
        {
            // The result delegate is one that InitCallbackDelegate sets. Before a successful
            // InitTImSdk it has not been assigned.
            int code = NativeTIm.TIMConvGetConvList(NativeTIm.onTIMConvGetLocalConvListCallBackDelegate, IntPtr.Zero);
            return GetTIMResult<TIMResult>(code);
        }

        /// <summary>
        /// 获取本地会话回调
        /// </summary>
        /// <param name="code"></param>
        /// <param name="desc"></param>
        /// <param name="jsonParams"></param>
        /// <param name="user_data"></param>
        private void OnTIMConvGetLocalConvListCallBack(uint code, string desc, IntPtr jsonParams, IntPtr user_data)
        {
            // The list is decoded to a string and goes no further; no app interface is called from
            // this handler.
            var str = MarshalNativeToManaged(jsonParams);
        }


        /// <summary>
        /// 删除会话
        /// </summary>
        /// <param name="convId"></param>
        /// <param name="tIMConvType"></param>
        /// <returns></returns>
        public DoTIMResult TIMConvDelete(string convId, TIMConvType tIMConvType)
        {
            // Replaces the shared common delegate with a handler that has no body, so the delete
            // result is not reported anywhere.
            NativeTIm.tIMCommCallbackDelegate = OnTIMConvDeleteCallBack;
            int code = NativeTIm.TIMConvDelete(convId, tIMConvType, NativeTIm.tIMCommCallbackDelegate, IntPtr.Zero);
            // The returned code only says whether the request was accepted. The outcome of the
            // delete itself comes through the callback.
            return GetTIMResult<TIMResult>(code);
        }

        /// <summary>
        /// 删除会话回调
        /// </summary>
        /// <param name="code"></param>
        /// <param name="desc"></param>
        /// <param name="json_params"></param>
        /// <param name="user_data"></param>
        private void OnTIMConvDeleteCallBack(uint code, string desc, string json_params, IntPtr user_data)
        {
        }


        /// <summary>
        /// 设置配置
        /// </summary>
        /// <returns></returns>
        public DoTIMResult SetTImConfig()
        {
            // Reads tIMSetConfig from the loaded settings. InitTImSdk calls this before TIMInit,
            // and it can also be called on its own.
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(this.ConfigSetting.tIMSetConfig);

            // Stored in the shared common delegate field first, so the field keeps the delegate
            // alive while the native side still holds it.
            NativeTIm.tIMCommCallbackDelegate = TIMSetConfigCallbackEvent;

            int code = NativeTIm.TIMSetConfig(json, NativeTIm.tIMCommCallbackDelegate, IntPtr.Zero);
            return GetTIMResult<TIMResult>(code);
        }


        /// <summary>
        /// SetTImConfig 回调
        /// </summary>
        /// <param name="code"></param>
        /// <param name="desc"></param>
        /// <param name="json_params"></param>
        /// <param name="user_data"></param>
        private void TIMSetConfigCallbackEvent(uint code, string desc, string json_params, IntPtr user_data)
        {

        }


        /// <summary>
        /// 登录IM
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="userSign"></param>
        /// <returns></returns>
        public DoTIMResult Login(String userId, String userSign)
        {
            // Both log lines wrap only the native call. Whether login succeeded is known only when
            // OnTIMLoginCallbackEvent runs.
            logger.Debug("即将登陆TIM");
            // The sign from the loaded settings overrides the userSign argument; userId is passed
            // through as given.
            userSign = this.ConfigSetting.sdkInfo.userSign;

            // Uses the login delegate set by InitCallbackDelegate, so before a successful
            // InitTImSdk that field has not been assigned.
            int code = NativeTIm.TIMLogin(userId, userSign, NativeTIm.onTIMLoginCallbackDelegate, IntPtr.Zero);
            logger.Debug("完成登陆TIM");
            return GetTIMResult<TIMResult>(code);
        }


        /// <summary>
        /// 退出Login
        /// </summary>
        /// <returns></returns>
        public DoTIMResult TIMLogout()
        {
            logger.Debug("即将退出TIM");
            // The same delegate as Login, so the app's OnTIMLoginCallback cannot tell a login
            // result from a logout result by source.
            int code = NativeTIm.TIMLogout(NativeTIm.onTIMLoginCallbackDelegate, IntPtr.Zero);
            logger.Debug("完成退出TIM");
            return GetTIMResult<TIMResult>(code);
        }



        /// <summary>
        /// 登录回调
        /// </summary>
        /// <param name="code"></param>
        /// <param name="desc"></param>
        /// <param name="json_params"></param>
        /// <param name="user_data"></param>
        private void OnTIMLoginCallbackEvent(uint code, string desc, string json_params, IntPtr user_data)
        {
            // json_params and user_data are not passed on; the app gets only the numeric code and
            // the description.
            tIMLoginCallabck?.OnTIMLoginCallback(code, desc);

        }

        /// <summary>
        /// 消息设置为已读
        /// </summary>
        /// <param name="conv_id"></param>
        /// <param name="conv_type"></param>
        /// <param name="json_msg_param"></param>
        public void TIMMsgReportReaded(string conv_id, TIMConvType conv_type, string json_msg_param)
        {
            // The native return code is not checked or returned, and json_msg_param is passed as a
            // string, not as UTF-8 bytes.
            NativeTIm.TIMMsgReportReaded(conv_id, conv_type, json_msg_param, NativeTIm.onTIMSendTIMMsgReportReadedDelegate, IntPtr.Zero);
        }


        /// <summary>
        /// 消息设置为已读回调
        /// </summary>
        /// <param name="code"></param>
        /// <param name="desc"></param>
        /// <param name="jsonParams"></param>
        /// <param name="user_data"></param>
        private void OnSendTIMMsgReportReadedCallBack(uint code, string desc, IntPtr jsonParams, IntPtr user_data)
        {
            // The report result is decoded and then goes no further.
            var str = MarshalNativeToManaged(jsonParams);


        }



        /// <summary>
        /// 获取历史消息
        /// </summary>
        /// <param name="conv_id"></param>
        /// <param name="tIMConvType"></param>
        /// <param name="msgGetMsg"></param>
        /// <returns></returns>
        public DoTIMResult TIMMsgGetMsgList(string conv_id, TIMConvType tIMConvType, MsgGetMsgListParam msgGetMsg)
        {
            // The query object is serialized to JSON and then to UTF-8 bytes, the form most native
            // calls in this class take.
            int code = NativeTIm.TIMMsgGetMsgList(conv_id, tIMConvType, Newtonsoft.Json.JsonConvert.SerializeObject(msgGetMsg).ToUTF8Bytes(), NativeTIm.onTIMMsgGetMsgListCallbackDelegate, IntPtr.Zero);
            return GetTIMResult<TIMResult>(code);

        }


        /// <summary>
        /// 获取历史消息回调
        /// </summary>
        /// <param name="code"></param>
        /// <param name="desc"></param>
        /// <param name="jsonParams"></param>
        /// <param name="user_data"></param>
        private void OnTIMMsgGetMsgListCallback(uint code, string desc, IntPtr jsonParams, IntPtr user_data)
        {
            var str = MarshalNativeToManaged(jsonParams);

            // Only a success code with non-empty text is parsed. Failures reach the app through
            // nothing but the code this method's caller already got.
            if (code == 0 && !string.IsNullOrEmpty(str))
            {
                if (!string.IsNullOrEmpty(str))
                {
                    // A deserialization error or an exception from the app's OnTIMMsgGetMsgList is
                    // caught and goes no further.
                    try
                    {
                        //转换json
                        var messages = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Message>>(str);
                        tIMsgCallback?.OnTIMMsgGetMsgList(messages);
                    }
                    catch (Exception)
                    {

                    }

                }
            }
        }


        /// <summary>
        /// 发送文字消息
        /// </summary>
        /// <param name="convId"></param>
        /// <param name="tIMConvType"></param>
        /// <param name="content"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public DoTIMResult TIMMsgSendTextMsg(string convId, TIMConvType tIMConvType, string content, int mode = 0)
        {
            // Every send helper builds exactly one element and hands it to TIMMsgSendNewMsg, which
            // wraps it in a message.
            TextElem new_text_elem = new TextElem()
            {
                Elem_Type = TIMElemType.kTIMElem_Text,
                Text_Elem_Content = content,
            };

            return TIMMsgSendNewMsg(convId, tIMConvType, new_text_elem, mode);
        }


        /// <summary>
        /// 发送声音消息
        /// </summary>
        /// <param name="convId"></param>
        /// <param name="tIMConvType"></param>
        /// <param name="soundPath"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public DoTIMResult TIMMsgSendSoundMsg(string convId, TIMConvType tIMConvType, string soundPath, long size, int fileTime, int mode = 0)
        {
            // The sound element carries only its type and the local file path.
            SoundElem new_Sound_elem = new SoundElem()
            {
                Elem_Type = TIMElemType.kTIMElem_Sound,
                Sound_Elem_File_Path = soundPath,
            };
            return TIMMsgSendNewMsg(convId, tIMConvType, new_Sound_elem, 0);

        }


        /// <summary>
        /// 发送图片消息
        /// </summary>
        /// <param name="convId"></param>
        /// <param name="tIMConvType"></param>
        /// <param name="imagePath"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public DoTIMResult TIMMsgSendImageMsg(string convId, TIMConvType tIMConvType, string imagePath, int mode = 0)
        {
            // Images are always sent at the compression level, with format set to the fixed value
            // 1.
            ImageElem newImageElem = new ImageElem()
            {
                Elem_Type = TIMElemType.kTIMElem_Image,
                Image_Elem_Orig_Path = imagePath,
                Image_Elem_Level = TIMImageLevel.kTIMImageLevel_Compression,
                Image_Elem_Format = 1,
            };
            return TIMMsgSendNewMsg(convId, tIMConvType, newImageElem, mode);
        }

        /// <summary>
        /// 发送视频
        /// </summary>
        /// <param name="convId"></param>
        /// <param name="tIMConvType"></param>
        /// <param name="imagePath"></param>
        /// <param name="imageWidth"></param>
        /// <param name="imageHeight"></param>
        /// <param name="imageSize"></param>
        /// <param name="filePath"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public DoTIMResult TIMMsgSendViedoMsg(string convId, TIMConvType tIMConvType, string imagePath, int imageWidth, int imageHeight, int imageSize, string filePath, int fileSize, int durtion, String fileExt, int mode = 0)
        {
            // Carries both the video file and its cover image. The image type is the fixed string
            // "1", and the image fields come from the image arguments.
            VideoElem newVideoElem = new VideoElem()
            {
                Elem_Type = TIMElemType.kTIMElem_Video,

                //视频信息
                Video_Elem_Video_Type = fileExt,
                Video_Elem_Video_Size = fileSize,
                Video_Elem_Video_Duration = durtion,
                Video_Elem_Video_Path = filePath,


                Video_Elem_Image_Type = "1",
                Video_Elem_Image_Size = imageSize,
                Video_Elem_Image_Width = imageWidth,
                Video_Elem_Image_Height = imageHeight,
                Video_Elem_Image_Path = imagePath,

            };
            return TIMMsgSendNewMsg(convId, tIMConvType, newVideoElem, 0);
        }

        /// <summary>
        /// 发送信息
        /// </summary>
        /// <param name="convId"></param>
        /// <param name="tIMConvType"></param>
        /// <param name="elem"></param>
        /// <returns></returns>
        public DoTIMResult TIMMsgSendNewMsg(string convId, TIMConvType tIMConvType, Elem elem, int mode = 0)
        {
            // A fresh message holding just the given element; other message fields keep their
            // defaults.
            Message msg = new Message()
            {
                Message_Elem_Array = new List<Elem>() { elem }

            };


            // mode goes in the argument slot where other calls pass user data, and it comes back
            // as the mode parameter of OnTIMMsgSendNewMsgCallBack.
            int code = NativeTIm.TIMMsgSendNewMsg(convId, tIMConvType, msg.ToJsonString().ToUTF8Bytes(), NativeTIm.onTIMMsgSendNewMsgCallBackDelegate, mode);

            msg = null;
            // This code reports only whether the send was queued. Success or failure of delivery
            // comes through the callback.
            return GetTIMResult<TIMResult>(code);
        }





        /// <summary>
        /// 发送消息回调
        /// </summary>
        /// <param name="code"></param>
        /// <param name="desc"></param>
        /// <param name="jsonParams"></param>
        /// <param name="mode"></param>
        public void OnTIMMsgSendNewMsgCallBack(uint code, string desc, IntPtr jsonParams, int mode)
        {
            // A null pointer gives null, which passes the != "" test below. JsonConvert then
            // throws on the null input, and the catch absorbs it.
            var str = MarshalNativeToManaged(jsonParams);

            //通知app服务器
            if (code == 0 && str != "")
            {
                try
                {
                    // The single sent message is deserialized; JSON that holds only null gives
                    // null and is skipped.
                    var message = Newtonsoft.Json.JsonConvert.DeserializeObject<Message>(str);
                    if (message != null)
                    {
                        // Only the first element is inspected. A message without elements has no
                        // type to route by, so it skips the event server.
                        var item = message.Message_Elem_Array?.Count > 0 ? message.Message_Elem_Array[0] : null;
                        if (item?.Elem_Type == TIMElemType.kTIMElem_Text || item?.Elem_Type == TIMElemType.kTIMElem_Image)
                        {
                            // Both EventServer methods receive the raw JSON string, not the parsed
                            // message.
                            EventServer evt = new EventServer();

                            evt.SendIM_MessageSendMsg(str);
                            evt.Director_SendIM_MessageSendMsg(str);
                        }

                        // The sent message is passed to the app's new-message handler, so the app
                        // sees its own sent text and image messages through the same path as
                        // received ones.
                        var resultList = new List<Message>();
                        resultList.Add(message);
                        tIMsgCallback?.OnTIMRecvNewMsg(resultList);
                    }
                }
                catch (Exception)
                {
                }



            }
        }




        /// <summary>
        /// 获取好友资料列表
        /// </summary>
        /// <returns></returns>
        public DoTIMResult TIMFriendshipGetFriendProfileList()
        {
            // The list arrives in OnTIMFriendshipGetFriendProfileListCallBack through a delegate
            // set during InitTImSdk.
            int code = NativeTIm.TIMFriendshipGetFriendProfileList(NativeTIm.onTIMFriendshipGetFriendProfileListCallBackDelegate, IntPtr.Zero);
            return GetTIMResult<TIMResult>(code);
        }

        /// <summary>
        /// 获取好友资料列表回调
        /// </summary>
        /// <param name="code"></param>
        /// <param name="desc"></param>
        /// <param name="jsonParams"></param>
        /// <param name="user_data"></param>
        private void OnTIMFriendshipGetFriendProfileListCallBack(uint code, string desc, IntPtr jsonParams, IntPtr user_data)
        {
            // Only success is handled. Unlike the message handlers, the parsing here is not inside
            // a try block.
            if (code == 0)
            {
                //返回的字符集是UTF-8
                var str = MarshalNativeToManaged(jsonParams);



                //转换json
                var friendProfiles = Newtonsoft.Json.JsonConvert.DeserializeObject<List<FriendProfile>>(str);
                // JSON that deserializes to null is not forwarded; an empty list still is.
                if (friendProfiles != null)
                {
                    tIMRelationShipCallabck?.OnTIMFriendshipGetFriendProfileList(friendProfiles);
                }
            }
        }

        /// <summary>
        /// 修改好友资料
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="json_modify_friend_info_param"></param>
        /// <returns></returns>
        public DoTIMResult TIMFriendshipModifyFriendProfile(string identifier, FriendProfileItem json_modify_friend_info_param)
        {
            // Newtonsoft uses the anonymous type's property names as keys, so the JSON has keys
            // "a" and "b" holding the identifier and the profile item.
            var jsonStr = Newtonsoft.Json.JsonConvert.SerializeObject(new { a = identifier, b = json_modify_friend_info_param });

            // Sent as UTF-8 bytes. The result handler does nothing beyond checking the code.
            int code = NativeTIm.TIMFriendshipModifyFriendProfile(jsonStr.ToUTF8Bytes(), NativeTIm.onTIMFriendshipModifyFriendProfileCallBackDelegate, IntPtr.Zero);
            return GetTIMResult<TIMResult>(code);
        }

        /// <summary>
        /// 修改好友资料回调
        /// </summary>
        /// <param name="code"></param>
        /// <param name="desc"></param>
        /// <param name="jsonParams"></param>
        /// <param name="user_data"></param>
        private void OnTIMFriendshipModifyFriendProfileCallBack(uint code, string desc, string jsonParams, IntPtr user_data)
        {
            // A success code leads to an empty block, so nothing reaches the app.
            if (code == 0)
            { }
        }




        /// <summary>
        /// 请求未决信息
        /// </summary>
        /// <param name="seq"></param>
        /// <param name="tIMFriendPendencyType"></param>
        /// <returns></returns>
        public DoTIMResult TIMFriendshipGetPendencyList(int seq = 0, TIMFriendPendencyType tIMFriendPendencyType = TIMFriendPendencyType.FriendPendencyTypeComeIn)
        {
            // With the defaults the request is for sequence 0 and the incoming pendency type.
            FriendshipGetPendencyListParam friendshipGetPendencyListParam = new FriendshipGetPendencyListParam(seq, tIMFriendPendencyType);

            // ToJsonString, an extension from the util namespace, serializes the parameter object
            // before it is turned into UTF-8 bytes.
            int code = NativeTIm.TIMFriendshipGetPendencyList(friendshipGetPendencyListParam.ToJsonString().ToUTF8Bytes(), NativeTIm.onTIMFriendshipGetPendencyListCallBackDelegate, IntPtr.Zero);
            return GetTIMResult<TIMResult>(code);
        }

        /// <summary>
        /// 请求未决信息回调
        /// </summary>
        /// <param name="code"></param>
        /// <param name="desc"></param>
        /// <param name="jsonParams"></param>
        /// <param name="user_data"></param>
        private void OnTIMFriendshipGetPendencyListCallBack(uint code, string desc, IntPtr jsonParams, IntPtr user_data)
        {
            if (code == 0)
            {
                // Decoded only after a success code, so a failed request is not read at all.
                var str = MarshalNativeToManaged(jsonParams);



                //转换json
                var pendencyPage = Newtonsoft.Json.JsonConvert.DeserializeObject<PendencyPage>(str);
                if (pendencyPage != null)
                {
                    // The whole page object is forwarded, not a list of its items.
                    tIMRelationShipCallabck?.OnTIMFriendshipGetPendencyList(pendencyPage);
                }

            }
        }


        /// <summary>
        /// 加好友
        /// </summary>
        /// <param name="friendshipAddFriend"></param>
        /// <returns></returns>
        public DoTIMResult TIMFriendshipAddFriend(FriendshipAddFriendParam friendshipAddFriend)
        {
            // The outcome handler only tests for success, so the app learns nothing beyond this
            // code.
            int code = NativeTIm.TIMFriendshipAddFriend(friendshipAddFriend.ToJsonString().ToUTF8Bytes(), NativeTIm.onTIMFriendshipAddFriendCallBackDelegate, IntPtr.Zero);
            return GetTIMResult<TIMResult>(code);
        }

        /// <summary>
        /// 加好友回调
        /// </summary>
        /// <param name="code"></param>
        /// <param name="desc"></param>
        /// <param name="jsonParams"></param>
        /// <param name="user_data"></param>
        private void OnTIMFriendshipAddFriendCallBack(uint code, string desc, IntPtr jsonParams, IntPtr user_data)
        {
            if (code == 0)
            {
            }
        }


        /// <summary>
        /// 处理好友请求
        /// </summary>
        /// <param name="friendRespone"></param>
        /// <returns></returns>
        public DoTIMResult TIMFriendshipHandleFriendAddRequest(FriendRespone friendRespone)
        {
            // Replaces the shared common delegate. A request made before this one finishes still
            // holds its own delegate, but the field now keeps only this one alive.
            NativeTIm.tIMCommCallbackDelegate = HandleFriendAddRequestCallBack;
            int code = NativeTIm.TIMFriendshipHandleFriendAddRequest(friendRespone.ToJsonString().ToUTF8Bytes(), NativeTIm.tIMCommCallbackDelegate, IntPtr.Zero);
            return GetTIMResult<TIMResult>(code);
        }

        /// <summary>
        /// 处理好友请求回调
        /// </summary>
        /// <param name="code"></param>
        /// <param name="desc"></param>
        /// <param name="json_params"></param>
        /// <param name="user_data"></param>
        private void HandleFriendAddRequestCallBack(uint code, string desc, string json_params, IntPtr user_data)
        {
        }


        /// <summary>
        /// 删除好友
        /// </summary>
        /// <param name="friendshipDeleteFriendParam"></param>
        /// <returns></returns>
        public DoTIMResult TIMFriendshipDeleteFriend(FriendshipDeleteFriendParam friendshipDeleteFriendParam)
        {
            // The delete outcome goes to a handler with no body; only this return code reaches the
            // caller.
            NativeTIm.tIMCommCallbackDelegate = OnTIMFriendshipDeleteFriendCallBack;
            int code = NativeTIm.TIMFriendshipDeleteFriend(friendshipDeleteFriendParam.ToJsonString().ToUTF8Bytes(), NativeTIm.tIMCommCallbackDelegate, IntPtr.Zero);
            return GetTIMResult<TIMResult>(code);
        }

        /// <summary>
        /// 删除好友回调
        /// </summary>
        /// <param name="code"></param>
        /// <param name="desc"></param>
        /// <param name="json_params"></param>
        /// <param name="user_data"></param>
        private void OnTIMFriendshipDeleteFriendCallBack(uint code, string desc, string json_params, IntPtr user_data)
        {
        }


        /// <summary>
        /// 申请进群
        /// </summary>
        /// <param name="groupid"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public DoTIMResult TIMGroupJoin(string groupid, string msg)
        {
            // Joining and quitting both report to OnIMGroupCallBack.
            NativeTIm.tIMCommCallbackDelegate = OnIMGroupCallBack;
            int code = NativeTIm.TIMGroupJoin(groupid, msg, NativeTIm.tIMCommCallbackDelegate, IntPtr.Zero);
            return GetTIMResult<TIMResult>(code);
        }



        /// <summary>
        /// 退群
        /// </summary>
        /// <param name="groupid"></param>
        /// <returns></returns>
        public DoTIMResult TIMGroupQuit(string groupid)
        {
            NativeTIm.tIMCommCallbackDelegate = OnIMGroupCallBack;
            // Same shared common delegate as the join request, assigned again before the call.
            int code = NativeTIm.TIMGroupQuit(groupid, NativeTIm.tIMCommCallbackDelegate, IntPtr.Zero);
            return GetTIMResult<TIMResult>(code);
        }



        /// <summary>
        /// 回调通知
        /// 状态变更
        /// </summary>
        private void OnIMGroupCallBack(uint code, string desc, string json_params, IntPtr user_data)
        {
            // Success with non-empty parameters reaches an empty block, so group state changes are
            // not forwarded.
            if (code == 0)
            {
                if (!string.IsNullOrEmpty(json_params))
                {
                }
            }
        }


        /// <summary>
        /// 获取好友信息
        /// </summary>
        /// <returns></returns>
        /// 
        public DoTIMResult TIMProfileGetUserProfileList(string[] identifierArr, bool force_update = false, int module = 0)
        {
            // Serialized with keys "a" for the force-update flag and "b" for the identifier array.
            var tIMProfileGetUserProfileList = new { a = force_update, b = identifierArr };
            var param = Newtonsoft.Json.JsonConvert.SerializeObject(tIMProfileGetUserProfileList).ToUTF8Bytes();
            // module goes in the user-data slot and returns as the int user_data of the callback,
            // which hands it to the app with the profiles.
            int code = NativeTIm.TIMProfileGetUserProfileList(param, NativeTIm.onTIMProfileGetUserProfileListCallBackDelegate, module);
            return GetTIMResult<TIMResult>(code);
        }

        /// <summary>
        /// 获取好友信息回调
        /// </summary>
        /// <param name="code"></param>
        /// <param name="desc"></param>
        /// <param name="jsonParams"></param>
        /// <param name="user_data"></param>
        private void OnTIMProfileGetUserProfileListCallBack(uint code, string desc, IntPtr jsonParams, int user_data)
        {
            var str = MarshalNativeToManaged(jsonParams);

            if (code == 0)
            {
                // Converted only after a success code; the decoded string is read whatever the
                // code.
                var userProfiles = str.StringToObject<List<UserProfile>>();
                tIMProfileCallback?.GetUserProfileList(userProfiles, user_data);

            }
        }



        /// <summary>
        ///  修改个人信息
        /// </summary>
        /// <param name="modifyInfo"></param>
        /// <returns></returns>
        public DoTIMResult TIMProfileModifySelfUserProfile(Dictionary<string, object> modifyInfo)
        {
            // The dictionary keys become the JSON keys unchanged, so the caller chooses the field
            // names sent.
            int code = NativeTIm.TIMProfileModifySelfUserProfile(Newtonsoft.Json.JsonConvert.SerializeObject(modifyInfo), NativeTIm.onTIMProfileModifySelfUserProfileCallBackDelegate, IntPtr.Zero);
            return GetTIMResult<TIMResult>(code);
        }



        /// <summary>
        ///  修改个人信息
        /// </summary>
        /// <param name="tIMProfileAddPermission"></param>
        /// <returns></returns>
        public DoTIMResult TIMProfileModifySelfUserProfile(int tIMProfileAddPermission)
        {
            // The int is cast to TIMProfileAddPermission and serialized under the key "a".
            var modifyInfo = new { a = (TIMProfileAddPermission)tIMProfileAddPermission };

            int code = NativeTIm.TIMProfileModifySelfUserProfile(Newtonsoft.Json.JsonConvert.SerializeObject(modifyInfo), NativeTIm.onTIMProfileModifySelfUserProfileCallBackDelegate, IntPtr.Zero);
            return GetTIMResult<TIMResult>(code);
        }




        /// <summary>
        /// 修改个人信息回调
        /// </summary>
        /// <param name="code"></param>
        /// <param name="desc"></param>
        /// <param name="jsonParams"></param>
        /// <param name="user_data"></param>
        private void OnTIMProfileModifySelfUserProfileListCallBack(uint code, string desc, IntPtr jsonParams, IntPtr user_data)
        {
            //不涉及到隐私内容，不处理
            var str = MarshalNativeToManaged(jsonParams);
        }





        /// <summary>
        /// 获取用户文件路径
        /// </summary>
        /// <param name="messgaeUniqueId"></param>
        /// <param name="downloadElemParam"></param>
        /// <param name="savePath"></param>
        /// <param name="convId"></param>
        /// <returns></returns>
        public DoTIMResult TIMMsgDownloadElemToPath(long messgaeUniqueId, DownloadElemParam downloadElemParam, string savePath, string convId)
        {
            // The user-data argument carries "uniqueId|downloadType|convId" as zero-terminated UTF-8
            // bytes, for example "12345|1|group01", so the completion callback can rebuild the
            // context. The SDK hands it back after this call returns, so it is copied to unmanaged
            // memory, which the callback frees once the download has ended.
            var userData = $"{messgaeUniqueId}|{downloadElemParam.Msg_Download_Elem_Param_Type}|{convId}\0".ToUTF8Bytes();
            IntPtr userDataPtr = Marshal.AllocHGlobal(userData.Length);
            Marshal.Copy(userData, 0, userDataPtr, userData.Length);
            int code = NativeTIm.TIMMsgDownloadElemToPath(downloadElemParam.ToJsonString().ToUTF8Bytes(), savePath.ToUTF8Bytes(), NativeTIm.onTIMMsgDownloadElemToPathCallbackDelegate, userDataPtr);
            // When the request is refused with a non-zero code, the buffer is freed here. The
            // callback frees it for a non-zero code it receives, or once the download completes.
            if (code != 0)
                Marshal.FreeHGlobal(userDataPtr);
            return GetTIMResult<TIMResult>(code);

        }


        /// <summary>
        /// May run many times for one download as progress arrives. Nothing happens until the
        /// current size equals the total. For example, 4096 of 10240 bytes passes over; 10240 of
        /// 10240 reads the context, frees it and notifies the app.
        /// </summary>
        public void OnTIMMsgDownloadElemToPathCallback(uint code, string desc, IntPtr jsonParams, IntPtr userData)
        {
            var str = MarshalNativeToManaged(jsonParams);
            if (code == 0 && str != "")
            {

                var downloadResult = str.StringToObject<MsgDownloadElemResult>();
                // Progress reports where the sizes differ leave the buffer in place for a later
                // call.
                if (downloadResult.Msg_Download_Elem_Result_Current_Size == downloadResult.Msg_Download_Elem_Result_Total_Size)
                {
                    // The text is copied out of the native buffer before it is freed, so
                    // userDataParts stays valid afterwards.
                    var userDataParts = MarshalNativeToManaged(userData).Split('|');
                    // Freed before the app callback runs, so an exception from the parsing or from
                    // the app does not keep the buffer alive.
                    Marshal.FreeHGlobal(userData);
                    //下载完成

                    timDownLoadCallBack?.DownloadComplate(long.Parse(userDataParts[0]), (TIMDownloadType)Enum.Parse(typeof(TIMDownloadType), userDataParts[1]), userDataParts[2]);


                }

            }
            else if (code != 0)
                Marshal.FreeHGlobal(userData);
        }


        /// <summary>
        /// 初始化委托
        /// </summary>
        private void InitCallbackDelegate()
        {
            // Each field keeps its delegate reachable for as long as the native side may call it.
            // Reassigning a field lets the old delegate be collected.
            NativeTIm.onTIMLoginCallbackDelegate = OnTIMLoginCallbackEvent;
            // The new-message handler is stored as both the add and the remove delegate.
            NativeTIm.tIMRecvNewMsgCallbackDelegate = OnTIMRecvNewMsgCallbackEvent;
            NativeTIm.tIMRemoveRecvNewMsgCallbackDelegate = OnTIMRecvNewMsgCallbackEvent;
            NativeTIm.tIMMsgReadedReceiptCallbackDelegate = OnIMMsgReadedReceiptCallbackEvent;
            NativeTIm.tIMMsgRevokeCallbackDelegate = OnIMMsgRevokeCallbackEvent;
            NativeTIm.tIMMsgElemUploadProgressCallbackDelegate = OnIMMsgElemUploadProgressCallbackEvent;
            NativeTIm.tIMGroupTipsEventCallbackDelegate = OnIMGroupTipsEventCallbackEvent;
            NativeTIm.tIMConvEventCallbackDelegate = OnTIMConvCreateCallBackEvent;
            NativeTIm.tIMNetworkStatusListenerCallbackDelegate = OnIMNetworkStatusListenerCallbackEvent;//网络状态变更
            NativeTIm.tIMKickedOfflineCallbackDelegate = OnTIMKickedOfflineCallbackEvent;//被踢下线
            NativeTIm.tIMUserSigExpiredCallbackDelegate = OnTIMUserSigExpiredCallbackEvent;
            NativeTIm.tIMOnAddFriendCallbackDelegate = OnTIMOnAddFriendCallbackEvent;//好友通知
            NativeTIm.tIMOnDeleteFriendCallbackDelegate = OnOnDeleteFriendCallbackEvent;
            NativeTIm.tIMUpdateFriendProfileCallbackDelegate = OnTIMUpdateFriendProfileCallbackEvent;
            NativeTIm.tIMFriendAddRequestCallbackDelegate = OnIMFriendAddRequestCallbackEvent;
            NativeTIm.tIMLogCallbackDelegate = OnIMLogCallbackCallbackEvent;
            NativeTIm.tIMMsgUpdateCallbackDelegate = OnIMMsgUpdateCallbackEvent;



            // These result delegates are not registered here. Request methods pass them per call,
            // which is why those methods depend on init having run.
            NativeTIm.onTIMSendTIMMsgReportReadedDelegate = OnSendTIMMsgReportReadedCallBack;
            NativeTIm.onTIMFriendshipGetFriendProfileListCallBackDelegate = OnTIMFriendshipGetFriendProfileListCallBack;
            NativeTIm.onTIMConvGetLocalConvListCallBackDelegate = OnTIMConvGetLocalConvListCallBack;
            NativeTIm.onTIMProfileGetUserProfileListCallBackDelegate = OnTIMProfileGetUserProfileListCallBack;
            NativeTIm.onTIMProfileModifySelfUserProfileCallBackDelegate = OnTIMProfileModifySelfUserProfileListCallBack;
            NativeTIm.onTIMFriendshipModifyFriendProfileCallBackDelegate = OnTIMFriendshipModifyFriendProfileCallBack;


            // History, download and send results use a data parameter of IntPtr or int instead of
            // a string, and are decoded by MarshalNativeToManaged.
            NativeTIm.onTIMMsgGetMsgListCallbackDelegate = OnTIMMsgGetMsgListCallback;
            NativeTIm.onTIMMsgDownloadElemToPathCallbackDelegate = OnTIMMsgDownloadElemToPathCallback;
            NativeTIm.onTIMMsgSendNewMsgCallBackDelegate = OnTIMMsgSendNewMsgCallBack;

            NativeTIm.onTIMFriendshipGetPendencyListCallBackDelegate = OnTIMFriendshipGetPendencyListCallBack;
            NativeTIm.onTIMFriendshipAddFriendCallBackDelegate = OnTIMFriendshipAddFriendCallBack;



        }


        /// <summary>
        /// 设置监听回调
        /// </summary>
        public void AddListenerCallback()
        {
            // Every listener is registered with IntPtr.Zero user data; none of the handlers reads
            // it.
            NativeTIm.TIMAddRecvNewMsgCallback(NativeTIm.tIMRecvNewMsgCallbackDelegate, IntPtr.Zero);
            NativeTIm.TIMSetMsgReadedReceiptCallback(NativeTIm.tIMMsgReadedReceiptCallbackDelegate, IntPtr.Zero);
            NativeTIm.TIMSetMsgRevokeCallback(NativeTIm.tIMMsgRevokeCallbackDelegate, IntPtr.Zero);
            NativeTIm.TIMSetMsgElemUploadProgressCallback(NativeTIm.tIMMsgElemUploadProgressCallbackDelegate, IntPtr.Zero);
            NativeTIm.TIMSetGroupTipsEventCallback(NativeTIm.tIMGroupTipsEventCallbackDelegate, IntPtr.Zero);
            NativeTIm.TIMSetConvEventCallback(NativeTIm.tIMConvEventCallbackDelegate, IntPtr.Zero);
            NativeTIm.TIMSetNetworkStatusListenerCallback(NativeTIm.tIMNetworkStatusListenerCallbackDelegate, IntPtr.Zero);
            NativeTIm.TIMSetKickedOfflineCallback(NativeTIm.tIMKickedOfflineCallbackDelegate, IntPtr.Zero);
            NativeTIm.TIMSetUserSigExpiredCallback(NativeTIm.tIMUserSigExpiredCallbackDelegate, IntPtr.Zero);
            NativeTIm.TIMSetOnAddFriendCallback(NativeTIm.tIMOnAddFriendCallbackDelegate, IntPtr.Zero);
            NativeTIm.TIMSetOnDeleteFriendCallback(NativeTIm.tIMOnDeleteFriendCallbackDelegate, IntPtr.Zero);
            NativeTIm.TIMSetUpdateFriendProfileCallback(NativeTIm.tIMUpdateFriendProfileCallbackDelegate, IntPtr.Zero);
            NativeTIm.TIMSetFriendAddRequestCallback(NativeTIm.tIMFriendAddRequestCallbackDelegate, IntPtr.Zero);
            // The native return codes of these registrations are not checked.
            NativeTIm.TIMSetMsgUpdateCallback(NativeTIm.tIMMsgUpdateCallbackDelegate, IntPtr.Zero);
        }

        private void OnIMMsgUpdateCallbackEvent(IntPtr jsonMsgArray, IntPtr user_data)
        {
            // The updated messages are decoded to a string and go no further.
            var str = MarshalNativeToManaged(jsonMsgArray);
        }

        private void OnIMLogCallbackCallbackEvent(TIMLogLevel tIMLogLevel, string log, IntPtr user_data)
        {

        }

        /// <summary>
        /// 好友请求
        /// </summary>
        private void OnIMFriendAddRequestCallbackEvent(IntPtr jsonFriendProfileUpdateArray, IntPtr user_data)
        {
            // The try block is empty, so the friend-add-request event has no effect.
            try
            {
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 更新好友信息
        /// </summary>
        /// <param name="jsonFriendProfileUpdateArray"></param>
        private void OnTIMUpdateFriendProfileCallbackEvent(IntPtr jsonFriendProfileUpdateArray, IntPtr user_data)
        {
            // Friend profile updates are decoded and not forwarded.
            var str = MarshalNativeToManaged(jsonFriendProfileUpdateArray);
        }

        /// <summary>
        /// 添加好友
        /// </summary>
        /// <param name="jsonIdentifierArray"></param>
        private void OnTIMOnAddFriendCallbackEvent(IntPtr jsonIdentifierArray, IntPtr user_data)
        {
            // Added friend identifiers are decoded and not forwarded.
            var str = MarshalNativeToManaged(jsonIdentifierArray);
        }

        /// <summary>
        /// 删除好友
        /// </summary>
        /// <param name="jsonIdentifierArray"></param>
        private void OnOnDeleteFriendCallbackEvent(IntPtr jsonIdentifierArray, IntPtr user_data)
        {
            // Deleted friend identifiers are decoded and not forwarded.
            var str = MarshalNativeToManaged(jsonIdentifierArray);
        }

        /// <summary>
        /// 群事件通知
        /// </summary>
        /// <param name="jsonGroupTipArray"></param>
        private void OnIMGroupTipsEventCallbackEvent(IntPtr jsonGroupTipArray, IntPtr user_data)
        {
            // Group tip events are decoded and not forwarded.
            var str = MarshalNativeToManaged(jsonGroupTipArray);
        }

        /// <summary>
        /// 签名过期
        /// </summary>
        /// <param name="jsonIdentifierArray"></param>
        private void OnTIMUserSigExpiredCallbackEvent(IntPtr jsonIdentifierArray, IntPtr user_data)
        {
            // The sign-expired event is decoded and not forwarded; the app callback properties are
            // not told.
            var str = MarshalNativeToManaged(jsonIdentifierArray);
        }


        /// <summary>
        /// 消息上传进度通知
        /// </summary>
        /// <param name="jsonMsg"></param>
        /// <param name="index"></param>
        /// <param name="cur_size"></param>
        /// <param name="total_size"></param>
        /// <param name="user_data"></param>
        private void OnIMMsgElemUploadProgressCallbackEvent(IntPtr jsonMsg, uint index, uint cur_size, uint total_size, IntPtr user_data)
        {
            // Upload progress is decoded but not passed on; index, cur_size and total_size are not
            // used.
            var str = MarshalNativeToManaged(jsonMsg);
        }

        /// <summary>
        /// 消息撤回
        /// </summary>
        /// <param name="jsonMsgLocatorArray"></param>
        private void OnIMMsgRevokeCallbackEvent(IntPtr jsonMsgLocatorArray, IntPtr user_data)
        {
            // A revoke is not parsed. The raw JSON, or null for a null pointer, goes straight to
            // both EventServer methods.
            var str = MarshalNativeToManaged(jsonMsgLocatorArray);

            //通知app服务器
            EventServer eventServer = new EventServer();

            eventServer.SendIMSeqMsg(str);
            eventServer.Director_SendIMSeqMsg(str);


        }

        /// <summary>
        /// 已读接受回调
        /// </summary>
        /// <param name="jsonMsgReadedReceiptArray"></param>
        private void OnIMMsgReadedReceiptCallbackEvent(IntPtr jsonMsgReadedReceiptArray, IntPtr user_data)
        {
            // Read receipts are decoded and not forwarded.
            var str = MarshalNativeToManaged(jsonMsgReadedReceiptArray);
        }

        /// <summary>
        /// 收到新消息回调
        /// </summary>
        /// <param name="jsonMsgArray"></param>
        /// <param name="user_data"></param>
        private void OnTIMRecvNewMsgCallbackEvent(IntPtr jsonMsgArray, IntPtr user_data)
        {
            // A null pointer or empty text skips the whole handler, including the app callback.
            var str = MarshalNativeToManaged(jsonMsgArray);
            if (!string.IsNullOrEmpty(str))
            {
                try
                {
                    // If the text is the JSON null, messages is null, and the Count read below
                    // throws into the catch.
                    var messages = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Message>>(str);
                    // Only the first element of the first message decides how the whole batch is
                    // routed. An empty batch or a first message without elements has no type to
                    // route by, so it skips the event server but still reaches the app callback.
                    var item = messages.Count > 0 && messages[0].Message_Elem_Array?.Count > 0 ? messages[0].Message_Elem_Array[0] : null;
                    if (item?.Elem_Type == TIMElemType.kTIMElem_Text || item?.Elem_Type == TIMElemType.kTIMElem_Image)
                    {
                        EventServer eventServer = new EventServer();
                        // Both calls get the full JSON batch, including any later messages whose
                        // element types differ from the first.
                        eventServer.SendMsg(str);
                        eventServer.Director_SendMsg(str);
                    }
                    else if (item?.Elem_Type == TIMElemType.kTIMElem_GroupReport)
                    {
                        EventServer eventServer = new EventServer();
                        // A group report batch goes only to the group system method, not to the
                        // director method.
                        eventServer.SendIM_MessageGroupSystemMsg(str);
                    }
                    // The app receives every parsed batch, whatever type decided the EventServer
                    // routing above.
                    tIMsgCallback?.OnTIMRecvNewMsg(messages);

                }
                catch (Exception)
                {

                }
            }

        }

        /// <summary>
        /// Copies count bytes one at a time through pointers after checking the bounds. Each failed
        /// check throws an ArgumentException without a message. For example, a source of 10 bytes
        /// with sourceOffset 4 allows count up to 6, and count 7 throws.
        /// </summary>
        public static void Copy(byte[] source, int sourceOffset, byte[] target, int targetOffset, int count)
        {
            if (source == null || target == null)
            {
                // Null arrays are refused before any length is read.
                throw new System.ArgumentException();
            }
            // 要复制的字节数
            int available = 0;
            // 检查数据是否合法
            if (sourceOffset < 0 || targetOffset < 0 || count < 0)
            {
                // Negative offsets or a negative count are refused. A count of 0 passes every
                // check and copies nothing.
                throw new System.ArgumentException();
            }
            // 检测源数组是否有效
            available = source.Length - sourceOffset;
            // available holds the number of bytes from sourceOffset to the end of the source.
            if (available < count)
            {
                throw new System.ArgumentException();
            }
            // 检测目标数组是否有效
            available = target.Length - targetOffset;
            if (available < count)
            {
                // The target check uses the same rule: bytes from targetOffset to the end of the
                // target must be at least count.
                throw new System.ArgumentException();
            }
            // Requires the project to allow unsafe code.
            unsafe
            {
                // 移动指针
                fixed (byte* sp = source, tp = target)
                {
                    // fixed pins both arrays, so the garbage collector cannot move them while the
                    // raw pointers are in use.
                    byte* src = sp + sourceOffset;
                    byte* tar = tp + targetOffset;
                    // 拷贝字节
                    for (int i = 0; i < count; i++)
                    {
                        *tar = *src;
                        // The copy runs from low to high addresses. If source and target are the
                        // same array and the target range starts inside the source range after
                        // sourceOffset, later reads see bytes this loop already wrote.
                        tar++;
                        src++;
                    }
                }
            }
        }

        private static string PtrToString(IntPtr intPtr)
        {
            // Reads up to the first zero byte using the system ANSI code page. IntPtr.Zero gives
            // null.
            return Marshal.PtrToStringAnsi(intPtr);
        }




        /// <summary>
        /// 传入指针#（其中指向的字符串必须是utf-8）素组
        /// </summary>
        /// <param name="pNativeData"></param>
        /// <returns></returns>
        public string MarshalNativeToManaged(IntPtr pNativeData)
        {
            // Null pointers give null and zero-length strings give "". Callers that test str != ""
            // therefore still let null through.
            if (pNativeData == IntPtr.Zero)
                return null;
            // Length is the number of bytes before the terminator. For example, bytes 68 69 00
            // give size 2, which decodes to "hi".
            int size = GetNativeDataSize(pNativeData);
            if (size == 0)
                return "";
            var bytes = new byte[size];
            // Copies the bytes into managed memory first, so the native buffer can be freed or
            // reused once this returns.
            Marshal.Copy(pNativeData, bytes, 0, size);
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// 获取指针里字符串长度
        /// </summary>
        /// <param name="ptr">指针</param>
        /// <returns>字节长度</returns>
        public int GetNativeDataSize(IntPtr ptr)
        {
            var dataSize = 0;
            // ReadByte returns a byte, so > 0 means not zero. The scan has no upper bound and
            // needs a zero-terminated buffer.
            while (Marshal.ReadByte(ptr, dataSize) > 0)
            {
                dataSize++;
            }
            // Counts bytes, not characters. A multi-byte UTF-8 character adds more than one to the
            // count.
            return dataSize;
        }




        /// <summary>
        /// A static initializer, so it is set before GetInstance can first lock on it, even though
        /// it is declared last.
        /// </summary>
        private static object lockobj = new object();
    }
}
