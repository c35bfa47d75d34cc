/*
 * Bundles an event page with an x and y coordinate pair.
 */
using Assets.Scripts.Data;

namespace Assets.Scripts
{
    public struct InterpreterEventInfo
    {
        public int x;
        public int y;
        public EventPage page;
    }
}
