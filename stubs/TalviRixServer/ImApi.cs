// Stand-in for the IM service behind the native IM SDK stand-in (stubs/ImSDK/imsdk.c): its
// logins, group messages and the events that reach each member, kept beside the meetings whose
// IMGroupId names the groups (Store.ImMembers says who is in one). The library speaks plain HTTP
// on loopback: a JSON object in, a reply whose first line is a result code (0, else the SDK's
// error code) and whose rest is its data.
//   im/login  {user, sig}        -> a session; the user's older session is kicked offline
//   im/logout {session}
//   im/send   {session, conv_id, conv_type, message} -> the message as stored (group messages only)
//   im/quit   {session, group}
//   im/poll   {session}          -> waits until something reaches the session, then one event a
//                                   line, "<kind> <JSON>": recv (messages), revoke (recalled
//                                   messages), tips (group tips) or kicked
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalviRixServer
{
    public class ImSession
    {
        public string Id, User;
        public bool Closed;
        public readonly List<string> Events = new();
        public readonly SemaphoreSlim Signal = new(0, 1);

        /// <summary>Queues an event line and wakes the poll; the caller holds Store.Gate.</summary>
        public void Add(string line)
        {
            Events.Add(line);
            if (Signal.CurrentCount == 0) Signal.Release();
        }
    }

    public static class ImApi
    {
        // The SDK's codes: bad parameters, not logged in, not a group member, muted.
        private const int ParamError = -4, NotLoggedIn = 6014, NotMember = 10007, Muted = 10017;
        private const int GroupConv = 2, ImageElem = 1;
        private static readonly string[] ImageUrls = { "image_elem_thumb_url", "image_elem_large_url", "image_elem_orig_url" };

        public static void Map(WebApplication app, Store store)
        {
            Post(app, store, "im/login", rq =>
            {
                var user = (string)rq["user"];
                if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty((string)rq["sig"]))
                    return Reply(ParamError);
                foreach (var old in store.ImSessions.Where(s => s.User == user && !s.Closed))
                    Close(old, "kicked {}");
                var session = new ImSession { Id = Store.NewToken(), User = user };
                store.ImSessions.Add(session);
                return Reply(0, session.Id);
            });

            Post(app, store, "im/logout", rq =>
            {
                var s = Find(store, rq);
                if (s == null)
                    return Reply(NotLoggedIn);
                Close(s, null);
                return Reply(0);
            });

            Post(app, store, "im/send", rq =>
            {
                var s = Find(store, rq);
                if (s == null)
                    return Reply(NotLoggedIn);
                var group = (string)rq["conv_id"];
                if ((int?)rq["conv_type"] != GroupConv || string.IsNullOrEmpty(group) || rq["message"]?["message_elem_array"] is not JArray elems)
                    return Reply(ParamError);
                if (!store.ImMembers.Contains((group, s.User)))
                    return Reply(NotMember);
                if (store.Mutes.TryGetValue((group, s.User), out var until) && DateTime.Now < until)
                    return Reply(Muted);
                if (!store.ImMessages.TryGetValue(group, out var list))
                    store.ImMessages[group] = list = new List<JObject>();
                var msg = new JObject
                {
                    ["message_conv_id"] = group,
                    ["message_conv_type"] = GroupConv,
                    ["message_sender"] = s.User,
                    ["message_sender_profile"] = new JObject { ["user_profile_identifier"] = s.User, ["user_profile_nick_name"] = store.ImNick(group, s.User) },
                    ["message_seq"] = list.Count + 1,
                    ["message_server_time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                    ["message_elem_array"] = new JArray(elems.OfType<JObject>().Select(Elem)),
                };
                list.Add(msg);
                store.ImPush(store.ImGroupMembers(group).Where(u => u != s.User), "recv", new JArray(msg));
                return Reply(0, msg.ToString(Formatting.None));
            });

            Post(app, store, "im/quit", rq =>
            {
                var s = Find(store, rq);
                if (s == null)
                    return Reply(NotLoggedIn);
                return Reply(store.ImMembers.Remove(((string)rq["group"], s.User)) ? 0 : NotMember);
            });

            app.MapPost("im/poll", async ctx =>
            {
                var rq = await Api.ReadBody(ctx.Request) as JObject;
                ImSession s;
                lock (store.Gate) s = store.ImSessions.FirstOrDefault(x => x.Id == (string)rq?["session"]);
                string reply = null;
                for (var until = DateTime.Now.AddSeconds(20); s != null && reply == null;)
                {
                    lock (store.Gate)
                    {
                        if (s.Events.Count > 0)
                        {
                            reply = Reply(0, string.Join("\n", s.Events));
                            s.Events.Clear();
                            s.Signal.Wait(0);
                        }
                        if (s.Closed)
                        {
                            store.ImSessions.Remove(s);
                            reply ??= Reply(NotLoggedIn);
                        }
                    }
                    var left = until - DateTime.Now;
                    if (reply == null && (left <= TimeSpan.Zero || !await s.Signal.WaitAsync(left)))
                        reply = Reply(0);
                }
                await Write(ctx, reply ?? Reply(NotLoggedIn));
            });
        }

        /// <summary>An element as sent, without its null members; an image stays where it is, so its URLs are its path.</summary>
        private static JObject Elem(JObject e)
        {
            var elem = new JObject(e.Properties().Where(p => p.Value.Type != JTokenType.Null));
            if ((int?)elem.GetValue("elem_type", StringComparison.OrdinalIgnoreCase) == ImageElem
                && elem.GetValue("image_elem_orig_path", StringComparison.OrdinalIgnoreCase) is JValue path)
                foreach (var url in ImageUrls) elem[url] = path;
            return elem;
        }

        private static ImSession Find(Store store, JObject rq) =>
            store.ImSessions.FirstOrDefault(s => !s.Closed && s.Id == (string)rq?["session"]);

        /// <summary>Ends a session: its poll gets the last event, if any, then is told it is logged out.</summary>
        private static void Close(ImSession s, string last)
        {
            s.Closed = true;
            s.Events.Clear();
            if (last != null) s.Events.Add(last);
            if (s.Signal.CurrentCount == 0) s.Signal.Release();
        }

        private static string Reply(int code, string data = "") => code + "\n" + data;

        private static void Post(WebApplication app, Store store, string route, Func<JObject, string> handler) =>
            app.MapPost(route, async ctx =>
            {
                var rq = await Api.ReadBody(ctx.Request) as JObject;
                string reply;
                lock (store.Gate) reply = handler(rq);
                await Write(ctx, reply);
            });

        private static Task Write(HttpContext ctx, string reply)
        {
            var bytes = Encoding.UTF8.GetBytes(reply);
            ctx.Response.ContentType = "text/plain; charset=utf-8";
            ctx.Response.ContentLength = bytes.Length;
            return ctx.Response.Body.WriteAsync(bytes, 0, bytes.Length);
        }
    }
}
