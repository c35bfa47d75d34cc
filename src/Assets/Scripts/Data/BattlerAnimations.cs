/*
 * Serializable battler animation sets, each with a name, a speed and two arrays of extensions, one
 * for base data and one for weapon data. Each extension picks a battler graphic, an animation type
 * and an animation id that defaults to 1.
 */
using System;

namespace Assets.Scripts.Data
{
    [Serializable]
    public class BattlerAnimation
    {
        public int ID;
        public string name;
        public int speed;
        public BattlerAnimationExtension[] base_data;
        public BattlerAnimationExtension[] weapon_data;
    }

    [Serializable]
    public class BattlerAnimationExtension
    {
        public int ID;
        public string name;
        public string battler_name;
        public int battler_index;
        public int animation_type;
        public int animation_id;

        public BattlerAnimationExtension()
        {
            animation_id = 1;
        }
    }
}
