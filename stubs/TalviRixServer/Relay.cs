// Stand-in for the TalviRix backend: the WebSocket at /socket/Connect. It relays each
// WSMessageInfo text frame to its receivers (SocketCommand.ReceiverUserGuid) or, when there are
// none, to the other connections in the same meeting, and sends nothing of its own. A connection
// is known by ?userGuid=&meetId= (or the login token), else by what its first message says.
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalviRixServer
{
    public static class Relay
    {
        private class Conn
        {
            public WebSocket Socket;
            public string UserGuId;
            public string MeetId;
            public readonly SemaphoreSlim SendLock = new(1, 1);
        }

        private static readonly ConcurrentDictionary<Conn, byte> Conns = new();

        public static void Map(WebApplication app, Store store)
        {
            store.IsOnline = (guid, meetId) => Conns.Keys.Any(c => c.UserGuId == guid && (c.MeetId == null || c.MeetId == meetId));
            app.Map("socket/Connect/{userGuid?}/{meetId?}", async ctx =>
            {
                if (!ctx.WebSockets.IsWebSocketRequest) { ctx.Response.StatusCode = 400; return; }
                var q = ctx.Request.Query;
                string Pick(params string[] keys) =>
                    keys.Select(k => (string)ctx.Request.RouteValues[k] ?? q.FirstOrDefault(kv => kv.Key.Equals(k, StringComparison.OrdinalIgnoreCase)).Value.ToString())
                        .FirstOrDefault(v => !string.IsNullOrEmpty(v));
                var conn = new Conn { UserGuId = Pick("userGuid", "userId", "uid"), MeetId = Pick("meetId") };
                if (conn.UserGuId == null)
                    lock (store.Gate) conn.UserGuId = store.UserByToken(Api.Token(ctx.Request))?.UserGuId;
                conn.Socket = await ctx.WebSockets.AcceptWebSocketAsync();
                Conns[conn] = 0;
                try { await Receive(conn); }
                finally { Conns.TryRemove(conn, out _); }
            });
        }

        private static async Task Receive(Conn conn)
        {
            var buffer = new byte[16 * 1024];
            var text = new MemoryStream();
            while (conn.Socket.State == WebSocketState.Open)
            {
                WebSocketReceiveResult r;
                try { r = await conn.Socket.ReceiveAsync(buffer, CancellationToken.None); }
                catch (WebSocketException) { return; }
                if (r.MessageType == WebSocketMessageType.Close)
                {
                    await conn.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                    return;
                }
                text.Write(buffer, 0, r.Count);
                if (!r.EndOfMessage) continue;
                var frame = Encoding.UTF8.GetString(text.ToArray());
                text.SetLength(0);
                if (r.MessageType == WebSocketMessageType.Text)
                    await Route(conn, frame);
            }
        }

        private static async Task Route(Conn from, string frame)
        {
            JObject msg;
            try { msg = JObject.Parse(frame); }
            catch (JsonException) { return; }
            // The receivers' handlers read both lists without a null check: send arrays, never null.
            if (msg.GetValue("SocketCommand", StringComparison.OrdinalIgnoreCase) is not JObject cmd)
                msg["SocketCommand"] = cmd = new JObject();
            var receivers = List(cmd, "ReceiverUserGuid");
            List(cmd, "OperatingUserGuid");
            var meetId = (string)cmd.GetValue("MeetId", StringComparison.OrdinalIgnoreCase);
            from.UserGuId ??= (string)cmd.GetValue("SendUserGuid", StringComparison.OrdinalIgnoreCase);
            from.MeetId ??= meetId;
            meetId ??= from.MeetId;

            var targets = receivers.Count > 0
                ? Conns.Keys.Where(c => receivers.Contains(c.UserGuId) && (c.MeetId == null || meetId == null || c.MeetId == meetId))
                : Conns.Keys.Where(c => c != from && meetId != null && c.MeetId == meetId);
            var bytes = Encoding.UTF8.GetBytes(msg.ToString(Formatting.None));
            foreach (var c in targets.ToList())
            {
                await c.SendLock.WaitAsync();
                try { await c.Socket.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None); }
                catch (Exception ex) when (ex is WebSocketException || ex is ObjectDisposedException) { }
                finally { c.SendLock.Release(); }
            }
        }

        /// <summary>The named list of the command as strings, an empty array put in its place when missing.</summary>
        private static List<string> List(JObject cmd, string name)
        {
            var p = cmd.Properties().FirstOrDefault(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (p == null || p.Value.Type != JTokenType.Array)
            {
                if (p != null) p.Remove();
                cmd[name] = new JArray();
                return new List<string>();
            }
            return p.Value.Select(v => (string)v).Where(v => v != null).ToList();
        }
    }
}
