/*
 * Names the two kinds of poll put to a stream's chat.
 */
namespace Assets.Libraries.Streaming
{
    public enum StreamingPollType
    {
        Tavern,
        BinarySelection
    }
}
