/*
 * Serializable snapshot of a map character's state. It covers sprite and facing, the animation
 * pattern and frame counters, movement counters and failure flags, tile position and map, layer
 * and passability settings, and the active move route with its index and override flags.
 */
using System;
using Assets.Scripts.Data;

namespace Assets.Scripts.Events
{
    [Serializable]
    public class GameCharacterData
    {
        public string SpriteName;
        public int SpriteIndex;
        public int Direction;
        public int SpriteDirection;
        public int TileId;
        public int Pattern;
        public int LastPattern;
        public int Opacity;
        public int AnimationId;
        public int AnimationType;
        public int MoveDistanceRemaining;
        public bool LastMoveFailed;
        public bool MoveFailed;
        public int OriginalMoveFrequency;
        public int WaitCount;
        public int MoveCount;
        public int FramesSinceLastAnimationFrameChange;
        public int FramesUntilStop;
        public int MaximumFramesUntilStop;
        public bool WalkAnimation;
        public float UpdateTimestamp;
        
        public int TileX;
        public int TileY;
        public int ZPositionWithinTile;
        public int MapId;
        public bool DirectionFix;
        public EventLayer EventLayer;
        public bool CannotOverlapEvents;
        public MoveType MoveType;
        public int MoveSpeed;
        public int MoveFrequency;
        public bool Through;
        public MoveRoute MoveRoute;
        public int DefaultMoveRouteIndex;
        public int MoveRouteIndex;
        public bool MoveRouteOverridden;
        public bool MoveRouteRepeated;

        public GameCharacterData()
        {
            // Unlike the other fields, these start non-zero. A position of -1, -1 keeps an unset
            // character apart from tile 0, 0, and Direction and SpriteDirection start equal.
            TileX = -1;
            TileY = -1;
            Direction = 2;
            SpriteDirection = 2;
            MoveFrequency = 2;
            EventLayer = EventLayer.SameAsCharacters;
            AnimationType = 1;
            MoveSpeed = 4;
        }
    }
}
