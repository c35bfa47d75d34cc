// Stand-in for Unity's WWWForm and UnityWebRequest: real HTTP through HttpClient. A form with binary data goes as
// multipart/form-data, otherwise URL-encoded. StandIn.HostAddresses maps a host name to a base address on this
// machine (e.g. "api.trello.com" -> "http://127.0.0.1:5055") so the game's URLs reach a local server.
// Leaves out other verbs, upload handlers, certificates, redirects and progress.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// A form becomes HttpContent when Post builds the request. SendWebRequest starts the
    /// HttpClient send at once, and the operation is done when that task completes.
    /// </summary>
    public class WWWForm
    {
        internal readonly List<(string Name, string Value)> Fields = new List<(string, string)>();
        internal readonly List<(string Name, byte[] Data, string FileName, string MimeType)> Files = new List<(string, byte[], string, string)>();

        public void AddField(string fieldName, string value) => Fields.Add((fieldName, value ?? ""));

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            Files.Add((fieldName, contents, fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
        }

        internal HttpContent ToContent()
        {
            if (Files.Count == 0)
            {
                var pairs = new List<KeyValuePair<string, string>>();
                foreach (var (name, value) in Fields)
                {
                    pairs.Add(new KeyValuePair<string, string>(name, value));
                }
                return new FormUrlEncodedContent(pairs);
            }
            var multipart = new MultipartFormDataContent();
            foreach (var (name, value) in Fields)
            {
                multipart.Add(new StringContent(value), name);
            }
            foreach (var (name, data, fileName, mimeType) in Files)
            {
                var file = new ByteArrayContent(data);
                file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(mimeType);
                multipart.Add(file, name, fileName);
            }
            return multipart;
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; } = new byte[0];

        public string text => System.Text.Encoding.UTF8.GetString(data);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly Task _task;

        internal UnityWebRequestAsyncOperation(Task task) => _task = task;

        public override bool isDone => _task.IsCompleted;
    }

    public class UnityWebRequest
    {
        private static readonly HttpClient _client = new HttpClient();
        private readonly HttpContent _content;
        private volatile bool _done;

        private UnityWebRequest(string url, string method, HttpContent content)
        {
            this.url = url;
            this.method = method;
            _content = content;
        }

        public string url { get; set; }

        public string method { get; set; }

        public bool chunkedTransfer { get; set; }

        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();

        public long responseCode { get; private set; }

        public string error { get; private set; }

        public bool isNetworkError { get; private set; }

        public bool isHttpError => responseCode >= 400;

        public bool isDone => _done;

        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, "POST", formData.ToContent());

        /// <summary>
        /// Calling this twice sends the request again here, where Unity throws an
        /// InvalidOperationException for a request already sent.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation(Send());

        /// <summary>
        /// The response fields and the done flag are set on a thread-pool thread at any moment,
        /// unlike Unity, which updates a request on the main thread between frames.
        /// </summary>
        private async Task Send()
        {
            try
            {
                var request = new HttpRequestMessage(new HttpMethod(method), MapHost(url)) { Content = _content };
                request.Headers.TransferEncodingChunked = chunkedTransfer;
                using var response = await _client.SendAsync(request).ConfigureAwait(false);
                responseCode = (long)response.StatusCode;
                downloadHandler.data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}";
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is UriFormatException || e is InvalidOperationException)
            {
                isNetworkError = true;
                error = e.Message;
            }
            finally
            {
                _done = true;
            }
        }

        private static string MapHost(string url)
        {
            var uri = new Uri(url);
            return StandIn.HostAddresses.TryGetValue(uri.Host, out var address)
                ? address.TrimEnd('/') + uri.PathAndQuery
                : url;
        }
    }
}
