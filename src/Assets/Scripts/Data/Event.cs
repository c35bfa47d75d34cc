/*
 * Serializable event data. Common events carry a trigger, an optional switch and a command list,
 * and CommonEventsContainer loads them from the "commonEvents" file. Map events carry a tile
 * position and pages. Commands carry a code, an indent level, integer parameters and text.
 */
using System;

namespace Assets.Scripts.Data
{
    [Serializable]
    public class CommonEvent
    {
        public int Id;
        public Trigger Trigger;
        public string Name;
        public bool HasSwitch;
        public int SwitchId;
        public EventCommand[] EventCommands;

        public CommonEvent()
        {
            // SwitchId defaults to 1, while HasSwitch stays false.
            SwitchId = 1;
        }
    }
    
    [Serializable]
    public class CommonEventsContainer : DataContainer<CommonEventsContainer, CommonEvent>
    {
        public CommonEventsContainer()
            : base("commonEvents")
        {
        }
    }

    [Serializable]
    public class Event
    {
        public int Id;
        public string Name;
        public int TileX;
        public int TileY;
        public EventPage[] EventPages;
    }

    [Serializable]
    public class EventCommand
    {
        public int CommandCode;
        public int IndentLevel;
        public int[] CommandParameters;
        public string CommandText;
        public string SpeakerName;
        public string ChatText;
    }
}
