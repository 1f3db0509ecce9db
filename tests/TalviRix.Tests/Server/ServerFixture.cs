using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;

using MeldaVex.DapperFramework.Users;
using TalviRix.Client.Accessors;
using TalviRix.Client.Common;
using TImSdk;

using Xunit;

namespace TalviRix.Tests.Server
{
    /// <summary>
    /// Starts the backend stand-in (stubs/TalviRixServer, built by `dotnet build TalviRix.sln`) on
    /// a free loopback port with its test-only endpoints open, and stops it on Dispose. Use it as
    /// an xunit class or collection fixture; point the client at BaseAddress and WsAddress.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        private readonly Process process;
        private readonly StringBuilder log = new StringBuilder();

        public int Port { get; }
        public string BaseAddress => $"http://127.0.0.1:{Port}/";
        public string WsAddress => $"ws://127.0.0.1:{Port}/socket/Connect";

        /// <summary>What the server has written so far (SMS codes are logged here too).</summary>
        public string Log { get { lock (log) return log.ToString(); } }

        public ServerFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var info = new ProcessStartInfo("dotnet", $"\"{FindServer()}\" --urls {BaseAddress.TrimEnd('/')} --TestEndpoints true")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            info.EnvironmentVariables["DOTNET_CLI_TELEMETRY_OPTOUT"] = "1";
            process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            for (var until = DateTime.Now.AddSeconds(60); ; Thread.Sleep(200))
            {
                try
                {
                    using (var client = new TcpClient()) client.Connect(IPAddress.Loopback, Port);
                    return;
                }
                catch (SocketException) when (DateTime.Now < until && !process.HasExited) { }
                catch (SocketException)
                {
                    Dispose();
                    throw new InvalidOperationException("The server stand-in did not start:\n" + Log);
                }
            }
        }

        private static string FindServer()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "TalviRix.sln")))
                dir = dir.Parent;
            var bin = Path.Combine(dir?.FullName ?? ".", "stubs", "TalviRixServer", "bin");
#if DEBUG
            var order = new[] { "Debug", "Release" };
#else
            var order = new[] { "Release", "Debug" };
#endif
            foreach (var config in order)
            {
                var dll = Path.Combine(bin, config, "net10.0", "TalviRixServer.dll");
                if (File.Exists(dll)) return dll;
            }
            throw new FileNotFoundException("Build the server stand-in first (dotnet build TalviRix.sln).", bin);
        }

        /// <summary>
        /// Points the client's settings at this server; an HttpAccessor made after this call talks
        /// to it, and so does the IM SDK stand-in from its next init (IMSDK_SERVER).
        /// </summary>
        public void PointClientAtMe(string apiAddress = null)
        {
            var settings = (ApplicationSettingsBase)typeof(HttpAccessor).Assembly.GetType("TalviRix.Client.Properties.Settings").GetProperty("Default").GetValue(null);
            settings["TalviRixApi_Address"] = apiAddress ?? BaseAddress;
            settings["TalviRixWs_Address"] = WsAddress;
            Environment.SetEnvironmentVariable("IMSDK_SERVER", BaseAddress);
        }

        /// <summary>
        /// One call of the IM SDK stand-in's loopback protocol (stubs/TalviRixServer/ImApi.cs), as
        /// another member's client makes it: the reply's result code and its data.
        /// </summary>
        public (int Code, string Data) Im(string op, object body)
        {
            using (var web = new WebClient { Encoding = Encoding.UTF8 })
            {
                web.Headers[HttpRequestHeader.ContentType] = "application/json";
                var reply = web.UploadString(BaseAddress + "im/" + op, JToken.FromObject(body).ToString());
                var nl = reply.IndexOf('\n');
                return (int.Parse(reply.Substring(0, nl)), reply.Substring(nl + 1));
            }
        }

        /// <summary>A plain JSON POST; the reply envelope as parsed.</summary>
        public JObject Post(string path, object body, string token = null) => Send(path, body == null ? "" : JToken.FromObject(body).ToString(), token);

        /// <summary>A plain GET; the reply envelope as parsed.</summary>
        public JObject Get(string path, string token = null) => Send(path, null, token);

        private JObject Send(string path, string json, string token)
        {
            using (var web = new WebClient { Encoding = Encoding.UTF8 })
            {
                if (token != null) web.Headers[HttpRequestHeader.Authorization] = "Bearer " + token;
                if (json == null) return JObject.Parse(web.DownloadString(BaseAddress + path));
                web.Headers[HttpRequestHeader.ContentType] = "application/json";
                return JObject.Parse(web.UploadString(BaseAddress + path, json));
            }
        }

        /// <summary>Initializes the IM SDK and logs this member in, as LoginModuleAbstract does after sign-in.</summary>
        public async Task<TImSdkService> ImLogin(HttpAccessor member)
        {
            PointClientAtMe();
            var id = member.TalviRixUser.UserGuId;
            var sdk = await member.PullInitialize(new TalviRixInitialize { UserGuid = id });
            TimSdkExtension.Config(sdk.IMUserSign, sdk.SdkAppId);
            TimSdkExtension.InitTim();
            Assert.Equal(0, TImSdkService.GetInstance.Login(id, id).Code);
            return TImSdkService.GetInstance;
        }

        /// <summary>This member's IM client in another process: its session on the IM stand-in.</summary>
        public string ImPeer(HttpAccessor member) => Im("login", new { user = member.TalviRixUser.UserGuId, sig = "sig" }).Data;

        /// <summary>What reaches that session ("kind JSON" lines) until that many lines of this kind have arrived.</summary>
        public List<string> ImPollUntil(string session, string kind, int count = 1)
        {
            var lines = new List<string>();
            for (var until = DateTime.Now.AddSeconds(30); lines.Count(l => l.StartsWith(kind + " ")) < count;)
            {
                Assert.True(DateTime.Now < until, "no " + kind);
                var (code, data) = Im("poll", new { session });
                Assert.Equal(0, code);
                lines.AddRange(data.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
            }
            return lines;
        }

        public void Dispose()
        {
            try
            {
                if (!process.HasExited) { process.Kill(); process.WaitForExit(5000); }
            }
            catch (InvalidOperationException) { }
            process.Dispose();
        }
    }

    /// <summary>
    /// Tests that point the client's settings at one shared server, or log the IM singleton in,
    /// run one at a time in this collection.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class ClientCollection : ICollectionFixture<ServerFixture>
    {
        public const string Name = "Client";
    }
}
