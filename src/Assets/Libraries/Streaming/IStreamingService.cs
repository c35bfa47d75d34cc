/*
 * Declares a streaming chat connection. It connects to a server and channel, registers the chat
 * commands to listen for, and hands over the received messages as poll entries.
 */
using System.Collections.Generic;

namespace Assets.Libraries.Streaming
{
    public interface IStreamingService
    {
        bool IsConnected { get; }

        bool Connect(string serverAddress, int port, string username, string password, string channelName);
        void Disconnect();
        void RegisterCommands(IEnumerable<string> commands);
        void UnregisterCommands(string[] commands);
        StreamingPollEntry[] GetChatMessages();
    }
}
