/*
 * Connects to a chat server over a plain TCP IRC connection and collects viewer votes that match
 * the currently registered poll commands. Connect opens the socket and starts two background
 * threads. One drains an outgoing command queue every 100 ms. The other reads lines, answers
 * server pings, joins the channel after the welcome reply and queues matching votes. Both threads
 * loop while IsConnected is true. The game thread reads votes through GetChatMessages, and
 * RegisterCommands and UnregisterCommands edit the command list as polls start and end.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace Assets.Libraries.Streaming
{
    public class TwitchApiService : IStreamingService
    {
        private TcpClient _socket;

        public bool IsConnected { get; private set; }

        private string _serverAddress;
        private int _port;
        private string _channelName;
        private List<string> _registeredCommands;
        private List<StreamingPollEntry> _chatMessagesReceived;
        private Queue<string> _messagesToSend;

		public TwitchApiService()
		{
			_registeredCommands = new List<string>();
			_chatMessagesReceived = new List<StreamingPollEntry>();
		}

        public bool Connect(string serverAddress, int port, string username, string password, string channelName)
        {
            _serverAddress = serverAddress;
            _port = port;
            _channelName = channelName;

            _socket = new TcpClient();
            _socket.Connect(_serverAddress, _port);

            if (!_socket.Connected)
            {
                Debug.Log("Twitch connection failed");
                return false;
            }

            var networkStream = _socket.GetStream();

            var chatReader = new StreamReader(networkStream);
            var chatWrite = new StreamWriter(networkStream);

            chatWrite.WriteLine("NICK justinfan12345");

            chatWrite.Flush();

            // The queue is created before either thread starts, since both SendCommand and the
            // sender loop lock on it.
            _messagesToSend = new Queue<string>();
            Thread thr1 = new Thread(() => ChatMessageSendThread(chatWrite));
            Thread thr2 = new Thread(() => ChatMessageRecievedThread(chatReader, networkStream));

            // IsConnected is set before the threads start because their loops exit as soon as it
            // reads false.
            IsConnected = true;

            thr1.Start();
            thr2.Start();

            Debug.Log("Twitch connection Successful!");
            return true;
        }

        public void Disconnect()
        {
            if (!IsConnected)
            {
                if (_socket != null && _socket.Connected)
                {
                    _socket.Close();
                }
                return;
            }

            // The PART line is only queued for the sender thread; clearing IsConnected stops both
            // worker loops.
            SendCommand("PART #" + _channelName);
            IsConnected = false;

            _socket.Close();
        }

        public void RegisterCommands(IEnumerable<string> commands)
        {
            // Duplicates are allowed, but UnregisterCommands removes every copy of a command, so
            // two polls sharing #A would both lose it when one ends.
            _registeredCommands.AddRange(commands);
        }

        public void UnregisterCommands(string[] commands)
        {
            for (int i = 0; i < commands.Length; i++)
            {
                _registeredCommands.RemoveAll(x => x == commands[i]);
            }
        }

        public StreamingPollEntry[] GetChatMessages()
        {
            // Copy and clear happen under the same lock the receiver uses, so each vote is
            // returned exactly once and none is lost between the two steps.
            lock (_chatMessagesReceived)
            {
                var messages = _chatMessagesReceived.ToArray();
                _chatMessagesReceived.Clear();
                return messages;
            }
        }

        private void ChatMessageRecievedThread(StreamReader chatReader, NetworkStream networkStream)
        {
            try
            {
            while (IsConnected)
            {
                if (networkStream.DataAvailable || chatReader.Peek() >= 0)
                {
                    string rawPacket = chatReader.ReadLine();
                    // Field 1 of an IRC line is its command or numeric. 001 is the server's
                    // welcome reply, after which the channel is joined.
                    if(rawPacket.Split(' ')[1] == "001"){
                        SendCommand("JOIN #" + _channelName);
                    }
                    if (rawPacket.Contains("PING :"))
                    {
                        SendCommand("PONG :tmi.twitch.tv");
                    }

                    if (rawPacket.Contains("PRIVMSG #"))
                    {
                        string channelMessageStart = "#" + _channelName + " :";
                        // The vote is the first word of the message text; for example,
                        // ':viewer!viewer@host PRIVMSG #chan :#A go' with channel 'chan' yields
                        // vote '#A' and voter 'viewer'.
                        string vote = rawPacket.Substring(rawPacket.IndexOf(channelMessageStart) + channelMessageStart.Length).Split(' ')[0];

                        string voter = string.Empty;
                        int voterEnd = rawPacket.IndexOf('!');
                        // The voter stays empty unless the line starts with a prefix and '!'
                        // follows at least one character of name.
                        if (rawPacket.StartsWith(":") && voterEnd > 1)
                        {
                            voter = rawPacket.Substring(1, voterEnd - 1);
                        }

                        for (int i = 0; i < _registeredCommands.Count; i++)
                        {
                            // Only registered commands are queued, and the break stops a
                            // duplicated registration from adding the same vote twice.
                            if (vote == _registeredCommands[i])
                            {
                                lock (_chatMessagesReceived)
                                {
                                    _chatMessagesReceived.Add(new StreamingPollEntry(voter, vote));
                                }
                                break;
                            }
                        }
                    }

                    // The reader pauses longer between lines while no poll is listening for
                    // commands.
                    if (_registeredCommands.Count == 0)
                    {
                        Thread.Sleep(50);
                    }
                    else
                    {
                        Thread.Sleep(10);
                    }
                }
            }
            }
            catch (System.Exception e) when (e is System.ObjectDisposedException || e is IOException)
            {
                // the socket was closed by Disconnect while this thread was reading
            }
        }

        private void ChatMessageSendThread(StreamWriter chatWrite)
        {
            while (IsConnected)
            {
                lock (_messagesToSend)
                {
                    if (_messagesToSend.Count > 0)
                    {
                        string message = _messagesToSend.Dequeue();
                        chatWrite.WriteLine(message);
                        chatWrite.Flush();

                        // Sending PART ends the session from this side: the flag drops and both
                        // loops stop.
                        if (message == ("PART #" + _channelName))
                        {
                            IsConnected = false;
                        }
                    }
                }

                Thread.Sleep(100);
            }

            System.Console.WriteLine("MessageThread Ended");
        }

        private void SendCommand(string command)
        {
            lock (_messagesToSend)
            {
                _messagesToSend.Enqueue(command);
            }
        }
    }
}
