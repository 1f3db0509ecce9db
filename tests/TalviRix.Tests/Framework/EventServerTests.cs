using System.Collections.Generic;
using TalviRix.Framework.Interface;
using Xunit;

namespace TalviRix.Tests.Framework
{
    public class EventServerTests
    {
        [Fact]
        public void Each_raise_reaches_its_own_static_event_from_any_instance()
        {
            // No subscriber: raising is silent.
            new EventServer().KickedOffline();
            new EventServer().SendMsg("none");

            var got = new List<string>();
            DelSendMsg msg = s => got.Add("msg:" + s);
            IMSeqSendMsg seq = s => got.Add("seq:" + s);
            IM_MessageSendMsg im = s => got.Add("im:" + s);
            IM_MessageGroupSystemMsg sys = s => got.Add("sys:" + s);
            Director_DelSendMsg dMsg = s => got.Add("dmsg:" + s);
            Director_IMSeqSendMsg dSeq = s => got.Add("dseq:" + s);
            Director_IM_MessageSendMsg dIm = s => got.Add("dim:" + s);
            IM_KickedOffline kicked = () => got.Add("kicked");
            EventServer.sendMsgEvent += msg;
            EventServer.sendIMSeqMsgEvent += seq;
            EventServer.sendIM_MessageSendMsgEvent += im;
            EventServer.sendIM_MessageGroupSystemMsgEvent += sys;
            EventServer.Director_sendMsgEvent += dMsg;
            EventServer.Director_sendIMSeqMsgEvent += dSeq;
            EventServer.Director_sendIM_MessageSendMsgEvent += dIm;
            EventServer.kickedOfflineEvent += kicked;
            try
            {
                new EventServer().SendMsg("1");
                new EventServer().SendIMSeqMsg("2");
                new EventServer().SendIM_MessageSendMsg("3");
                new EventServer().SendIM_MessageGroupSystemMsg("4");
                new EventServer().Director_SendMsg("5");
                new EventServer().Director_SendIMSeqMsg("6");
                new EventServer().Director_SendIM_MessageSendMsg("7");
                new EventServer().KickedOffline();
            }
            finally
            {
                EventServer.sendMsgEvent -= msg;
                EventServer.sendIMSeqMsgEvent -= seq;
                EventServer.sendIM_MessageSendMsgEvent -= im;
                EventServer.sendIM_MessageGroupSystemMsgEvent -= sys;
                EventServer.Director_sendMsgEvent -= dMsg;
                EventServer.Director_sendIMSeqMsgEvent -= dSeq;
                EventServer.Director_sendIM_MessageSendMsgEvent -= dIm;
                EventServer.kickedOfflineEvent -= kicked;
            }
            Assert.Equal(new[] { "msg:1", "seq:2", "im:3", "sys:4", "dmsg:5", "dseq:6", "dim:7", "kicked" }, got);
        }
    }
}
