using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace TalviRix.Tests.Elder
{
    /// <summary>
    /// A one-request HTTP server on a free loopback port: records what it got, answers reply.
    /// </summary>
    internal sealed class Loopback : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public Loopback()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Address = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            listener.Prefixes.Add(Address);
            listener.Start();
        }

        public string Address { get; }

        /// <summary>Answers the next request with reply; gives its path, Authorization header and body.</summary>
        public async Task<(string Path, string Authorization, string Body)> Serve(string reply)
        {
            var context = await listener.GetContextAsync();
            string body;
            using (var reader = new StreamReader(context.Request.InputStream))
                body = reader.ReadToEnd();
            var bytes = System.Text.Encoding.UTF8.GetBytes(reply);
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
            return (context.Request.Url.AbsolutePath, context.Request.Headers["Authorization"], body);
        }

        public void Dispose() => listener.Close();
    }
}
