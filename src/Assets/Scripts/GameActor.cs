/*
 * Builds a party character either from database defaults for an actor id or from saved data, and
 * writes it back out through GetSaveData. Level comes from a cumulative experience table:
 * AddExperience raises the level, grants stat points and unlocks class skills whose level is
 * reached. Five equipment slots are read and written by slot type, and upgrade or augmentation
 * checks compare the actor's gear and skills with item counts in the global player inventory. The
 * experience table must exist before any level or experience member is used, so both constructors
 * build it before their stat override step. The Skills array is replaced, not edited, by AddSkill,
 * RemoveSkill and the override and save paths.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Data.Save;
using Assets.Scripts.Models;
using Assets.Scripts.Player;
using Assets.Scripts.Testing;
using Assets.Scripts.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// Stats, equipment slots, Hp, Mp, StatPointsRemaining and NewSkillsUnlocked are not declared
    /// here and come from CharacterStats; this class only fills and reads them.
    /// </summary>
    public class GameActor : CharacterStats
    {
        /// <summary>
        /// Cumulative experience table of 100 entries: index i holds the total experience at which
        /// level i+1 ends, so level L covers experience from entry L-1 up to, but not including,
        /// entry L. Entry 0 is 0.
        /// </summary>
        private int[] _levelExperienceRequirements;

        public int ActorId { get; private set; }
        public string Name { get; set; }
        public int Level { get; private set; }
        public int MaxLevel { get; set; }
        public int Experience { get; private set; }
        public int CurrentLevelStartExperience
        {
            get
            {
                // Level 1 gives entry 0, which is 0, and level 3 gives entry 2, which is 307.
                return _levelExperienceRequirements[Level - 1];
            }
        }
        /// <summary>
        /// The total experience at which the current level ends. Levels of 100 or more fall past
        /// the table and read as 1 instead of indexing out of range.
        /// </summary>
        public int NextLevelExperience
        {
            get
            {
                if (Level >= _levelExperienceRequirements.Length)
                {
                    return 1;
                }

                return _levelExperienceRequirements[Level];
            }
        }

        public string SpriteTextureName { get; set; }
        public int SpriteIndex { get; set; }
        public bool SpriteTransparent { get; set; }
        public int BattlerAnimationId { get; set; }

        public string FaceTextureName { get; set; }
        public int FaceIndex { get; set; }

        public int AttackAnimationId { get; set; }
        
        public int BaseCharacterClassId { get; private set; }

        /// <summary>
        /// Ids 1 to 4 map to the four base classes. Any other id, including 0 from a save without a
        /// class, reads as Archer.
        /// </summary>
        public CharacterBaseClass BaseClass
        {
            get
            {
                switch (BaseCharacterClassId)
                {
                    case 1:
                        return CharacterBaseClass.Archer;
                    case 2:
                        return CharacterBaseClass.Warrior;
                    case 3:
                        return CharacterBaseClass.Bard;
                    case 4:
                        return CharacterBaseClass.Mage;
                    default:
                        return CharacterBaseClass.Archer;

                }
            }
        }

        /// <summary>
        /// Party order follows the raw class id, so Archer (1) sorts before Mage (4).
        /// </summary>
        public int SortOrder
        {
            get { return BaseCharacterClassId; }
        }

        /// <summary>
        /// A chosen specialization's description replaces the base class description.
        /// </summary>
        public string ClassName
        {
            get
            {
                return SpecializationClass == CharacterSpecializationClass.None ? BaseClass.GetDescription() : SpecializationClass.GetDescription();
            }
        }

        /// <summary>
        /// The array is swapped for a new one by AddSkill, RemoveSkill, the preset override and the
        /// Warrior save rebuild. Code holding an old reference will not see those changes.
        /// </summary>
        public CharacterSkill[] Skills { get; private set; }

        /// <summary>
        /// Creates a new actor from database defaults. Each First call throws if the actor or a
        /// starting item id is missing from the database. Base stats start at 10 and are raised per
        /// class, and each class gets its own starting level and item ids.
        /// </summary>
        public GameActor(int actorId)
        {
            NewSkillsUnlocked = new List<CharacterSkill>();

            // The table must exist before the starting Experience is read from it.
            CreateExperienceLevelTable();
            // BaseClass depends on BaseCharacterClassId, so the class id is set from this record
            // before the class switch runs.
            var actor = Models.Database.Actors.First(x => x.Id == actorId);

            ActorId = actorId;
            Name = actor.Name;
            BaseCharacterClassId = actor.BaseClassId;
            BattlerAnimationId = actor.BattlerAnimationSetId;

            FaceTextureName = actor.FaceTextureName;
            FaceIndex = actor.FaceIndex;

            SpriteTextureName = actor.SpriteTextureName;
            SpriteIndex = actor.SpriteIndex;
            SpriteTransparent = actor.Transparent;

            StatModifiers = new List<StatModifier>();

            HpPerDefensePoint = 1;
            BaseMaxHpOffset = 90;
            BasePower = 10;
            BaseDefense = 10;
            BaseAgility = 10;
            BaseWisdom = 10;

            // An Archer keeps the shared base stats of 10 and equips four items. The other classes
            // also fill the Accessory slot.
            switch (BaseClass)
            {
                case CharacterBaseClass.Archer:
                    Level = 1;

                    Weapon = Models.Database.Items.First(i => i.Id == 1228);
                    Shield = Models.Database.Items.First(i => i.Id == 1229);
                    Armor = Models.Database.Items.First(i => i.Id == 1226);
                    Helmet = Models.Database.Items.First(i => i.Id == 1227);
                    break;
                case CharacterBaseClass.Warrior:
                    Level = 4;
                    BasePower = 20;
                    BaseDefense = 40;
                    Weapon = Models.Database.Items.First(i => i.Id == 1236);
                    Shield = Models.Database.Items.First(i => i.Id == 1237);
                    Armor = Models.Database.Items.First(i => i.Id == 1234);
                    Helmet = Models.Database.Items.First(i => i.Id == 1235);
                    Accessory = Models.Database.Items.First(i => i.Id == 1244);
                    break;
                case CharacterBaseClass.Bard:
                    Level = 15;
                    BaseDefense = 30;
                    BaseAgility = 10;
                    BasePower = 80;
                    BaseWisdom = 60;
                    Weapon = Models.Database.Items.First(i => i.Id == 1014);
                    Shield = Models.Database.Items.First(i => i.Id == 1029);
                    Armor = Models.Database.Items.First(i => i.Id == 1230);
                    Helmet = Models.Database.Items.First(i => i.Id == 1231);
                    Accessory = Models.Database.Items.First(i => i.Id == 1243);
                    break;
                case CharacterBaseClass.Mage:
                    Level = 11;
                    BaseDefense = 25;
                    BaseAgility = 10;
                    BasePower = 60;
                    BaseWisdom = 45;
                    Weapon = Models.Database.Items.First(i => i.Id == 1015);
                    Shield = Models.Database.Items.First(i => i.Id == 1059);
                    Armor = Models.Database.Items.First(i => i.Id == 1238);
                    Helmet = Models.Database.Items.First(i => i.Id == 1239);
                    Accessory = Models.Database.Items.First(i => i.Id == 1242);
                    break;
            }

            // Puts the actor at the very start of its starting level. For a Warrior at level 4
            // this is entry 3, which is 640.
            Experience = _levelExperienceRequirements[Level - 1];

            // Takes every database skill of the base class except those marked as not
            // auto-unlocking. Each one is locked or unlocked by comparing its unlock level with
            // the starting level set above.
            var skills = Models.Database.Skills.Where(x => x.Class == BaseClass && !x.DoesNotAutomaticallyUnlock).ToList();
            Skills = new CharacterSkill[skills.Count];
            for (int i = 0; i < skills.Count; i++)
            {
                Skills[i] = new CharacterSkill(skills[i].Id)
                {
                    SkillStatus = Level >= skills[i].LevelUnlockedAt ? SkillStatus.Unlocked : SkillStatus.Locked
                };
            }

            // Runs after the skill array is built, because the override adds, removes and reorders
            // skills.
            if (PlayerSettings.UsePlayerPresets)
            {
                DebugOverrideStats();
            }

            // Set last, so MaxHp and MaxMp are read after every stat, equipment and preset change
            // above.
            Hp = MaxHp;
            Mp = MaxMp;
        }

        /// <summary>
        /// Rebuilds an actor from save data, the counterpart of GetSaveData. BaseMaxHpOffset and
        /// HpPerDefensePoint are not saved and are set to the same constants as a new actor. Hp and
        /// Mp are taken as saved rather than refilled.
        /// </summary>
        public GameActor(GameActorSaveData saveData)
        {
            NewSkillsUnlocked = new List<CharacterSkill>();

            ActorId = saveData.ActorId;
            Name = saveData.Name;
            Level = saveData.Level;
            MaxLevel = saveData.MaxLevel;
            Experience = saveData.Experience;

            SpriteTextureName = saveData.SpriteTextureName;
            SpriteIndex = saveData.SpriteIndex;
            SpriteTransparent = saveData.SpriteTransparent;

            FaceTextureName = saveData.FaceTextureName;
            FaceIndex = saveData.FaceIndex;

            AttackAnimationId = saveData.AttackAnimationId;
            BaseCharacterClassId = saveData.BaseCharacterClassId;

            SpecializationClass = saveData.SpecializationClass;

            // Copied into a new list, so changes to the actor's modifiers do not touch the save
            // object's array.
            StatModifiers = saveData.StatModifiers.ToList();

            BattlerAnimationId = saveData.BattlerAnimationId;
            BaseMaxHpOffset = 90;
            HpPerDefensePoint = 1;

            BaseAgility = saveData.BaseAgility;
            BasePower = saveData.BasePower;
            BaseDefense = saveData.BaseDefense;
            BaseWisdom = saveData.BaseWisdom;

            Hp = saveData.Hp;
            Mp = saveData.Mp;
            StatPointsRemaining = saveData.StatPointsRemaining;

            // The saved array itself is used, so the actor and the save data share one Skills
            // array until it is next replaced.
            Skills = saveData.Skills;

            // GetSaveData writes 0 for an empty slot, so ids of 0 or below load as empty. An id no
            // longer in the database also loads as empty, because FirstOrDefault returns null.
            Weapon = saveData.WeaponId > 0 ? Models.Database.Items.FirstOrDefault(x => x.Id == saveData.WeaponId) : null;
            Shield = saveData.ShieldId > 0 ? Models.Database.Items.FirstOrDefault(x => x.Id == saveData.ShieldId) : null;
            Helmet = saveData.HelmetId > 0 ? Models.Database.Items.FirstOrDefault(x => x.Id == saveData.HelmetId) : null;
            Armor = saveData.ArmorId > 0 ? Models.Database.Items.FirstOrDefault(x => x.Id == saveData.ArmorId) : null;
            Accessory = saveData.AccessoryId > 0 ? Models.Database.Items.FirstOrDefault(x => x.Id == saveData.AccessoryId) : null;

            Enchantment = saveData.Enchantment;
            EnchantmentTier2 = saveData.EnchantmentTier2;
            EnchantmentTier3 = saveData.EnchantmentTier3;
            EnchantmentTier4 = saveData.EnchantmentTier4;

            BonusDefense = saveData.BonusDefense;
            BonusPower = saveData.BonusPower;
            BonusWisdom = saveData.BonusWisdom;
            BonusAgility = saveData.BonusAgility;
            BonusHp = saveData.BonusHp;
            BonusCritRate = saveData.BonusCritRate;
            BonusMpRegen = saveData.BonusMpRegen;
            BonusSpeed = saveData.BonusSpeed;
            BonusDodgeRate = saveData.BonusDodgeRate;
            BonusBlockRate = saveData.BonusBlockRate;

            // Built here, before the Warrior check and the preset override, which read Level-based
            // data from the table.
            CreateExperienceLevelTable();

            // If a Warrior's first saved skill belongs to another class, the whole list is
            // replaced with Warrior skills in unlock-level order. The count of saved skills is
            // kept, and status is set from the current level. Saved upgrades and augmentations are
            // not carried over.
            if (BaseClass == CharacterBaseClass.Warrior && Skills.Length > 0 && Skills[0].Class != CharacterBaseClass.Warrior)
                Skills = Models.Database.Skills.Where(x => x.Class == CharacterBaseClass.Warrior)
                    .OrderBy(x => x.LevelUnlockedAt).Take(Skills.Length)
                    .Select(x => new CharacterSkill(x.Id)
                    {
                        SkillStatus = x.LevelUnlockedAt <= Level ? SkillStatus.Unlocked : SkillStatus.Locked
                    }).ToArray();

            // The preset override also applies to loaded actors, replacing their saved level,
            // stats and gear when a matching preset exists.
            if (PlayerSettings.UsePlayerPresets)
            {
                DebugOverrideStats();
            }
        }

        /// <summary>
        /// Resets to level 1 with 0 experience, then applies a character preset matched by the
        /// first word of the actor's name. Without a match, or when the preset excludes this actor,
        /// it returns with only the level and experience reset.
        /// </summary>
        private void DebugOverrideStats()
        {
            Level = 1;
            Experience = _levelExperienceRequirements[0];
            // Falls back to the first preset set when the configured preset id is not found.
            var playerPreset = Models.Database.PlayerPresets.FirstOrDefault(x => x.Id == PlayerSettings.GameConfiguration.PlayerPresetsId);
            if (playerPreset == null)
                playerPreset = Models.Database.PlayerPresets.FirstOrDefault();

            // Compares only the first space-separated word, lowercased with the game's culture. A
            // preset named "Ann Smith" would match an actor named "ann" or "Ann Lee".
            var presets = playerPreset.CharacterPresets.FirstOrDefault(x => x.ActorName.Split(' ')[0].ToLower(PlayerSettings.CultureInfo) == Name.Split(' ')[0].ToLower(PlayerSettings.CultureInfo));
            // Returns early, leaving Level at 1 and Experience at 0, while the skills and
            // equipment stay as they were.
            if (presets == null || !presets.IncludeActor)
                return;

            Weapon = Models.Database.Items.FirstOrDefault(x => x.Id == presets.WeaponId);
            Shield = Models.Database.Items.FirstOrDefault(x => x.Id == presets.ShieldId);
            Helmet = Models.Database.Items.FirstOrDefault(x => x.Id == presets.HelmetId);
            Armor = Models.Database.Items.FirstOrDefault(x => x.Id == presets.ArmorId);
            Accessory = Models.Database.Items.FirstOrDefault(x => x.Id == presets.AccessoryId);

            BaseAgility = presets.Agility;
            // Two preset values fold into each base stat around a baseline of 10. For example,
            // Attack 30 with Intelligence 14 gives BasePower 34.
            BasePower = presets.Attack + (presets.Intelligence - 10);
            BaseDefense = presets.Defense + (presets.Vitality - 10);
            BaseWisdom = presets.Wisdom;

            SetSpecClass(presets.SpecClass);

            // Adds exactly the experience at which the preset level starts, so the actor lands on
            // that level. Preset level 5 adds entry 4 and reaches level 5. Preset level 1 adds 0,
            // which AddExperience ignores. The level-up screen is skipped.
            AddExperience(_levelExperienceRequirements[presets.Level - 1], true);

            // Clears the points that AddExperience just granted for the levels gained, since the
            // preset sets the stats directly.
            StatPointsRemaining = 0;

            // Archer skills change by accessory tier, and the steps add up: tier 3 applies the
            // tier 1, 2 and 3 changes. No accessory counts as tier 0, so nothing is changed.
            if (BaseClass == CharacterBaseClass.Archer)
            {
                var tier = Accessory == null ? 0 : Accessory.Tier;
                if (tier >= 1)
                {
                    AddSkill(new CharacterSkill(SkillIds.LitaElvenFocus) { SkillStatus = SkillStatus.Unlocked });

                    // At level 7 or above, the tier 1 charged shot replaces the base power shot if
                    // the actor has one.
                    if (Level >= 7)
                    {
                        var skill = Skills.FirstOrDefault(x => x.SkillId == SkillIds.LitaBasePowerShot);

                        AddSkill(new CharacterSkill(SkillIds.LitaChargedShot) { SkillStatus = SkillStatus.Unlocked });
                        if (skill != null)
                            RemoveSkill(skill);
                    }
                }
                if (tier >= 2)
                {
                    AddSkill(new CharacterSkill(SkillIds.LitaUlt) { SkillStatus = SkillStatus.Unlocked });
                }
                // The replacement skill keeps the Upgraded flag of the skill it replaces. A
                // notification is shown whether or not the old skill was present.
                if (tier >= 3)
                {
                    var skill = Skills.FirstOrDefault(x => x.SkillId == SkillIds.LitaFirstAid);
                    AddSkill(new CharacterSkill(SkillIds.LitaCleanse) { SkillStatus = SkillStatus.Unlocked, Upgraded = skill != null && skill.Upgraded });

                    GameScreen.Instance.AddCornerNotification("Skill Enhanced:  {0}", true, "First Aid");

                    if (skill != null)
                        RemoveSkill(skill);
                }
                if (tier >= 4)
                {
                    var skill = Skills.FirstOrDefault(x => x.SkillId == SkillIds.LitaBaseRapidFire);
                    AddSkill(new CharacterSkill(SkillIds.LitaEnhancedRapidFire) { SkillStatus = SkillStatus.Unlocked, Upgraded = skill != null && skill.Upgraded });

                    GameScreen.Instance.AddCornerNotification("Skill Enhanced:  {0}", true, "Rapid Fire");

                    if (skill != null)
                        RemoveSkill(skill);
                }
            }

            // Sorted by unlock level so the preset's Skill1 to Skill5 and Ult values apply by
            // position. OrderBy is stable, so skills with equal unlock levels keep their order.
            Skills = Skills.OrderBy(x => x.LevelUnlockedAt).ToArray();

            // Each side's augmentation is Unlocked if its flag is set. Otherwise it is Locked if
            // the other side is unlocked, or None if neither is. So one unlocked side locks the
            // other, and both flags set leave both unlocked.
            if (Skills.Length > 0)
            {
                Skills[0].Upgraded = presets.Skill1Upgraded;
                Skills[0].LeftAugmentationStatus = presets.Skill1LeftAugmentationUnlocked ? SkillAugmentationStatus.Unlocked : presets.Skill1RightAugmentationUnlocked ? SkillAugmentationStatus.Locked : SkillAugmentationStatus.None;
                Skills[0].RightAugmentationStatus = presets.Skill1RightAugmentationUnlocked ? SkillAugmentationStatus.Unlocked : presets.Skill1LeftAugmentationUnlocked ? SkillAugmentationStatus.Locked : SkillAugmentationStatus.None;
            }

            if (Skills.Length > 1)
            {
                Skills[1].Upgraded = presets.Skill2Upgraded;
                Skills[1].LeftAugmentationStatus = presets.Skill2LeftAugmentationUnlocked ? SkillAugmentationStatus.Unlocked : presets.Skill2RightAugmentationUnlocked ? SkillAugmentationStatus.Locked : SkillAugmentationStatus.None;
                Skills[1].RightAugmentationStatus = presets.Skill2RightAugmentationUnlocked ? SkillAugmentationStatus.Unlocked : presets.Skill2LeftAugmentationUnlocked ? SkillAugmentationStatus.Locked : SkillAugmentationStatus.None;
            }

            if (Skills.Length > 2)
            {
                Skills[2].Upgraded = presets.Skill3Upgraded;
                Skills[2].LeftAugmentationStatus = presets.Skill3LeftAugmentationUnlocked ? SkillAugmentationStatus.Unlocked : presets.Skill3RightAugmentationUnlocked ? SkillAugmentationStatus.Locked : SkillAugmentationStatus.None;
                Skills[2].RightAugmentationStatus = presets.Skill3RightAugmentationUnlocked ? SkillAugmentationStatus.Unlocked : presets.Skill3LeftAugmentationUnlocked ? SkillAugmentationStatus.Locked : SkillAugmentationStatus.None;
            }

            if (Skills.Length > 3)
            {
                Skills[3].Upgraded = presets.Skill4Upgraded;
                Skills[3].LeftAugmentationStatus = presets.Skill4LeftAugmentationUnlocked ? SkillAugmentationStatus.Unlocked : presets.Skill4RightAugmentationUnlocked ? SkillAugmentationStatus.Locked : SkillAugmentationStatus.None;
                Skills[3].RightAugmentationStatus = presets.Skill4RightAugmentationUnlocked ? SkillAugmentationStatus.Unlocked : presets.Skill4LeftAugmentationUnlocked ? SkillAugmentationStatus.Locked : SkillAugmentationStatus.None;
            }

            if (Skills.Length > 4)
            {
                Skills[4].Upgraded = presets.Skill5Upgraded;
                Skills[4].LeftAugmentationStatus = presets.Skill5LeftAugmentationUnlocked ? SkillAugmentationStatus.Unlocked : presets.Skill5RightAugmentationUnlocked ? SkillAugmentationStatus.Locked : SkillAugmentationStatus.None;
                Skills[4].RightAugmentationStatus = presets.Skill5RightAugmentationUnlocked ? SkillAugmentationStatus.Unlocked : presets.Skill5LeftAugmentationUnlocked ? SkillAugmentationStatus.Locked : SkillAugmentationStatus.None;
            }

            // The sixth position receives only augmentation status, with no Upgraded flag from the
            // preset.
            if (Skills.Length > 5)
            {
                Skills[5].LeftAugmentationStatus = presets.UltLeftAugmentationUnlocked ? SkillAugmentationStatus.Unlocked : presets.UltRightAugmentationUnlocked ? SkillAugmentationStatus.Locked : SkillAugmentationStatus.None;
                Skills[5].RightAugmentationStatus = presets.UltRightAugmentationUnlocked ? SkillAugmentationStatus.Unlocked : presets.UltLeftAugmentationUnlocked ? SkillAugmentationStatus.Locked : SkillAugmentationStatus.None;
            }
        }

        public void SetSpecClass(CharacterSpecializationClass specClass)
        {
            SpecializationClass = specClass;
        }

        #region Experience

        /// <summary>
        /// Each step grows by i cubed plus 99, and the total adds the step. Entries 1 to 3 come to
        /// 100, 307 and 640. The final entry is roughly five hundred million, which stays within
        /// int range.
        /// </summary>
        private void CreateExperienceLevelTable()
        {
            _levelExperienceRequirements = new int[100];

            var expSum = 0;
            var expStep = 0;
            for (var i = 1; i < _levelExperienceRequirements.Length; i++)
            {
                expStep += i * i * i + 99;
                expSum += expStep;
                _levelExperienceRequirements[i] = expSum;
            }
        }

        /// <summary>
        /// Adds the difference between two table entries rather than setting the level directly.
        /// The target is capped at 99. From level 1 with 0 experience, adding one level adds 307 -
        /// 100 = 207, which reaches level 2. A count of 0, or an actor already at 99, adds nothing.
        /// </summary>
        public void AddLevels(int numberOfLevelsToAdd)
        {
            var newLevel = Mathf.Min(99, Level + numberOfLevelsToAdd);
            var newExperience = _levelExperienceRequirements[newLevel] - _levelExperienceRequirements[Level];
            AddExperience(newExperience);
        }

        /// <summary>
        /// Amounts of 0 or below are ignored. The new level is the first table index whose entry
        /// exceeds the total experience, or 99 if none does. For example, 150 experience is below
        /// entry 2 (307), so it gives level 2.
        /// </summary>
        public void AddExperience(int amount, bool skipLevelUpScreen = false)
        {
            if (amount <= 0)
                return;

            Experience += amount;

            // Experience at or beyond the last entry stays at level 99.
            var newLevel = 99;
            for (var i = 0; i < _levelExperienceRequirements.Length; i++)
            {
                if (Experience < _levelExperienceRequirements[i])
                {
                    newLevel = i;
                    break;
                }
            }

            if (newLevel == Level)
                return;

            if (!skipLevelUpScreen && !GameTemp.LevelUpCharacters.Contains(this))
                GameTemp.LevelUpCharacters.Add(this);

            // One stat point is granted per level gained, so a jump from 3 to 6 grants 3 points.
            StatPointsRemaining += newLevel - Level;
            Level = newLevel;

            // Checked on every level change at 50 or above, not only the first time 50 is crossed.
            if (Level >= 50)
            {
                AchievementHandler.UnlockAchievement(Achievements.ReachMaxLevel);
            }

            // Only skills still Locked, unlockable by level, and at or below the new level are
            // unlocked. They are also recorded in NewSkillsUnlocked, so already unlocked skills
            // are never added twice.
            for (int i = 0; i < Skills.Length; i++)
            {
                if (Skills[i].LevelUnlockedAt > Level || Skills[i].DoesNotAutomaticallyUnlock || Skills[i].SkillStatus != SkillStatus.Locked)
                    continue;

                Skills[i].SkillStatus = SkillStatus.Unlocked;
                NewSkillsUnlocked.Add(Skills[i]);
            }
        }

        #endregion

        /// <summary>
        /// Replaces Skills with the array that the Add helper returns, rather than editing it in
        /// place.
        /// </summary>
        public void AddSkill(CharacterSkill skill)
        {
            Skills = Skills.Add(skill);
        }

        public void RemoveSkill(CharacterSkill skill)
        {
            Skills = Skills.Remove(skill);
        }

        /// <summary>
        /// Refunds one point for every level above 1 and returns base stats to 10. A Warrior gets
        /// one extra point, so a level 12 Warrior has 12 points to spend. The actor is queued for
        /// the level-up screen.
        /// </summary>
        public void ResetStats()
        {
            GameTemp.LevelUpCharacters.Add(this);
            StatPointsRemaining = Level - 1;

            BasePower = 10;
            BaseDefense = 10;
            BaseAgility = 10;
            BaseWisdom = 10;

            if (BaseClass == CharacterBaseClass.Warrior)
                StatPointsRemaining += 1;
        }

        /// <summary>
        /// Equips by item id. The item's own type decides the slot, and the slot argument is used
        /// only when the id is not found. In that case the slot is cleared by equipping null. With
        /// no match and no slot, nothing changes.
        /// </summary>
        public void EquipItem(int itemId, ItemType? slot = null)
        {
            var item = Models.Database.Items.FirstOrDefault(x => x.Id == itemId);

            if (!slot.HasValue && item == null)
                return;

            EquipItem(item == null ? slot.Value : item.ItemType, item);
        }

        /// <summary>
        /// Slot values other than the five equipment types change nothing. Passing null clears the
        /// slot.
        /// </summary>
        public void EquipItem(ItemType slot, EquippableItem item)
        {
            var previousItem = GetEquippedItem(slot);

            switch (slot)
            {
                case ItemType.Weapon:
                    Weapon = item;
                    break;
                case ItemType.Offhand:
                    Shield = item;
                    break;
                case ItemType.Helm:
                    Helmet = item;
                    break;
                case ItemType.Armor:
                    Armor = item;
                    break;
                case ItemType.Accessory:
                    Accessory = item;
                    break;
            }
        }

        /// <summary>
        /// The Offhand slot reads the Shield property. Any other slot type returns null.
        /// </summary>
        public EquippableItem GetEquippedItem(ItemType slot)
        {
            switch (slot)
            {
                case ItemType.Weapon:
                    return Weapon;
                case ItemType.Offhand:
                    return Shield;
                case ItemType.Helm:
                    return Helmet;
                case ItemType.Armor:
                    return Armor;
                case ItemType.Accessory:
                    return Accessory;
            }

            return null;
        }

        /// <summary>
        /// True only when a next-tier item exists, it has a crafting recipe, and the inventory
        /// holds at least the required quantity of every component. Null component entries are
        /// skipped, so a recipe with no real components passes.
        /// </summary>
        public bool CanUpgrade(ItemType itemSlot)
        {
            var upgrade = GetUpgradeForSlot(itemSlot);

            if (upgrade == null)
                return false;

            var recipe = Models.Database.CraftingRecipes.FirstOrDefault(x => x.ItemId == upgrade.Id);
            if (recipe == null)
                return false;

            for (int i = 0; i < recipe.Components.Length; i++)
            {
                if (recipe.Components[i] == null)
                    continue;

                if (MainData.PlayerData.TotalOfItem(recipe.Components[i].ItemId) < recipe.Components[i].Quantity)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Finds the database item one tier above what is equipped, of the same slot type and made
        /// for this base class. An empty slot looks for tier 1. An Archer's accessory slot never
        /// has an upgrade here.
        /// </summary>
        public EquippableItem GetUpgradeForSlot(ItemType itemSlot)
        {
            if (BaseClass == CharacterBaseClass.Archer && itemSlot == ItemType.Accessory)
            {
                return null;
            }
            bool isOffhandAxe = SpecializationClass == CharacterSpecializationClass.Berserker && itemSlot == ItemType.Offhand;
            var item = GetEquippedItem(itemSlot);
            // For example, a tier 2 weapon looks for a tier 3 weapon.
            var nextTier = item == null ? 1 : item.Tier + 1;
            // For offhand items, ids 1270 to 1273 qualify only for the Berserker specialization
            // and every other offhand id only for the rest. Other slots are not filtered by id.
            return Models.Database.Items.FirstOrDefault(x => x.Tier == nextTier
                                                             && x.ItemType == itemSlot
                                                             && x.IntendedUser == BaseClass
                                                             && (x.ItemType != ItemType.Offhand || ((!isOffhandAxe && (x.Id < 1270 || x.Id > 1273)) || (isOffhandAxe && (x.Id >= 1270 && x.Id <= 1273)))));
        }

        /// <summary>
        /// Stops at the first slot that can be upgraded.
        /// </summary>
        public bool HasUpgradableGear()
        {
            return CanUpgrade(ItemType.Weapon) || CanUpgrade(ItemType.Offhand) || CanUpgrade(ItemType.Helm) ||
                   CanUpgrade(ItemType.Armor) || CanUpgrade(ItemType.Accessory);
        }

        /// <summary>
        /// True if any unlocked, non-ultimate, not yet upgraded skill exists and at least one of
        /// the class's upgrade stones is held. Failing that, true if a specialization is chosen,
        /// some skill has no active augmentation, and enough item 1099 is held.
        /// </summary>
        public bool HasUpgradableOrAugmentableSkills()
        {
            // Archer, Warrior and Bard each have their own stone id. Mage and any other class use
            // the last one.
            var upgradeStoneId = BaseClass == CharacterBaseClass.Archer ? 1259 :
                BaseClass == CharacterBaseClass.Warrior ? 1260 :
                BaseClass == CharacterBaseClass.Bard ? 1261 :
                1262;
            if (Skills.Any(x => x.SkillStatus != SkillStatus.Locked && !x.IsUltimate && !x.Upgraded && MainData.PlayerData.TotalOfItem(upgradeStoneId) > 0))
            {
                return true;
            }

            if (SpecializationClass == CharacterSpecializationClass.None)
                return false;

            // One item 1099 is needed until three skills carry an active augmentation, and two are
            // needed after that.
            var requiredFrags = Skills.Count(x => x.ActiveAugmentation != null) >= 3 ? 2 : 1;
            return Skills.Any(x => x.ActiveAugmentation == null) && MainData.PlayerData.TotalOfItem(1099) >= requiredFrags;
        }

        /// <summary>
        /// Checks the same conditions as the first test in HasUpgradableOrAugmentableSkills, but
        /// for a single skill.
        /// </summary>
        public bool CanSkillBeUpgraded(CharacterSkill skill)
        {
            var upgradeStoneId = BaseClass == CharacterBaseClass.Archer ? 1259 :
                BaseClass == CharacterBaseClass.Warrior ? 1260 :
                BaseClass == CharacterBaseClass.Bard ? 1261 :
                1262;
            return skill.SkillStatus != SkillStatus.Locked && !skill.IsUltimate && !skill.Upgraded && MainData.PlayerData.TotalOfItem(upgradeStoneId) > 0;
        }

        /// <summary>
        /// A skill can take an augmentation only when a specialization is chosen, the skill is
        /// unlocked, it has no active augmentation, and the item 1099 count meets the same
        /// one-or-two threshold.
        /// </summary>
        public bool CanSkillBeAugmented(CharacterSkill skill)
        {
            if (SpecializationClass == CharacterSpecializationClass.None || skill.SkillStatus == SkillStatus.Locked)
                return false;

            var requiredFrags = Skills.Count(x => x.ActiveAugmentation != null) >= 3 ? 2 : 1;
            return skill.ActiveAugmentation == null && MainData.PlayerData.TotalOfItem(1099) >= requiredFrags;
        }

        /// <summary>
        /// First throws for an unknown id. One item is removed from the inventory before its effect
        /// is applied. Only HpRestoreAmount is handled here, so an item without a positive HP
        /// amount is used up with no effect in this method.
        /// </summary>
        public void UseItem(int itemId)
        {
            var item = Models.Database.Items.First(x => x.Id == itemId);
            MainData.PlayerData.RemoveItem(itemId, 1);

            if (item.HpRestoreAmount > 0)
            {
                Hp += item.HpRestoreAmount;
            }
        }

        /// <summary>
        /// Mirror of the save-data constructor. Empty slots are written as id 0 and Mp is cast to
        /// int, dropping any fractional part. StatModifiers is copied to a new array, but the
        /// Skills array is handed over as is, so the save object and the actor share it.
        /// </summary>
        public GameActorSaveData GetSaveData()
        {
            return new GameActorSaveData
            {
                ActorId = ActorId,
                Name = Name,
                Level = Level,
                MaxLevel = MaxLevel,
                Experience = Experience,

                SpriteTextureName = SpriteTextureName,
                SpriteIndex = SpriteIndex,
                SpriteTransparent = SpriteTransparent,
                FaceTextureName = FaceTextureName,
                FaceIndex = FaceIndex,

                BaseCharacterClassId = BaseCharacterClassId,
                SpecializationClass = SpecializationClass,
                BattlerAnimationId = BattlerAnimationId,

                Skills = Skills,
                StatModifiers = StatModifiers.ToArray(),

                WeaponId = Weapon != null ? Weapon.Id : 0,
                ShieldId = Shield != null ? Shield.Id : 0,
                HelmetId = Helmet != null ? Helmet.Id : 0,
                ArmorId = Armor != null ? Armor.Id : 0,
                AccessoryId = Accessory != null ? Accessory.Id : 0,

                BaseAgility = BaseAgility, BasePower = BasePower, BaseDefense = BaseDefense, BaseWisdom = BaseWisdom,

                Enchantment = Enchantment, EnchantmentTier2 = EnchantmentTier2, EnchantmentTier3 = EnchantmentTier3, EnchantmentTier4 = EnchantmentTier4,
                BonusDefense = BonusDefense, BonusPower = BonusPower, BonusWisdom = BonusWisdom, BonusAgility = BonusAgility,
                BonusHp = BonusHp, BonusCritRate = BonusCritRate, BonusMpRegen = BonusMpRegen, BonusSpeed = BonusSpeed,
                BonusDodgeRate = BonusDodgeRate, BonusBlockRate = BonusBlockRate,

                AttackAnimationId = AttackAnimationId,
                Hp = Hp,
                Mp = (int)Mp,
                StatPointsRemaining = StatPointsRemaining
            };
        }
    }
}
