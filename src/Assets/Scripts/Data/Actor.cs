/*
 * Serializable actor record naming its base class, battler animation set, face and sprite
 * graphics; the constructor sets the animation set id to 1 instead of 0.
 */
using System;

namespace Assets.Scripts.Data
{
    [Serializable]
    public class Actor
    {
        public int Id;
        public string Name;
        public int BaseClassId;
        public int BattlerAnimationSetId;

        public string FaceTextureName;
        public int FaceIndex;
        public string SpriteTextureName;
        public int SpriteIndex;
        public bool Transparent;

        public Actor()
        {
            BattlerAnimationSetId = 1;
        }
    }
}
