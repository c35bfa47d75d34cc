/*
 * Serializable preset data for setting up a test party. Each PlayerPreset carries an id, a name
 * and an array of CharacterPresets. Each CharacterPresets entry names an actor and holds its
 * level, equipment ids, enchantment, specialization class, skill flags and six stats.
 */
using Assets.Scripts.Data;
using System;

namespace Assets.Scripts.Testing
{
    [Serializable]
    public class PlayerPreset
    {
        public int Id;

        public string Name;

        public PlayerPreset()
        {
            // Four entries, one per actor name, all at level 1. IncludeActor is true only for the
            // first.
            CharacterPresets = new CharacterPresets[]
            {
                new CharacterPresets
                {
                    IncludeActor = true,
                    ActorName = "Lita",
                    Level = 1
                },
                new CharacterPresets
                {
                    IncludeActor = false,
                    ActorName = "Adrian",
                    Level = 1
                },
                new CharacterPresets
                {
                    IncludeActor = false,
                    ActorName = "Doren",
                    Level = 1
                },
                new CharacterPresets
                {
                    IncludeActor = false,
                    ActorName = "Seri",
                    Level = 1
                }
            };
        }

        public CharacterPresets[] CharacterPresets;
    }

    [Serializable]
    public class CharacterPresets
    {
        public bool IncludeActor;

        public string ActorName;

        public int Level;

        /// <summary>
        /// Equipment ids are left at zero unless set.
        /// </summary>
        public int WeaponId;

        public int ShieldId;

        public int HelmetId;

        public int ArmorId;

        public int AccessoryId;

        public Enchantment Enchantment;

        public CharacterSpecializationClass SpecClass;

        /// <summary>
        /// Two augmentation flags per skill for skills 1 to 5 and the ult, all false by default.
        /// </summary>
        public bool Skill1LeftAugmentationUnlocked;

        public bool Skill1RightAugmentationUnlocked;

        public bool Skill2LeftAugmentationUnlocked;

        public bool Skill2RightAugmentationUnlocked;

        public bool Skill3LeftAugmentationUnlocked;

        public bool Skill3RightAugmentationUnlocked;

        public bool Skill4LeftAugmentationUnlocked;

        public bool Skill4RightAugmentationUnlocked;

        public bool Skill5LeftAugmentationUnlocked;

        public bool Skill5RightAugmentationUnlocked;

        public bool UltLeftAugmentationUnlocked;

        public bool UltRightAugmentationUnlocked;

        /// <summary>
        /// Upgrade flags exist for skills 1 to 5 only; the ult has none.
        /// </summary>
        public bool Skill1Upgraded;

        public bool Skill2Upgraded;

        public bool Skill3Upgraded;

        public bool Skill4Upgraded;

        public bool Skill5Upgraded;

        /// <summary>
        /// Each of the six stats starts at 10 for a new entry.
        /// </summary>
        public int Vitality = 10;

        public int Attack = 10;

        public int Defense = 10;

        public int Agility = 10;

        public int Wisdom = 10;

        public int Intelligence = 10;
    }
}
