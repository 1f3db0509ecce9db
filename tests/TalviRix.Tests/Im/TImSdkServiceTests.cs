using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TalviRix.Framework.Interface;
using TImSdk;
using Xunit;

namespace TalviRix.Tests.Im
{
    /// <summary>
    /// Instant messaging through TImSdkService as the client joins it (TimSdkExtension.Config, then
    /// InitTImSdk and Login; chat sends to the meeting's group and reads EventServer's events), on
    /// the native IM SDK stand-in libImSDK.so. Config.json is read from the working directory.
    /// </summary>
    [Collection(TalviRix.Tests.Server.ClientCollection.Name)]
    public class TImSdkServiceTests
    {
        private const string User = "im-user";

        private static TImSdkService LoggedIn()
        {
            var tim = TImSdkService.GetInstance;
            tim.ConfigSetting.sdkInfo.userSign = "sign";
            tim.ConfigSetting.sdkInfo.sdkAppID = 1400000001;
            Assert.Equal(0, tim.InitTImSdk().Code);
            Assert.Equal(0, tim.Login(User, User).Code);
            return tim;
        }

        [Fact]
        public void Init_is_refused_without_sdkAppID_or_userSign_and_then_logs_in()
        {
            var tim = TImSdkService.GetInstance;
            var info = tim.ConfigSetting.sdkInfo;
            info.sdkAppID = 1400000001;
            info.userSign = "";
            Assert.Equal(-1, tim.InitTImSdk().Code);
            info.userSign = "sign";
            info.sdkAppID = 0;
            Assert.Equal(-1, tim.InitTImSdk().Code);
            LoggedIn();
        }

        [Fact]
        public void Text_and_image_sent_to_a_group_are_received_and_listed()
        {
            var tim = LoggedIn();
            var received = new BlockingCollection<string>();
            var sent = new BlockingCollection<string>();
            var listed = new ListCallback();
            DelSendMsg onReceived = received.Add;
            IM_MessageSendMsg onSent = sent.Add;
            EventServer.sendMsgEvent += onReceived;
            EventServer.sendIM_MessageSendMsgEvent += onSent;
            tim.tIMsgCallback = listed;
            try
            {
                const string group = "group-chat";
                tim.TIMMsgSendTextMsg(group, TIMConvType.TIM_CONV_TYPE_GROUP, "你好 \"all\"", 0);
                var text = Take<List<Message>>(received).Single();
                Assert.Equal("你好 \"all\"", ((TextElem)text.Message_Elem_Array[0]).Text_Elem_Content);
                Assert.Equal(User, text.Message_Sender);
                Assert.NotNull(text.Message_Sender_Profile.User_Profile_Nick_Name);
                Assert.Equal(text.Message_Seq, Take<Message>(sent).Message_Seq);

                tim.TIMMsgSendImageMsg(group, TIMConvType.TIM_CONV_TYPE_GROUP, "Vimx_BQ_Image/1.png", 0);
                var image = (ImageElem)Take<List<Message>>(received)[0].Message_Elem_Array[0];
                Assert.Equal(TIMElemType.TIM_ELEM_TYPE_IMAGE, image.Elem_Type);
                Assert.Equal("Vimx_BQ_Image/1.png", image.Image_Elem_Thumb_Url);

                Assert.Equal(0, tim.TIMMsgGetMsgList(group, TIMConvType.TIM_CONV_TYPE_GROUP, new MsgGetMsgListParam()).Code);
                Assert.True(listed.Lists.TryTake(out var list, 5000));
                Assert.Equal(new[] { TIMElemType.kTIMElem_Image, TIMElemType.kTIMElem_Text }, list.Select(m => m.Message_Elem_Array[0].Elem_Type).ToArray());
            }
            finally
            {
                EventServer.sendMsgEvent -= onReceived;
                EventServer.sendIM_MessageSendMsgEvent -= onSent;
                tim.tIMsgCallback = null;
            }
        }

        [Fact]
        public void A_quit_group_is_no_longer_delivered()
        {
            var tim = LoggedIn();
            var received = new BlockingCollection<string>();
            DelSendMsg onReceived = received.Add;
            EventServer.sendMsgEvent += onReceived;
            try
            {
                Assert.Equal(0, tim.TIMGroupQuit("group-left").Code);
                tim.TIMMsgSendTextMsg("group-left", TIMConvType.TIM_CONV_TYPE_GROUP, "after quit", 0);
                tim.TIMMsgSendTextMsg("group-stayed", TIMConvType.TIM_CONV_TYPE_GROUP, "still here", 0);
                // Callbacks come in call order, so the message to the group left would be first.
                var first = (TextElem)Take<List<Message>>(received)[0].Message_Elem_Array[0];
                Assert.Equal("still here", first.Text_Elem_Content);
            }
            finally
            {
                EventServer.sendMsgEvent -= onReceived;
            }
        }

        private static T Take<T>(BlockingCollection<string> events)
        {
            Assert.True(events.TryTake(out var json, 5000), "no callback");
            return JsonConvert.DeserializeObject<T>(json);
        }

        private class ListCallback : ITIMsgCallback
        {
            public readonly BlockingCollection<List<Message>> Lists = new BlockingCollection<List<Message>>();
            public void OnTIMRecvNewMsg(List<Message> messInfo) { }
            public void OnTIMMsgGetMsgList(List<Message> messInfo) => Lists.Add(messInfo);
        }
    }
}
