// Small working replacement for Twitch's IRC chat server, on loopback: it takes NICK (answers 001), JOIN and
// PART of channels, answers PING with PONG, and relays PRIVMSG to every client in the channel. A run or a test
// sends viewers' messages with Say. No authentication, capabilities, tags or rate limits.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TwitchChat
{
    public class TwitchChatServer : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly List<Client> _clients = new List<Client>();

        public int Port { get; }

        public TwitchChatServer(int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public bool HasJoined(string channel)
        {
            lock (_clients)
            {
                return _clients.Exists(c => c.Channels.Contains(Channel(channel)));
            }
        }

        public void Say(string channel, string viewer, string message)
        {
            Send(Channel(channel), $":{viewer}!{viewer}@{viewer}.tmi.twitch.tv PRIVMSG #{Channel(channel)} :{message}");
        }

        // IRC channel names don't depend on case; Twitch's are lower case
        private static string Channel(string name)
        {
            return name.TrimStart('#').ToLowerInvariant();
        }

        private void Send(string channel, string line)
        {
            lock (_clients)
            {
                foreach (var client in _clients.FindAll(c => c.Channels.Contains(channel)))
                {
                    client.Write(line);
                }
            }
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient socket;
                try
                {
                    socket = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                var client = new Client(socket);
                lock (_clients)
                {
                    _clients.Add(client);
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(Client client)
        {
            try
            {
                string line;
                while ((line = client.Reader.ReadLine()) != null)
                {
                    var parts = line.Split(' ', 2);
                    var argument = parts.Length > 1 ? parts[1] : string.Empty;
                    // Unknown commands are silently ignored here, while Twitch answers them with a
                    // 421 reply.
                    switch (parts[0].ToUpperInvariant())
                    {
                        case "NICK":
                            client.Nick = argument;
                            // Twitch follows 001 with replies 002 to 004 and the message of the
                            // day (375, 372, 376); only 001 is sent here.
                            client.Write($":tmi.twitch.tv 001 {argument} :Welcome, GLHF!");
                            break;
                        case "JOIN":
                            lock (_clients)
                            {
                                client.Channels.Add(Channel(argument));
                            }
                            // Twitch also sends the channel's member list (353 and 366) after this
                            // JOIN echo; this stub sends only the echo.
                            client.Write($":{client.Nick}!{client.Nick}@{client.Nick}.tmi.twitch.tv JOIN {argument}");
                            break;
                        case "PART":
                            lock (_clients)
                            {
                                client.Channels.Remove(Channel(argument));
                            }
                            // No PART echo goes back to the client, unlike Twitch, which confirms
                            // the part.
                            break;
                        case "PING":
                            client.Write("PONG " + argument);
                            break;
                        case "PRIVMSG":
                            var message = argument.Split(' ', 2);
                            // The relayed message also reaches the sender if it is in the channel,
                            // while Twitch passes a client's own message only to the other
                            // clients.
                            Send(Channel(message[0]), $":{client.Nick}!{client.Nick}@{client.Nick}.tmi.twitch.tv PRIVMSG {argument}");
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // the connection closed
            }
            lock (_clients)
            {
                _clients.Remove(client);
            }
        }

        public void Dispose()
        {
            _listener.Stop();
            lock (_clients)
            {
                _clients.ForEach(c => c.Socket.Close());
                _clients.Clear();
            }
        }

        private class Client
        {
            public readonly TcpClient Socket;
            public readonly StreamReader Reader;
            private readonly StreamWriter _writer;
            public readonly HashSet<string> Channels = new HashSet<string>();
            public string Nick = string.Empty;

            public Client(TcpClient socket)
            {
                Socket = socket;
                var stream = socket.GetStream();
                Reader = new StreamReader(stream);
                _writer = new StreamWriter(stream) { NewLine = "\r\n", AutoFlush = true };
            }

            public void Write(string line)
            {
                lock (_writer)
                {
                    try
                    {
                        _writer.WriteLine(line);
                    }
                    catch (Exception)
                    {
                        // the connection closed
                    }
                }
            }
        }
    }
}
