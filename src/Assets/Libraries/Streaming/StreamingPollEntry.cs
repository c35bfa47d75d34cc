namespace Assets.Libraries.Streaming
{
    /// <summary>
    /// A viewer's vote received from the stream's chat.
    /// </summary>
    public class StreamingPollEntry
    {
        public string Username { get; private set; }
        public string Vote { get; private set; }

        public StreamingPollEntry(string username, string vote)
        {
            Username = username;
            Vote = vote;
        }
    }
}
