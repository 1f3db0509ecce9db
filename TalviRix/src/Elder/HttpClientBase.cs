using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using MeldaVex.DapperFramework.Entity;
using Newtonsoft.Json;
using WebSocket4Net;

namespace TalviRix.Elder
{
    /// <summary>
    /// The REST and WebSocket client of one signed-in user. Relative urls resolve against
    /// ApiAddress; once TalviRixUser carries a token, every request sends it as
    /// "Authorization: Bearer {token}". Replies are parsed whatever their HTTP status, since the
    /// server reports errors in the JSON envelope.
    /// </summary>
    public class HttpClientBase
    {
        private static readonly HttpClient httpClient = new HttpClient();

        private readonly string wsAddress;

        protected WebSocket _webSocket;

        /// <param name="apiAddress">The REST root, ending in "/".</param>
        /// <param name="wsAddress">The WebSocket url.</param>
        public HttpClientBase(Uri apiAddress, string wsAddress)
        {
            ApiAddress = apiAddress;
            this.wsAddress = wsAddress;
        }

        public Uri ApiAddress { get; set; }

        public TalviRix_User TalviRixUser { get; protected set; }

        public TalviRix_Meeting Meeting { get; protected set; }

        public TalviRix_MeetingMembersInfo MeetMember { get; protected set; }

        protected Task<T> PostAsync<T>(string url, object body)
        {
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            return SendAsync<T>(HttpMethod.Post, url, content);
        }

        protected Task<T> GetAsync<T>(string url)
        {
            return SendAsync<T>(HttpMethod.Get, url, null);
        }

        /// <summary>
        /// Posts the multipart content as it is; filePath names the file it carries.
        /// </summary>
        protected Task<T> Upload<T>(HttpContent content, string url, string filePath)
        {
            return SendAsync<T>(HttpMethod.Post, url, content);
        }

        private async Task<T> SendAsync<T>(HttpMethod method, string url, HttpContent content)
        {
            using (var request = new HttpRequestMessage(method, new Uri(ApiAddress, url)) { Content = content })
            {
                var token = TalviRixUser?.Token;
                if (!string.IsNullOrEmpty(token))
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                HttpResponseMessage sent;
                try
                {
                    sent = await httpClient.SendAsync(request).ConfigureAwait(false);
                }
                catch (HttpRequestException ex)
                {
                    // Callers tell an unreachable server by WebException.
                    throw new System.Net.WebException(ex.Message, ex);
                }
                using (var response = sent)
                {
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return JsonConvert.DeserializeObject<T>(json);
                }
            }
        }

        /// <summary>
        /// Connects the WebSocket as the current user in the current meeting and returns once it
        /// is open.
        /// </summary>
        public Task OpenWsClientAsync()
        {
            CloseWsClient();
            var url = $"{wsAddress}?userGuid={Uri.EscapeDataString(TalviRixUser?.UserGuId ?? "")}&meetId={Uri.EscapeDataString(Meeting?.MeetId ?? "")}&token={Uri.EscapeDataString(TalviRixUser?.Token ?? "")}";
            var opened = new TaskCompletionSource<bool>();
            var socket = new WebSocket(url);
            socket.Opened += (s, e) => opened.TrySetResult(true);
            socket.Error += (s, e) => opened.TrySetException(e.Exception);
            socket.Closed += (s, e) => opened.TrySetException(new InvalidOperationException("WebSocket closed before it opened."));
            socket.MessageReceived += WebSocket_MessageReceived;
            _webSocket = socket;
            socket.Open();
            return opened.Task;
        }

        public void CloseWsClient()
        {
            var socket = _webSocket;
            _webSocket = null;
            if (socket == null)
                return;
            socket.MessageReceived -= WebSocket_MessageReceived;
            if (socket.State == WebSocketState.Open || socket.State == WebSocketState.Connecting)
                socket.Close();
        }

        protected virtual void WebSocket_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
        }
    }
}
