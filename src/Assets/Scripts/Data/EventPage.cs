/*
 * Serializable data for one page of a map event: sprite and movement settings, trigger and layer,
 * the conditions for the page, a move route and its command list. Each EventPage holds one
 * EventPageCondition, one MoveRoute and an EventCommand array. A MoveRoute holds an array of
 * MoveCommand entries plus its repeat and skip flags.
 */
using Assets.Scripts.Serialization;
using System;

namespace Assets.Scripts.Data
{
    [Serializable]
    public class EventPage
    {
        public int PageIndex;
        public string SpriteName;
        public int SpriteIndex;
        public int SpriteDirection;
        public int SpritePattern;
        public bool Transparent;
        public MoveType MoveType;
        public int MoveSpeed;
        public int MoveFrequency;
        public Trigger Trigger;
        public EventLayer EventLayer;
        public bool CannotOverlapEvents;
        public int AnimationType;

        public EventPageCondition PageConditions;
        public MoveRoute MoveRoute;
        public EventCommand[] EventCommands;
        
        /// <summary>
        /// Sets direction 2, pattern 1, speed and frequency 3 and random movement. Every other
        /// field keeps its default, so PageConditions, MoveRoute and EventCommands stay null until
        /// assigned.
        /// </summary>
        public EventPage()
        {
            SpriteDirection = 2;
            SpritePattern = 1;
            MoveFrequency = 3;
            MoveSpeed = 3;
            MoveType = MoveType.Random;
        }
    }

    [Serializable]
    public class EventPageCondition
    {
        public int SwitchOneId;
        public int SwitchTwoId;
        public int VariableId;
        public int VariableValue;
        public int ItemId;
        public int ActorId;
        public int ComparisonOperator;

        /// <summary>
        /// Each Uses flag pairs by name with an id field above. Nothing in these classes reads the
        /// flags or compares the values.
        /// </summary>
        public bool UsesSwitchOne;
        public bool UsesSwitchTwo;
        public bool UsesVariable;
        public bool UsesItem;
        public bool UsesActor;
    }

    [Serializable]
    public class MoveCommand
    {
        public int MoveRouteCommand;
        /// <summary>
        /// A command carries its arguments as one string plus three integer slots.
        /// </summary>
        public string Parameters;
        public int AdditionalParameter1;
        public int AdditionalParameter2;
        public int AdditionalParameter3;
    }

    [Serializable]
    public class MoveRoute
    {
        public MoveCommand[] MoveCommands;
        public bool Repeat;
        public bool IsSkippable;
    }
}
