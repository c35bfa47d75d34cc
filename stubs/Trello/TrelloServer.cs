// Small working replacement for Trello's card API, on loopback: POST /1/cards/ makes a card and answers its id
// as JSON; POST /1/cards/{id}/attachments adds an attachment to it. It keeps what it got. No boards, lists,
// authentication or other endpoints.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Trello
{
    public class TrelloCard
    {
        public string Id;
        public Dictionary<string, string> Fields = new Dictionary<string, string>();
        public List<byte[]> Attachments = new List<byte[]>();
    }

    public class TrelloServer : IDisposable
    {
        private HttpListener _listener;
        private readonly Thread _thread;

        public List<TrelloCard> Cards { get; } = new List<TrelloCard>();
        public string Address { get; }

        public TrelloServer(int port = 0)
        {
            for (var attempt = 1; ; attempt++)
            {
                var listening = port == 0 ? FreePort() : port;
                _listener = new HttpListener();
                _listener.Prefixes.Add($"http://127.0.0.1:{listening}/");
                try
                {
                    _listener.Start();
                    Address = $"http://127.0.0.1:{listening}";
                    break;
                }
                catch (HttpListenerException) when (port == 0 && attempt < 5)
                {
                    // another program took the free port before this listener could: try another
                }
            }
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Handle(context);
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath.TrimEnd('/');
            byte[] body;
            using (var memory = new MemoryStream())
            {
                context.Request.InputStream.CopyTo(memory);
                body = memory.ToArray();
            }
            string answer = null;
            lock (Cards)
            {
                var attachment = Regex.Match(path, "^/1/cards/([^/]+)/attachments$");
                if (context.Request.HttpMethod == "POST" && path == "/1/cards")
                {
                    var card = new TrelloCard { Id = Guid.NewGuid().ToString("N").Substring(0, 24) };
                    foreach (var part in ReadForm(context.Request.ContentType, body))
                    {
                        card.Fields[part.Key] = Encoding.UTF8.GetString(part.Value);
                    }
                    Cards.Add(card);
                    // Trello answers with the whole card object (its list, board, url and more);
                    // this stub answers only the id and the name.
                    answer = $"{{\"id\":\"{card.Id}\",\"name\":\"{card.Fields.GetValueOrDefault("name")}\"}}";
                }
                else if (context.Request.HttpMethod == "POST" && attachment.Success)
                {
                    var card = Cards.Find(c => c.Id == attachment.Groups[1].Value);
                    if (card != null)
                    {
                        foreach (var part in ReadForm(context.Request.ContentType, body))
                        {
                            if (part.Key == "file")
                            {
                                card.Attachments.Add(part.Value);
                            }
                        }
                        // The answer holds only a fresh id and the card id, while Trello's
                        // attachment answer also describes the stored file.
                        answer = $"{{\"id\":\"{Guid.NewGuid():N}\",\"cardId\":\"{card.Id}\"}}";
                    }
                }
            }
            context.Response.StatusCode = answer == null ? 404 : 200;
            var bytes = Encoding.UTF8.GetBytes(answer ?? "not found");
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static IEnumerable<KeyValuePair<string, byte[]>> ReadForm(string contentType, byte[] body)
        {
            var boundary = Regex.Match(contentType ?? "", "boundary=\"?([^\";]+)\"?");
            if (!boundary.Success)
            {
                foreach (var pair in Encoding.UTF8.GetString(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    var parts = pair.Split('=', 2);
                    yield return new KeyValuePair<string, byte[]>(WebUtility.UrlDecode(parts[0]),
                        Encoding.UTF8.GetBytes(parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : ""));
                }
                yield break;
            }
            var text = Encoding.Latin1.GetString(body);
            foreach (var section in text.Split("--" + boundary.Groups[1].Value))
            {
                var headerEnd = section.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                var name = Regex.Match(section, "name=\"?([^\";\r\n]+)\"?");
                if (headerEnd < 0 || !name.Success)
                {
                    continue;
                }
                var content = section.Substring(headerEnd + 4);
                if (content.EndsWith("\r\n"))
                {
                    content = content.Substring(0, content.Length - 2);
                }
                yield return new KeyValuePair<string, byte[]>(name.Groups[1].Value, Encoding.Latin1.GetBytes(content));
            }
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}
