/*
 * Computes a character's combat stats on demand from base values, five equipment slots, flat
 * bonuses, a specialization class, the player's relics and a list of stat modifiers. Most stats
 * share one formula: ((base + summed flat changes + any relic bonus) × base multiplier + item
 * values + flat bonus) × actual multiplier. Each multiplier starts at 1, adds every modifier's
 * deviation from 1 through GetActualMultiplierFromStatMultiplier, and is then floored at 0. Stats
 * chain: max HP and both defenses read Defense, max MP, crit multiplier and MP regen read Wisdom,
 * crit rate, dodge and speed read Agility, and both damage stats read Power. Nothing is cached, so
 * every read walks StatModifiers again and rereads the shared MainData.PlayerData. The
 * WithoutStatModifers variants drop modifiers entirely, while the WithoutDebuffs variants keep
 * only modifiers that do not lower that stat.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battle;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Data.Items;
using Assets.Scripts.Models;
using UnityEngine;

namespace Assets.Scripts.Player
{
    /// <summary>
    /// Instances hold only raw inputs: base stats, equipment, flat bonuses, enchantment slots,
    /// specialization and modifiers. Every stat that combat code reads is a computed property over
    /// these inputs. IncludeRelics and BaseMaxMpOffset are virtual, so a subclass can decide
    /// whether the player's relics count and change the MP starting value without touching any
    /// formula.
    /// </summary>
    public class CharacterStats
    {
        /// <summary>
        /// These are the temporary modifiers, and each one can change many stats at once through
        /// its own change and multiplier fields. The constructor creates an empty list, and every
        /// modifier-aware getter reads StatModifiers.Count directly, so the field must never be set
        /// to null. Order in the list does not change any result, because flat changes and
        /// multiplier deviations are summed (or multiplied, in the WithoutDebuffs getters).
        /// </summary>
        public List<StatModifier> StatModifiers;

        /// <summary>
        /// This is one of five equipment slots. A null slot adds 0 to every stat. An equipped
        /// item's matching field is added after the base multiplier and before the actual
        /// multiplier, so item values are scaled only by the actual multiplier and never by the
        /// base one.
        /// </summary>
        public EquippableItem Weapon { get; set; }
        public EquippableItem Shield { get; set; }
        public EquippableItem Helmet { get; set; }
        public EquippableItem Armor { get; set; }
        public EquippableItem Accessory { get; set; }
        /// <summary>
        /// Finds the player's inventory entry for the equipped accessory by matching ItemId against
        /// Accessory.Id. FirstOrDefault returns the first match, or null when no entry matches. It
        /// always searches MainData.PlayerData.Items, whichever character this object describes.
        /// With no accessory equipped it returns null without reading the inventory.
        /// </summary>
        public InventoryItem AccessoryInventoryItem
        {
            get
            {
                if (Accessory != null)
                {
                    return MainData.PlayerData.Items.FirstOrDefault(x => x.ItemId == Accessory.Id);
                }
                return null;
            }
        }

        /// <summary>
        /// These are four enchantment slots. GetCountOfEnchantment compares the same-named slots of
        /// the GameActor it is given, not these fields.
        /// </summary>
        public Enchantment Enchantment;
        public Enchantment EnchantmentTier2;
        public Enchantment EnchantmentTier3;
        public Enchantment EnchantmentTier4;
        /// <summary>
        /// These are flat bonuses, each added to one stat and its modifier-free variant, next to
        /// the item values: after the base multiplier and before the actual multiplier. Max MP, the
        /// damage stats, the crit multiplier, both defenses and block strength have no flat bonus
        /// field.
        /// </summary>
        public int BonusDefense;
        public int BonusPower;
        public int BonusWisdom;
        public int BonusAgility;
        public int BonusHp;
        public int BonusCritRate;
        public int BonusMpRegen;
        public int BonusSpeed;
        public int BonusDodgeRate;
        public int BonusBlockRate;

        /// <summary>
        /// The getters read this to apply class rules. A Berserker has max MP fixed at 100, and its
        /// current MP becomes a damage multiplier. A Healer's max MP is doubled. A Ranger gains
        /// crit rate, crit multiplier and speed. An Elementalist gains MP regen. A change takes
        /// effect on the next read, since nothing is cached.
        /// </summary>
        public CharacterSpecializationClass SpecializationClass { get; set; }

        public int StatPointsRemaining { get; set; }
        public List<CharacterSkill> NewSkillsUnlocked { get; set; }

        /// <summary>
        /// Only the modifier list is initialised here. Equipment slots stay null, base stats and
        /// bonuses stay 0, and Hp and Mp stay 0 until they are assigned.
        /// </summary>
        public CharacterStats()
        {
            StatModifiers = new List<StatModifier>();
        }

        /// <summary>
        /// Converts a modifier's multiplier into its deviation from 1 so that several modifiers can
        /// be summed: 1.5 gives 0.5 and 0.8 gives -0.2. Zero or a negative value gives 0, so such a
        /// value leaves the stat unchanged, acting like 1 rather than wiping the stat out. Because
        /// deviations are summed, 1.5 and 1.2 together give 1 + 0.5 + 0.2 = 1.7, not 1.8, and two
        /// halvings give 1 - 0.5 - 0.5 = 0. Callers floor that result at 0.
        /// </summary>
        private float GetActualMultiplierFromStatMultiplier(float statMultiplier)
        {

            if (statMultiplier <= 0)
            {
                return 0;
            }
            if (statMultiplier >= 1)
            {
                return (statMultiplier - 1);
            }
            else
            {
                // Values between 0 and 1 yield statMultiplier - 1 as well, now negative, so 0.75
                // lowers a summed multiplier by 0.25.
                return -(1 - statMultiplier);
            }
        }

        #region HP

        private int _hp;
        /// <summary>
        /// The setter clamps to 0..MaxHp and recomputes MaxHp, and through it Defense and every
        /// modifier, on each assignment. The clamp happens only at assignment: if equipment or
        /// modifiers later lower MaxHp, the stored value stays above it until the next assignment.
        /// For example, with MaxHp 120, assigning 150 stores 120 and assigning -5 stores 0.
        /// </summary>
        public int Hp { get { return _hp; } set { _hp = Mathf.Clamp(value, 0, MaxHp); } }
        /// <summary>
        /// BaseMaxHp grows by this many points for each point of fully computed Defense, so defense
        /// modifiers, defense relics and item defense all raise max HP as well.
        /// </summary>
        public int HpPerDefensePoint { get; set; }
        public int BaseMaxHpOffset { get; set; }
        /// <summary>
        /// Uses the fully modified Defense, so max HP rises and falls with defense buffs and
        /// debuffs. For example, an offset of 50 plus Defense 10 at 5 HP per point gives 100.
        /// </summary>
        public int BaseMaxHp
        {
            get
            {
                return BaseMaxHpOffset + (Defense * HpPerDefensePoint);
            }
        }

        /// <summary>
        /// Uses DefenseWithoutStatModifers, which ignores every modifier, buffs included, so
        /// MaxHpWithoutDebuffs gains nothing from defense buffs either.
        /// </summary>
        private int BaseMaxHpWithoutDebuffs
        {
            get
            {
                return BaseMaxHpOffset + (DefenseWithoutStatModifers * HpPerDefensePoint);
            }
        }

        /// <summary>
        /// Gates every relic bonus: HP, power, wisdom, defense and block strength. It returns true
        /// here. A subclass that returns false makes its stats ignore the relics held in the shared
        /// MainData.PlayerData.
        /// </summary>
        protected virtual bool IncludeRelics
        {
            get { return true; }
        }

        /// <summary>
        /// Summed BaseMaxHpChange plus relic HP is added to BaseMaxHp and multiplied by the base
        /// multiplier. Item MaxHp and BonusHp are then added, and the total is scaled by the actual
        /// multiplier and truncated to int. Example: BaseMaxHp 100, the bread and cake relics
        /// (+10), one modifier with BaseMaxHpMultiplier 1.2, and armor MaxHp 20 give (100 + 10) ×
        /// 1.2 + 20 = 152.
        /// </summary>
        public int MaxHp
        {
            get
            {
                float baseHpMultiplier = 1;
                float actualHpMultiplier = 1;
                int baseHpChange = 0;

                // Flat changes are summed, and each multiplier contributes only its deviation from
                // 1, so modifiers combine additively rather than compounding.
                for (int i = 0; i < StatModifiers.Count; i++)
                {
                    baseHpChange += StatModifiers[i].BaseMaxHpChange;
                    baseHpMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].BaseMaxHpMultiplier);
                    actualHpMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].ActualMaxHpMultiplier);
                }
                // These floors stop stacked reductions from producing a negative max HP. A summed
                // multiplier of exactly 0 zeroes everything it scales.
                if (baseHpMultiplier < 0)
                {
                    baseHpMultiplier = 0;
                }
                if (actualHpMultiplier < 0)
                {
                    actualHpMultiplier = 0;
                }
                // Relic HP is added to the flat change, so it is scaled by the base multiplier
                // too. The three relics together add 25.
                if (IncludeRelics)
                {
                    baseHpChange += (MainData.PlayerData.HasRelicBread ? 2 : 0) +
                        (MainData.PlayerData.HasRelicCake ? 8 : 0) +
                        (MainData.PlayerData.HasRelicBerries ? 15 : 0);
                }
                // The int cast truncates toward zero, so 152.9 becomes 152.
                return (int)((((BaseMaxHp + baseHpChange) * baseHpMultiplier) + (Weapon != null ? Weapon.MaxHp : 0) + (Shield != null ? Shield.MaxHp : 0) + (Helmet != null ? Helmet.MaxHp : 0) + (Armor != null ? Armor.MaxHp : 0) + (Accessory != null ? Accessory.MaxHp : 0) + BonusHp) * actualHpMultiplier);
            }
        }

        /// <summary>
        /// Computes max HP as if no modifier lowered it. A modifier counts only when its actual and
        /// base HP multipliers are both at least 1 and its flat HP change is not negative. A
        /// modifier failing any one check is dropped whole, positive parts included. A modifier
        /// with a 0 multiplier, which MaxHp treats as neutral, also fails. Accepted multipliers are
        /// multiplied rather than summed, so 1.5 and 1.2 give 1.8 here but 1.7 in MaxHp.
        /// </summary>
        public int MaxHpWithoutDebuffs
        {
            get
            {
                float baseHpMultiplier = 1;
                float actualHpMultiplier = 1;
                int baseHpChange = 0;

                for (int i = 0; i < StatModifiers.Count; i++)
                {
                    // All three HP fields must be non-reducing. Because every accepted multiplier
                    // is at least 1, the products below can never fall under 1, and no floor is
                    // needed.
                    if (StatModifiers[i].ActualMaxHpMultiplier >= 1 && StatModifiers[i].BaseMaxHpMultiplier >= 1 && StatModifiers[i].BaseMaxHpChange >= 0)
                    {
                        baseHpChange += StatModifiers[i].BaseMaxHpChange;
                        if (StatModifiers[i].BaseMaxHpMultiplier > 0)
                        {
                            baseHpMultiplier *= StatModifiers[i].BaseMaxHpMultiplier;
                        }
                        if (StatModifiers[i].ActualMaxHpMultiplier > 0)
                        {
                            actualHpMultiplier *= StatModifiers[i].ActualMaxHpMultiplier;
                        }
                    }
                }
                // Relic HP is applied exactly as in MaxHp, so the two values differ only in
                // modifier handling and in the Defense used for the base.
                if (IncludeRelics)
                {
                    baseHpChange += (MainData.PlayerData.HasRelicBread ? 2 : 0) +
                        (MainData.PlayerData.HasRelicCake ? 8 : 0) +
                        (MainData.PlayerData.HasRelicBerries ? 15 : 0);
                }
                // Items and BonusHp are added and truncated the same way as in MaxHp.
                return (int)((((BaseMaxHpWithoutDebuffs + baseHpChange) * baseHpMultiplier) + (Weapon != null ? Weapon.MaxHp : 0) + (Shield != null ? Shield.MaxHp : 0) + (Helmet != null ? Helmet.MaxHp : 0) + (Armor != null ? Armor.MaxHp : 0) + (Accessory != null ? Accessory.MaxHp : 0) + BonusHp) * actualHpMultiplier);
            }
        }
        #endregion

        #region MP
        private double _mp;
        /// <summary>
        /// Mp is stored as a double and clamped to 0..MaxMp, but only on assignment, and MaxMp is
        /// recomputed each time. For a Berserker the cap is a flat 100, which also bounds the
        /// damage bonus derived from Mp.
        /// </summary>
        public double Mp { get { return _mp; } set { _mp = value; if (_mp > MaxMp) { _mp = MaxMp; } if (_mp < 0) { _mp = 0; } } }
        /// <summary>
        /// This is the MP every character has before Wisdom counts. It is 40 here, and a subclass
        /// can override it.
        /// </summary>
        protected virtual double BaseMaxMpOffset
        {
            get { return 40; }
        }

        /// <summary>
        /// Gives half a point of MP per point of fully modified Wisdom, plus the offset. For
        /// example, Wisdom 20 gives 10 + 40 = 50. The product is computed in float and then widened
        /// to double.
        /// </summary>
        public double BaseMaxMp
        {
            get
            {
                return (Wisdom * 0.5F) + BaseMaxMpOffset;
            }
        }

        /// <summary>
        /// Uses WisdomWithoutDebuffs, which keeps wisdom buffs. BaseMaxHpWithoutDebuffs, by
        /// contrast, uses a defense that drops all modifiers.
        /// </summary>
        private double BaseMaxMpWithoutDebuffs
        {
            get
            {
                return (WisdomWithoutDebuffs * 0.5F) + BaseMaxMpOffset;
            }
        }



        /// <summary>
        /// Unlike most stats, max MP has no relic or flat bonus term, and the result stays a double
        /// without truncation. Example with no modifiers: BaseMaxMp 50 plus 10 MP from items gives
        /// 60. A Healer doubles that to 120, and then the actual multiplier applies.
        /// </summary>
        public double MaxMp
        {
            get
            {
                // A Berserker's max MP is fixed at 100 whatever its wisdom, items or modifiers
                // are, and the rest of the getter is skipped.
                if (SpecializationClass == CharacterSpecializationClass.Berserker)
                {
                    return 100;
                }

                float baseMpMultiplier = 1;
                float actualMpMultiplier = 1;
                int baseMpChange = 0;

                for (int i = 0; i < StatModifiers.Count; i++)
                {
                    baseMpChange += StatModifiers[i].BaseMaxMpChange;
                    baseMpMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].BaseMaxMpMultiplier);
                    actualMpMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].ActualMaxMpMultiplier);
                }
                if (baseMpMultiplier < 0)
                {
                    baseMpMultiplier = 0;
                }
                if (actualMpMultiplier < 0)
                {
                    actualMpMultiplier = 0;
                }
                var actualMaxMp = ((BaseMaxMp + baseMpChange) * baseMpMultiplier) + (Weapon != null ? Weapon.MaxMp : 0) + (Shield != null ? Shield.MaxMp : 0) + (Helmet != null ? Helmet.MaxMp : 0) + (Armor != null ? Armor.MaxMp : 0) + (Accessory != null ? Accessory.MaxMp : 0);

                // The doubling covers both the scaled base and the item MP, so gear MP counts
                // twice for a Healer as well.
                if (SpecializationClass == CharacterSpecializationClass.Healer)
                {
                    actualMaxMp *= 2;
                }

                return actualMaxMp * actualMpMultiplier;
            }
        }

        /// <summary>
        /// Applies the same filter and multiplicative combining as MaxHpWithoutDebuffs to the three
        /// MP fields, with BaseMaxMpWithoutDebuffs as the base. A Berserker still returns a flat
        /// 100, and a Healer still doubles.
        /// </summary>
        public double MaxMpWithoutDebuffs
        {
            get
            {
                if (SpecializationClass == CharacterSpecializationClass.Berserker)
                {
                    return 100;
                }

                float baseMpMultiplier = 1;
                float actualMpMultiplier = 1;
                int baseMpChange = 0;

                for (int i = 0; i < StatModifiers.Count; i++)
                {
                    // A modifier is kept only if none of its MP fields lowers max MP. For example,
                    // a modifier with BaseMaxMpMultiplier 1.3 but a flat change of -5 is skipped
                    // entirely, and its 1.3 is lost with it.
                    if (StatModifiers[i].ActualMaxMpMultiplier >= 1 && StatModifiers[i].BaseMaxMpMultiplier >= 1 && StatModifiers[i].BaseMaxMpChange >= 0)
                    {
                        baseMpChange += StatModifiers[i].BaseMaxMpChange;
                        if (StatModifiers[i].BaseMaxMpMultiplier > 0)
                        {
                            baseMpMultiplier *= StatModifiers[i].BaseMaxMpMultiplier;
                        }
                        if (StatModifiers[i].ActualMaxMpMultiplier > 0)
                        {
                            actualMpMultiplier *= StatModifiers[i].ActualMaxMpMultiplier;
                        }
                    }
                }

                var actualMaxMp = ((BaseMaxMpWithoutDebuffs + baseMpChange) * baseMpMultiplier) + (Weapon != null ? Weapon.MaxMp : 0) + (Shield != null ? Shield.MaxMp : 0) + (Helmet != null ? Helmet.MaxMp : 0) + (Armor != null ? Armor.MaxMp : 0) + (Accessory != null ? Accessory.MaxMp : 0);

                if (SpecializationClass == CharacterSpecializationClass.Healer)
                {
                    actualMaxMp *= 2;
                }

                return actualMaxMp * actualMpMultiplier;
            }
        }
        #endregion

        #region POWER
        /// <summary>
        /// This is raw power. Power builds on it, and both damage stats build on Power.
        /// </summary>
        public int BasePower { get; set; }
        /// <summary>
        /// Relic power (tablet 1, scroll 3, necklace 3, at most 7 in total) joins the flat change
        /// before the base multiplier. Example: BasePower 10, all three relics, a base multiplier
        /// of 1.5, weapon Power 5 and BonusPower 2 give (10 + 7) × 1.5 + 5 + 2 = 32.5, truncated to
        /// 32. Both damage stats start from this value, so power modifiers raise damage in addition
        /// to the damage modifiers themselves.
        /// </summary>
        public int Power
        {
            get
            {
                float basePowerMultiplier = 1;
                float actualPowerMultiplier = 1;
                int basePowerChange = 0;

                for (int i = 0; i < StatModifiers.Count; i++)
                {
                    basePowerChange += StatModifiers[i].BasePowerChange;
                    basePowerMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].BasePowerMultiplier);
                    actualPowerMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].ActualPowerMultiplier);
                }
                if (basePowerMultiplier < 0)
                {
                    basePowerMultiplier = 0;
                }
                if (actualPowerMultiplier < 0)
                {
                    actualPowerMultiplier = 0;
                }

                if (IncludeRelics)
                {
                    basePowerChange += (MainData.PlayerData.HasRelicTablet ? 1 : 0) +
                        (MainData.PlayerData.HasRelicScroll ? 3 : 0) +
                        (MainData.PlayerData.HasRelicNecklace ? 3 : 0);
                }
                return (int)((((BasePower + basePowerChange) * basePowerMultiplier) + (Weapon != null ? Weapon.Power : 0) + (Shield != null ? Shield.Power : 0) + (Helmet != null ? Helmet.Power : 0) + (Armor != null ? Armor.Power : 0) + (Accessory != null ? Accessory.Power : 0) + BonusPower) * actualPowerMultiplier);

            }
        }
        /// <summary>
        /// Computes power with every modifier left out. The multipliers stay at 1, and only relics,
        /// items and BonusPower are added to BasePower. Both modifier-free damage stats start from
        /// this value.
        /// </summary>
        public int PowerWithoutStatModifers
        {
            get
            {
                float basePowerMultiplier = 1;
                float actualPowerMultiplier = 1;
                int basePowerChange = 0;

                if (IncludeRelics)
                {
                    basePowerChange += (MainData.PlayerData.HasRelicTablet ? 1 : 0) +
                        (MainData.PlayerData.HasRelicScroll ? 3 : 0) +
                        (MainData.PlayerData.HasRelicNecklace ? 3 : 0);
                }
                return (int)((((BasePower + basePowerChange) * basePowerMultiplier) + (Weapon != null ? Weapon.Power : 0) + (Shield != null ? Shield.Power : 0) + (Helmet != null ? Helmet.Power : 0) + (Armor != null ? Armor.Power : 0) + (Accessory != null ? Accessory.Power : 0) + BonusPower) * actualPowerMultiplier);

            }
        }
        #endregion

        #region WISDOM
        public int BaseWisdom { get; set; }
        /// <summary>
        /// Feeds max MP, the crit multiplier and MP regen. The only relic term is the quill (+3),
        /// added to the flat change before the base multiplier.
        /// </summary>
        public int Wisdom
        {
            get
            {
                float baseWisdomMultiplier = 1;
                float actualWisdomMultiplier = 1;
                int baseWisdomChange = 0;

                for (int i = 0; i < StatModifiers.Count; i++)
                {
                    baseWisdomChange += StatModifiers[i].BaseWisdomChange;
                    baseWisdomMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].BaseWisdomMultiplier);
                    actualWisdomMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].ActualWisdomMultiplier);
                }
                if (baseWisdomMultiplier < 0)
                {
                    baseWisdomMultiplier = 0;
                }
                if (actualWisdomMultiplier < 0)
                {
                    actualWisdomMultiplier = 0;
                }
                if (IncludeRelics)
                {
                    baseWisdomChange += MainData.PlayerData.HasRelicQuill ? 3 : 0;
                }
                return (int)((((BaseWisdom + baseWisdomChange) * baseWisdomMultiplier) + (Weapon != null ? Weapon.Wisdom : 0) + (Shield != null ? Shield.Wisdom : 0) + (Helmet != null ? Helmet.Wisdom : 0) + (Armor != null ? Armor.Wisdom : 0) + (Accessory != null ? Accessory.Wisdom : 0) + BonusWisdom) * actualWisdomMultiplier);

            }
        }

        /// <summary>
        /// Computes wisdom with no modifiers at all. The modifier-free crit multiplier and MP regen
        /// use this value, whereas max MP without debuffs uses WisdomWithoutDebuffs.
        /// </summary>
        public int WisdomWithoutStatModifers
        {
            get
            {
                float baseWisdomMultiplier = 1;
                float actualWisdomMultiplier = 1;
                int baseWisdomChange = 0;
                if (IncludeRelics)
                {
                    baseWisdomChange += MainData.PlayerData.HasRelicQuill ? 3 : 0;
                }

                return (int)((((BaseWisdom + baseWisdomChange) * baseWisdomMultiplier) + (Weapon != null ? Weapon.Wisdom : 0) + (Shield != null ? Shield.Wisdom : 0) + (Helmet != null ? Helmet.Wisdom : 0) + (Armor != null ? Armor.Wisdom : 0) + (Accessory != null ? Accessory.Wisdom : 0) + BonusWisdom) * actualWisdomMultiplier);

            }
        }

        /// <summary>
        /// A modifier is kept only when both wisdom multipliers are at least 1 and its flat change
        /// is not negative, and the kept multipliers are multiplied together. Example: two
        /// modifiers with base multipliers 1.2 and 0.8, actual multipliers of 1 and no flat change.
        /// Only the first counts here, giving BaseWisdom × 1.2, while Wisdom would use 1 + 0.2 -
        /// 0.2 = 1.
        /// </summary>
        public int WisdomWithoutDebuffs
        {
            get
            {
                float baseWisdomMultiplier = 1;
                float actualWisdomMultiplier = 1;
                int baseWisdomChange = 0;

                for (int i = 0; i < StatModifiers.Count; i++)
                {
                    if (StatModifiers[i].BaseWisdomMultiplier >= 1 && StatModifiers[i].ActualWisdomMultiplier >= 1 && StatModifiers[i].BaseWisdomChange >= 0)
                    {
                        baseWisdomChange += StatModifiers[i].BaseWisdomChange;
                        if (StatModifiers[i].BaseWisdomMultiplier > 0)
                        {
                            baseWisdomMultiplier *= StatModifiers[i].BaseWisdomMultiplier;
                        }
                        if (StatModifiers[i].ActualWisdomMultiplier > 0)
                        {
                            actualWisdomMultiplier *= StatModifiers[i].ActualWisdomMultiplier;
                        }
                    }
                }
                if (IncludeRelics)
                {
                    baseWisdomChange += MainData.PlayerData.HasRelicQuill ? 3 : 0;
                }
                return (int)((((BaseWisdom + baseWisdomChange) * baseWisdomMultiplier) + (Weapon != null ? Weapon.Wisdom : 0) + (Shield != null ? Shield.Wisdom : 0) + (Helmet != null ? Helmet.Wisdom : 0) + (Armor != null ? Armor.Wisdom : 0) + (Accessory != null ? Accessory.Wisdom : 0) + BonusWisdom) * actualWisdomMultiplier);
            }
        }
        #endregion

        #region Defense
        public int BaseDefense { get; set; }
        /// <summary>
        /// Feeds max HP through BaseMaxHp and feeds both physical and magical defense. The relic
        /// terms are the pendant (+3) and the sword (+15). They are added before the floors, but
        /// those floors touch only the multipliers, so the placement does not change the result.
        /// </summary>
        public int Defense
        {
            get
            {
                float baseDefenseMultiplier = 1;
                float actualDefenseMultiplier = 1;
                int baseDefenseChange = 0;

                for (int i = 0; i < StatModifiers.Count; i++)
                {
                    baseDefenseChange += StatModifiers[i].BaseDefenseChange;
                    baseDefenseMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].BaseDefenseMultiplier);
                    actualDefenseMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].ActualDefenseMultiplier);
                }
                if (IncludeRelics)
                {
                    if (MainData.PlayerData.HasRelicPendant)
                    {
                        baseDefenseChange += 3;
                    }
                    if (MainData.PlayerData.HasRelicSword)
                    {
                        baseDefenseChange += 15;
                    }
                }
                if (baseDefenseMultiplier < 0)
                {
                    baseDefenseMultiplier = 0;
                }
                if (actualDefenseMultiplier < 0)
                {
                    actualDefenseMultiplier = 0;
                }
                return (int)((((BaseDefense + baseDefenseChange) * baseDefenseMultiplier) + (Weapon != null ? Weapon.Defense : 0) + (Shield != null ? Shield.Defense : 0) + (Helmet != null ? Helmet.Defense : 0) + (Armor != null ? Armor.Defense : 0) + (Accessory != null ? Accessory.Defense : 0) + BonusDefense) * actualDefenseMultiplier);
            }
        }

        /// <summary>
        /// Computes defense without any modifiers. BaseMaxHpWithoutDebuffs and both modifier-free
        /// defense bases use this value. Relics, items and BonusDefense still count.
        /// </summary>
        public int DefenseWithoutStatModifers
        {
            get
            {
                float baseDefenseMultiplier = 1;
                float actualDefenseMultiplier = 1;
                int baseDefenseChange = 0;

                if (IncludeRelics)
                {
                    if (MainData.PlayerData.HasRelicPendant)
                    {
                        baseDefenseChange += 3;
                    }
                    if (MainData.PlayerData.HasRelicSword)
                    {
                        baseDefenseChange += 15;
                    }
                }
                return (int)((((BaseDefense + baseDefenseChange) * baseDefenseMultiplier) + (Weapon != null ? Weapon.Defense : 0) + (Shield != null ? Shield.Defense : 0) + (Helmet != null ? Helmet.Defense : 0) + (Armor != null ? Armor.Defense : 0) + (Accessory != null ? Accessory.Defense : 0) + BonusDefense) * actualDefenseMultiplier);
            }
        }
        #endregion

        #region Agility
        public int BaseAgility { get; set; }
        /// <summary>
        /// Feeds crit rate (×0.3), dodge rate (×0.1) and speed (×0.5). No relic affects agility.
        /// </summary>
        public int Agility
        {
            get
            {
                float baseAgilityMultiplier = 1;
                float actualAgilityMultiplier = 1;
                int baseAgilityChange = 0;

                for (int i = 0; i < StatModifiers.Count; i++)
                {
                    baseAgilityChange += StatModifiers[i].BaseAgilityChange;
                    baseAgilityMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].BaseAgilityMultiplier);
                    actualAgilityMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].ActualAgilityMultiplier);
                }
                if (baseAgilityMultiplier < 0)
                {
                    baseAgilityMultiplier = 0;
                }
                if (actualAgilityMultiplier < 0)
                {
                    actualAgilityMultiplier = 0;
                }
                return (int)((((BaseAgility + baseAgilityChange) * baseAgilityMultiplier) + (Weapon != null ? Weapon.Agility : 0) + (Shield != null ? Shield.Agility : 0) + (Helmet != null ? Helmet.Agility : 0) + (Armor != null ? Armor.Agility : 0) + (Accessory != null ? Accessory.Agility : 0) + BonusAgility) * actualAgilityMultiplier);
            }
        }
        /// <summary>
        /// Returns base agility plus item agility and BonusAgility, with both multipliers fixed at
        /// 1, so no modifier or relic changes it.
        /// </summary>
        public int AgilityWithoutStatModifers
        {
            get
            {
                float baseAgilityMultiplier = 1;
                float actualAgilityMultiplier = 1;
                int baseAgilityChange = 0;

                return (int)((((BaseAgility + baseAgilityChange) * baseAgilityMultiplier) + (Weapon != null ? Weapon.Agility : 0) + (Shield != null ? Shield.Agility : 0) + (Helmet != null ? Helmet.Agility : 0) + (Armor != null ? Armor.Agility : 0) + (Accessory != null ? Accessory.Agility : 0) + BonusAgility) * actualAgilityMultiplier);
            }
        }
        #endregion

        #region PHYSICAL DAMAGE

        /// <summary>
        /// Physical damage starts from the fully modified Power, converted to double after Power's
        /// own int truncation.
        /// </summary>
        public double BasePhysicalDamage
        {
            get
            {
                return Power;
            }
        }

        public double BasePhysicalDamageWithoutStatModifers
        {
            get
            {
                return PowerWithoutStatModifers;
            }
        }

        /// <summary>
        /// Physical-damage modifiers stack on top of those already applied through Power. Item
        /// Damage fields are added after the base multiplier, and no flat bonus field exists for
        /// damage. Example with no modifiers: Power 20 plus weapon Damage 8 gives 28. A Berserker
        /// with 60 MP multiplies that by 1.3, giving 36.4.
        /// </summary>
        public double PhysicalDamage
        {
            get
            {
                float basePhysicalDamageMultiplier = 1;
                float actualPhysicalDamageMultiplier = 1;
                int basePhysicalDamageChange = 0;

                for (int i = 0; i < StatModifiers.Count; i++)
                {
                    basePhysicalDamageChange += StatModifiers[i].BasePhysicalDamageChange;
                    basePhysicalDamageMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].BasePhysicalDamageMultiplier);
                    actualPhysicalDamageMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].ActualPhysicalDamageMultiplier);
                }
                if (basePhysicalDamageMultiplier < 0)
                {
                    basePhysicalDamageMultiplier = 0;
                }
                if (actualPhysicalDamageMultiplier < 0)
                {
                    actualPhysicalDamageMultiplier = 0;
                }
                // The Berserker bonus is added after the floor, at 0.5% per MP point, so it raises
                // the multiplier even when modifiers had brought it down to 0. Mp 100 adds 0.5. It
                // reads the stored Mp, so spending MP lowers damage immediately.
                actualPhysicalDamageMultiplier += SpecializationClass == CharacterSpecializationClass.Berserker ? (float)Mp * 0.005f : 0;
                return (((BasePhysicalDamage + basePhysicalDamageChange) * basePhysicalDamageMultiplier) + (Weapon != null ? Weapon.Damage : 0) + (Shield != null ? Shield.Damage : 0) + (Helmet != null ? Helmet.Damage : 0) + (Armor != null ? Armor.Damage : 0) + (Accessory != null ? Accessory.Damage : 0)) * actualPhysicalDamageMultiplier;
            }
        }

        /// <summary>
        /// Drops all modifiers, including those on Power, but keeps item Damage and the Berserker
        /// MP bonus, so this value still moves with current MP.
        /// </summary>
        public double PhysicalDamageWithoutStatModifers
        {
            get
            {
                float basePhysicalDamageMultiplier = 1;
                float actualPhysicalDamageMultiplier = 1;
                int basePhysicalDamageChange = 0;

                actualPhysicalDamageMultiplier += SpecializationClass == CharacterSpecializationClass.Berserker ? (float)Mp * 0.005f : 0;
                return (((BasePhysicalDamageWithoutStatModifers + basePhysicalDamageChange) * basePhysicalDamageMultiplier) + (Weapon != null ? Weapon.Damage : 0) + (Shield != null ? Shield.Damage : 0) + (Helmet != null ? Helmet.Damage : 0) + (Armor != null ? Armor.Damage : 0) + (Accessory != null ? Accessory.Damage : 0)) * actualPhysicalDamageMultiplier;
            }
        }
        #endregion

        #region MAGICAL DAMAGE

        /// <summary>
        /// Magical damage starts from the same Power as physical damage, not from Wisdom, and adds
        /// the same item Damage fields. The two differ only in which modifier fields they read.
        /// </summary>
        public double BaseMagicalDamage
        {
            get
            {
                return Power;
            }
        }

        public double BaseMagicalDamageWithoutStatModifers
        {
            get
            {
                return PowerWithoutStatModifers;
            }
        }

        /// <summary>
        /// Computed exactly like PhysicalDamage but with the magical-damage modifier fields. With
        /// no modifiers, both damage stats return the same number.
        /// </summary>
        public double MagicalDamage
        {
            get
            {
                float baseMagicalDamageMultiplier = 1;
                float actualMagicalDamageMultiplier = 1;
                int baseMagicalDamageChange = 0;

                for (int i = 0; i < StatModifiers.Count; i++)
                {
                    baseMagicalDamageChange += StatModifiers[i].BaseMagicalDamageChange;
                    baseMagicalDamageMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].BaseMagicalDamageMultiplier);
                    actualMagicalDamageMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].ActualMagicalDamageMultiplier);
                }
                if (baseMagicalDamageMultiplier < 0)
                {
                    baseMagicalDamageMultiplier = 0;
                }
                if (actualMagicalDamageMultiplier < 0)
                {
                    actualMagicalDamageMultiplier = 0;
                }
                // Applies the same Berserker MP bonus as physical damage, added after the floor.
                actualMagicalDamageMultiplier += SpecializationClass == CharacterSpecializationClass.Berserker ? (float)Mp * 0.005f : 0;
                return (((BaseMagicalDamage + baseMagicalDamageChange) * baseMagicalDamageMultiplier) + (Weapon != null ? Weapon.Damage : 0) + (Shield != null ? Shield.Damage : 0) + (Helmet != null ? Helmet.Damage : 0) + (Armor != null ? Armor.Damage : 0) + (Accessory != null ? Accessory.Damage : 0)) * actualMagicalDamageMultiplier;
            }
        }

        /// <summary>
        /// Without modifiers this equals PhysicalDamageWithoutStatModifers, since the base, the
        /// item fields and the Berserker bonus are all shared.
        /// </summary>
        public double MagicalDamageWithoutStatModifers
        {
            get
            {
                float baseMagicalDamageMultiplier = 1;
                float actualMagicalDamageMultiplier = 1;
                int baseMagicalDamageChange = 0;

                actualMagicalDamageMultiplier += SpecializationClass == CharacterSpecializationClass.Berserker ? (float)Mp * 0.005f : 0;
                return (((BaseMagicalDamageWithoutStatModifers + baseMagicalDamageChange) * baseMagicalDamageMultiplier) + (Weapon != null ? Weapon.Damage : 0) + (Shield != null ? Shield.Damage : 0) + (Helmet != null ? Helmet.Damage : 0) + (Armor != null ? Armor.Damage : 0) + (Accessory != null ? Accessory.Damage : 0)) * actualMagicalDamageMultiplier;
            }
        }
        #endregion

        #region CRITICAL HIT RATE

        /// <summary>
        /// Gives 0.3 crit rate per point of fully modified Agility, so Agility 20 gives 6.
        /// </summary>
        public double BaseCriticalHitRate
        {
            get
            {
                return Agility * 0.3F;
            }
        }

        public double BaseCriticalHitRateWithoutStatModifers
        {
            get
            {
                return AgilityWithoutStatModifers * 0.3F;
            }
        }
        /// <summary>
        /// Example: Agility 20 gives a base of 6. A Ranger adds 5 before the base multiplier, so a
        /// base multiplier of 1.5 gives 16.5. Then 4 from items and BonusCritRate 2 bring it to
        /// 22.5. The result is a double and is not capped here.
        /// </summary>
        public double CriticalHitRate
        {
            get
            {
                float baseCriticalHitRateMultiplier = 1;
                float actualCriticalHitRateMultiplier = 1;
                int baseCriticalHitRateChange = 0;

                for (int i = 0; i < StatModifiers.Count; i++)
                {
                    baseCriticalHitRateChange += StatModifiers[i].BaseCriticalHitRateChange;
                    baseCriticalHitRateMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].BaseCriticalHitRateMultiplier);
                    actualCriticalHitRateMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].ActualCriticalHitRateMultiplier);
                }
                if (baseCriticalHitRateMultiplier < 0)
                {
                    baseCriticalHitRateMultiplier = 0;
                }

                if (actualCriticalHitRateMultiplier < 0)
                {
                    actualCriticalHitRateMultiplier = 0;
                }
                // The Ranger bonus sits inside the parentheses, so the base multiplier scales it
                // like the rest of the base.
                var rangerBonus = SpecializationClass == CharacterSpecializationClass.Ranger ? 5 : 0;
                return (((BaseCriticalHitRate + baseCriticalHitRateChange + rangerBonus) * baseCriticalHitRateMultiplier) + (Weapon != null ? Weapon.CriticalHitRate : 0) + (Shield != null ? Shield.CriticalHitRate : 0) + (Helmet != null ? Helmet.CriticalHitRate : 0) + (Armor != null ? Armor.CriticalHitRate : 0) + (Accessory != null ? Accessory.CriticalHitRate : 0) + BonusCritRate) * actualCriticalHitRateMultiplier;
            }
        }

        /// <summary>
        /// Keeps the Ranger bonus, item crit rate and BonusCritRate but applies no modifiers.
        /// </summary>
        public double CriticalHitRateWithoutStatModifers
        {
            get
            {
                float baseCriticalHitRateMultiplier = 1;
                float actualCriticalHitRateMultiplier = 1;
                int baseCriticalHitRateChange = 0;

                var rangerBonus = SpecializationClass == CharacterSpecializationClass.Ranger ? 5 : 0;
                return (((BaseCriticalHitRateWithoutStatModifers + baseCriticalHitRateChange + rangerBonus) * baseCriticalHitRateMultiplier) + (Weapon != null ? Weapon.CriticalHitRate : 0) + (Shield != null ? Shield.CriticalHitRate : 0) + (Helmet != null ? Helmet.CriticalHitRate : 0) + (Armor != null ? Armor.CriticalHitRate : 0) + (Accessory != null ? Accessory.CriticalHitRate : 0) + BonusCritRate) * actualCriticalHitRateMultiplier;
            }
        }
        #endregion

        #region CRITICAL HIT MULTIPLIER
        /// <summary>
        /// This is the flat starting point of the critical hit multiplier, before Wisdom is added.
        /// </summary>
        public double BaseCriticalHitMultiplierOffset { get { return 150; } }
        /// <summary>
        /// Each point of fully modified Wisdom adds one, so Wisdom 10 gives 160.
        /// </summary>
        public double BaseCriticalHitMultiplier
        {
            get
            {
                return Wisdom + BaseCriticalHitMultiplierOffset;
            }
        }

        public double BaseCriticalHitMultiplierWithoutStatModifers
        {
            get
            {
                return WisdomWithoutStatModifers + BaseCriticalHitMultiplierOffset;

            }
        }

        /// <summary>
        /// This stat has no flat bonus field, only item values. Example: Wisdom 10 gives 160. A
        /// Ranger adds 25 for 185, and a weapon with CriticalHitMultiplier 15 brings it to 200 when
        /// the modifiers are neutral.
        /// </summary>
        public double CriticalHitMultiplier
        {
            get
            {
                float baseCriticalHitMultiplierMultiplier = 1;
                float actualCriticalHitMultiplierMultiplier = 1;
                int baseCriticalHitMultiplierChange = 0;

                for (int i = 0; i < StatModifiers.Count; i++)
                {
                    baseCriticalHitMultiplierChange += StatModifiers[i].BaseCriticalHitMultiplierChange;
                    baseCriticalHitMultiplierMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].BaseCriticalHitMultiplierMultiplier);
                    actualCriticalHitMultiplierMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].ActualCriticalHitMultiplierMultiplier);
                }
                if (baseCriticalHitMultiplierMultiplier < 0)
                {
                    baseCriticalHitMultiplierMultiplier = 0;
                }
                if (actualCriticalHitMultiplierMultiplier < 0)
                {
                    actualCriticalHitMultiplierMultiplier = 0;
                }
                // The Ranger bonus is scaled by the base multiplier, like the crit-rate bonus.
                var rangerBonus = SpecializationClass == CharacterSpecializationClass.Ranger ? 25F : 0;
                return (((BaseCriticalHitMultiplier + baseCriticalHitMultiplierChange + rangerBonus) * baseCriticalHitMultiplierMultiplier) + (Weapon != null ? Weapon.CriticalHitMultiplier : 0) + (Shield != null ? Shield.CriticalHitMultiplier : 0) + (Helmet != null ? Helmet.CriticalHitMultiplier : 0) + (Armor != null ? Armor.CriticalHitMultiplier : 0) + (Accessory != null ? Accessory.CriticalHitMultiplier : 0)) * actualCriticalHitMultiplierMultiplier;
            }
        }

        /// <summary>
        /// Uses WisdomWithoutStatModifers for the base and keeps the Ranger bonus and item values.
        /// </summary>
        public double CriticalHitMultiplierWithoutStatModifers
        {
            get
            {
                float baseCriticalHitMultiplierMultiplier = 1;
                float actualCriticalHitMultiplierMultiplier = 1;
                int baseCriticalHitMultiplierChange = 0;

                var rangerBonus = SpecializationClass == CharacterSpecializationClass.Ranger ? 25F : 0;
                return (((BaseCriticalHitMultiplierWithoutStatModifers + baseCriticalHitMultiplierChange + rangerBonus) * baseCriticalHitMultiplierMultiplier) + (Weapon != null ? Weapon.CriticalHitMultiplier : 0) + (Shield != null ? Shield.CriticalHitMultiplier : 0) + (Helmet != null ? Helmet.CriticalHitMultiplier : 0) + (Armor != null ? Armor.CriticalHitMultiplier : 0) + (Accessory != null ? Accessory.CriticalHitMultiplier : 0)) * actualCriticalHitMultiplierMultiplier;
            }
        }
        #endregion

        #region PHYSICAL DEFENSE

        /// <summary>
        /// Takes half of the fully modified Defense. The magical base uses the same formula, so the
        /// two defenses differ only in their own modifiers and item fields.
        /// </summary>
        public double BasePhysicalDefense
        {
            get
            {
                return Defense * 0.5F;
            }
        }

        public double BasePhysicalDefenseWithoutStatModifers
        {
            get
            {
                return DefenseWithoutStatModifers * 0.5F;
            }
        }

        /// <summary>
        /// Defense modifiers have already shaped the base, and physical-defense modifiers apply on
        /// top of them. Example: Defense 30 gives 15. A modifier with BasePhysicalDefenseMultiplier
        /// 2 makes it 30, and armor PhysicalDefense 5 gives 35.
        /// </summary>
        public double PhysicalDefense
        {
            get
            {
                float basePhysicalDefenseMultiplier = 1;
                float actualPhysicalDefenseMultiplier = 1;
                int basePhysicalDefenseChange = 0;

                for (int i = 0; i < StatModifiers.Count; i++)
                {
                    basePhysicalDefenseChange += StatModifiers[i].BasePhysicalDefenseChange;
                    basePhysicalDefenseMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].BasePhysicalDefenseMultiplier);
                    actualPhysicalDefenseMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].ActualPhysicalDefenseMultiplier);
                }
                if (basePhysicalDefenseMultiplier < 0)
                {
                    basePhysicalDefenseMultiplier = 0;
                }
                if (actualPhysicalDefenseMultiplier < 0)
                {
                    actualPhysicalDefenseMultiplier = 0;
                }
                return (((BasePhysicalDefense + basePhysicalDefenseChange) * basePhysicalDefenseMultiplier) + (Weapon != null ? Weapon.PhysicalDefense : 0) + (Shield != null ? Shield.PhysicalDefense : 0) + (Helmet != null ? Helmet.PhysicalDefense : 0) + (Armor != null ? Armor.PhysicalDefense : 0) + (Accessory != null ? Accessory.PhysicalDefense : 0)) * actualPhysicalDefenseMultiplier;
            }
        }

        /// <summary>
        /// Builds on DefenseWithoutStatModifers, so no modifier of any kind reaches this value.
        /// </summary>
        public double PhysicalDefenseWithoutStatModifers
        {
            get
            {
                float basePhysicalDefenseMultiplier = 1;
                float actualPhysicalDefenseMultiplier = 1;
                int basePhysicalDefenseChange = 0;

                return (((BasePhysicalDefenseWithoutStatModifers + basePhysicalDefenseChange) * basePhysicalDefenseMultiplier) + (Weapon != null ? Weapon.PhysicalDefense : 0) + (Shield != null ? Shield.PhysicalDefense : 0) + (Helmet != null ? Helmet.PhysicalDefense : 0) + (Armor != null ? Armor.PhysicalDefense : 0) + (Accessory != null ? Accessory.PhysicalDefense : 0)) * actualPhysicalDefenseMultiplier;
            }
        }
        #endregion

        #region MAGICAL DEFENSE

        /// <summary>
        /// Identical to BasePhysicalDefense. Any later difference between the two defenses comes
        /// from modifiers and items.
        /// </summary>
        public double BaseMagicalDefense
        {
            get
            {
                return Defense * 0.5F;
            }
        }

        public double BaseMagicalDefenseWithoutStatModifers
        {
            get
            {
                return DefenseWithoutStatModifers * 0.5F;
            }
        }

        /// <summary>
        /// Computed like PhysicalDefense but with the magical-defense modifier fields and item
        /// MagicalDefense.
        /// </summary>
        public double MagicalDefense
        {
            get
            {
                float baseMagicalDefenseMultiplier = 1;
                float actualMagicalDefenseMultiplier = 1;
                int baseMagicalDefenseChange = 0;

                for (int i = 0; i < StatModifiers.Count; i++)
                {
                    baseMagicalDefenseChange += StatModifiers[i].BaseMagicalDefenseChange;
                    baseMagicalDefenseMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].BaseMagicalDefenseMultiplier);
                    actualMagicalDefenseMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].ActualMagicalDefenseMultiplier);
                }
                if (baseMagicalDefenseMultiplier < 0)
                {
                    baseMagicalDefenseMultiplier = 0;
                }

                if (actualMagicalDefenseMultiplier < 0)
                {
                    actualMagicalDefenseMultiplier = 0;
                }
                return (((BaseMagicalDefense + baseMagicalDefenseChange) * baseMagicalDefenseMultiplier) + (Weapon != null ? Weapon.MagicalDefense : 0) + (Shield != null ? Shield.MagicalDefense : 0) + (Helmet != null ? Helmet.MagicalDefense : 0) + (Armor != null ? Armor.MagicalDefense : 0) + (Accessory != null ? Accessory.MagicalDefense : 0)) * actualMagicalDefenseMultiplier;
            }
        }

        /// <summary>
        /// Builds on DefenseWithoutStatModifers and item MagicalDefense only.
        /// </summary>
        public double MagicalDefenseWithoutStatModifers
        {
            get
            {
                float baseMagicalDefenseMultiplier = 1;
                float actualMagicalDefenseMultiplier = 1;
                int baseMagicalDefenseChange = 0;

                return (((BaseMagicalDefenseWithoutStatModifers + baseMagicalDefenseChange) * baseMagicalDefenseMultiplier) + (Weapon != null ? Weapon.MagicalDefense : 0) + (Shield != null ? Shield.MagicalDefense : 0) + (Helmet != null ? Helmet.MagicalDefense : 0) + (Armor != null ? Armor.MagicalDefense : 0) + (Accessory != null ? Accessory.MagicalDefense : 0)) * actualMagicalDefenseMultiplier;
            }
        }
        #endregion

        #region BLOCK RATE
        /// <summary>
        /// Every character starts with a block rate of 10, independent of its stats.
        /// </summary>
        public double BaseBlockRate
        {
            get
            {
                return 10;
            }
        }

        public double BaseBlockRateWithoutStatModifers
        {
            get
            {
                return 10;
            }
        }

        /// <summary>
        /// Example: base 10, a modifier with BaseBlockRateChange 5 and BaseBlockRateMultiplier 1.2,
        /// shield BlockRate 15 and BonusBlockRate 0 give (10 + 5) × 1.2 + 15 = 33.
        /// </summary>
        public double BlockRate
        {
            get
            {
                float baseBlockRateMultiplier = 1;
                float actualBlockRateMultiplier = 1;
                int baseBlockRateChange = 0;

                for (int i = 0; i < StatModifiers.Count; i++)
                {
                    baseBlockRateChange += StatModifiers[i].BaseBlockRateChange;
                    baseBlockRateMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].BaseBlockRateMultiplier);
                    actualBlockRateMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].ActualBlockRateMultiplier);
                }
                if (baseBlockRateMultiplier < 0)
                {
                    baseBlockRateMultiplier = 0;
                }
                if (actualBlockRateMultiplier < 0)
                {
                    actualBlockRateMultiplier = 0;
                }
                return (((BaseBlockRate + baseBlockRateChange) * baseBlockRateMultiplier) + (Weapon != null ? Weapon.BlockRate : 0) + (Shield != null ? Shield.BlockRate : 0) + (Helmet != null ? Helmet.BlockRate : 0) + (Armor != null ? Armor.BlockRate : 0) + (Accessory != null ? Accessory.BlockRate : 0) + BonusBlockRate) * actualBlockRateMultiplier;
            }
        }

        /// <summary>
        /// Keeps the base of 10, item block rates and BonusBlockRate, with no modifiers.
        /// </summary>
        public double BlockRateWithoutStatModifers
        {
            get
            {
                float baseBlockRateMultiplier = 1;
                float actualBlockRateMultiplier = 1;
                int baseBlockRateChange = 0;

                return (((BaseBlockRateWithoutStatModifers + baseBlockRateChange) * baseBlockRateMultiplier) + (Weapon != null ? Weapon.BlockRate : 0) + (Shield != null ? Shield.BlockRate : 0) + (Helmet != null ? Helmet.BlockRate : 0) + (Armor != null ? Armor.BlockRate : 0) + (Accessory != null ? Accessory.BlockRate : 0) + BonusBlockRate) * actualBlockRateMultiplier;
            }
        }
        #endregion

        #region BLOCK STRENGTH
        /// <summary>
        /// Every character starts with a block strength of 25, independent of its stats.
        /// </summary>
        public double BaseBlockStrength
        {
            get
            {
                return 25;
            }
        }
        public double BaseBlockStrengthWithoutStatModifers
        {
            get
            {
                return 25;
            }
        }

        /// <summary>
        /// No flat bonus field exists here, and items add their BlockStrength.
        /// </summary>
        public double BlockStrength
        {
            get
            {
                float baseBlockStrengthMultiplier = 1;
                float actualBlockStrengthMultiplier = 1;
                int baseBlockStrengthChange = 0;

                for (int i = 0; i < StatModifiers.Count; i++)
                {
                    baseBlockStrengthChange += StatModifiers[i].BaseBlockStrengthChange;
                    baseBlockStrengthMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].BaseBlockStrengthMultiplier);
                    actualBlockStrengthMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].ActualBlockStrengthMultiplier);
                }
                if (baseBlockStrengthMultiplier < 0)
                {
                    baseBlockStrengthMultiplier = 0;
                }
                if (actualBlockStrengthMultiplier < 0)
                {
                    actualBlockStrengthMultiplier = 0;
                }
                // The scale relic adds 5 to the flat change after the floors, so the base
                // multiplier still scales it.
                if (IncludeRelics)
                {
                    baseBlockStrengthChange += MainData.PlayerData.HasRelicScale ? 5 : 0;
                }
                return (((BaseBlockStrength + baseBlockStrengthChange) * baseBlockStrengthMultiplier) + (Weapon != null ? Weapon.BlockStrength : 0) + (Shield != null ? Shield.BlockStrength : 0) + (Helmet != null ? Helmet.BlockStrength : 0) + (Armor != null ? Armor.BlockStrength : 0) + (Accessory != null ? Accessory.BlockStrength : 0)) * actualBlockStrengthMultiplier;
            }
        }

        /// <summary>
        /// Keeps the base of 25, the scale relic and item values, with no modifiers.
        /// </summary>
        public double BlockStrengthWithoutStatModifers
        {
            get
            {
                float baseBlockStrengthMultiplier = 1;
                float actualBlockStrengthMultiplier = 1;
                int baseBlockStrengthChange = 0;

                if (IncludeRelics)
                {
                    baseBlockStrengthChange += MainData.PlayerData.HasRelicScale ? 5 : 0;
                }
                return (((BaseBlockStrengthWithoutStatModifers + baseBlockStrengthChange) * baseBlockStrengthMultiplier) + (Weapon != null ? Weapon.BlockStrength : 0) + (Shield != null ? Shield.BlockStrength : 0) + (Helmet != null ? Helmet.BlockStrength : 0) + (Armor != null ? Armor.BlockStrength : 0) + (Accessory != null ? Accessory.BlockStrength : 0)) * actualBlockStrengthMultiplier;
            }
        }
        #endregion

        #region DODGE RATE

        /// <summary>
        /// Gives 0.1 dodge per point of fully modified Agility, so Agility 25 gives 2.5.
        /// </summary>
        public double BaseDodgeRate
        {
            get
            {
                return (Agility * 0.1F);
            }
        }


        public double BaseDodgeRateWithoutStatModifers
        {
            get
            {
                return (AgilityWithoutStatModifers * 0.1F);
            }
        }


        /// <summary>
        /// Agility modifiers already moved the base, and dodge modifiers apply on top. Item
        /// DodgeRate and BonusDodgeRate are added after the base multiplier.
        /// </summary>
        public double DodgeRate
        {
            get
            {
                float baseDodgeRateMultiplier = 1;
                float actualDodgeRateMultiplier = 1;
                int baseDodgeRateChange = 0;

                for (int i = 0; i < StatModifiers.Count; i++)
                {
                    baseDodgeRateChange += StatModifiers[i].BaseDodgeRateChange;
                    baseDodgeRateMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].BaseDodgeRateMultiplier);
                    actualDodgeRateMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].ActualDodgeRateMultiplier);
                }
                if (baseDodgeRateMultiplier < 0)
                {
                    baseDodgeRateMultiplier = 0;
                }
                if (actualDodgeRateMultiplier < 0)
                {
                    actualDodgeRateMultiplier = 0;
                }
                return (((BaseDodgeRate + baseDodgeRateChange) * baseDodgeRateMultiplier) + (Weapon != null ? Weapon.DodgeRate : 0) + (Shield != null ? Shield.DodgeRate : 0) + (Helmet != null ? Helmet.DodgeRate : 0) + (Armor != null ? Armor.DodgeRate : 0) + (Accessory != null ? Accessory.DodgeRate : 0) + BonusDodgeRate) * actualDodgeRateMultiplier;
            }
        }

        /// <summary>
        /// Builds on AgilityWithoutStatModifers and keeps item dodge and BonusDodgeRate.
        /// </summary>
        public double DodgeRateWithoutStatModifers
        {
            get
            {
                float baseDodgeRateMultiplier = 1;
                float actualDodgeRateMultiplier = 1;
                int baseDodgeRateChange = 0;

                return (((BaseDodgeRateWithoutStatModifers + baseDodgeRateChange) * baseDodgeRateMultiplier) + (Weapon != null ? Weapon.DodgeRate : 0) + (Shield != null ? Shield.DodgeRate : 0) + (Helmet != null ? Helmet.DodgeRate : 0) + (Armor != null ? Armor.DodgeRate : 0) + (Accessory != null ? Accessory.DodgeRate : 0) + BonusDodgeRate) * actualDodgeRateMultiplier;
            }
        }
        #endregion

        #region SPEED

        /// <summary>
        /// Gives half a speed point per point of fully modified Agility.
        /// </summary>
        public double BaseSpeed
        {
            get
            {
                return Agility * 0.5F;
            }
        }

        public double BaseSpeedWithoutStatModifers
        {
            get
            {
                return AgilityWithoutStatModifers * 0.5F;
            }
        }

        /// <summary>
        /// Example: Agility 40 gives 20. A Ranger adds 20 to the flat change, so a base multiplier
        /// of 1.5 gives 60. Item Speed and BonusSpeed are then added before the actual multiplier.
        /// </summary>
        public double Speed
        {
            get
            {
                float baseSpeedMultiplier = 1;
                float actualSpeedMultiplier = 1;
                int baseSpeedChange = 0;

                for (int i = 0; i < StatModifiers.Count; i++)
                {
                    baseSpeedChange += StatModifiers[i].BaseSpeedChange;
                    baseSpeedMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].BaseSpeedMultiplier);
                    actualSpeedMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].ActualSpeedMultiplier);
                }
                if (baseSpeedMultiplier < 0)
                {
                    baseSpeedMultiplier = 0;
                }
                if (actualSpeedMultiplier < 0)
                {
                    actualSpeedMultiplier = 0;
                }
                // The Ranger bonus is added after the floors, which touch only the multipliers,
                // and it is still scaled by the base multiplier.
                if (SpecializationClass == CharacterSpecializationClass.Ranger)
                {
                    baseSpeedChange += 20;
                }
                return (((BaseSpeed + baseSpeedChange) * baseSpeedMultiplier) + (Weapon != null ? Weapon.Speed : 0) + (Shield != null ? Shield.Speed : 0) + (Helmet != null ? Helmet.Speed : 0) + (Armor != null ? Armor.Speed : 0) + (Accessory != null ? Accessory.Speed : 0) + BonusSpeed) * actualSpeedMultiplier;
            }
        }

        /// <summary>
        /// Written without multiplier locals. The factors of 1 leave the values unchanged, and
        /// BonusSpeed * 1 binds before the additions, so the result is the base, plus 20 for a
        /// Ranger, plus item Speed and BonusSpeed.
        /// </summary>
        public double SpeedWithoutStatModifers
        {
            get
            {
                if (SpecializationClass == CharacterSpecializationClass.Ranger)
                {
                    return ((BaseSpeedWithoutStatModifers + 20) * 1) + (Weapon != null ? Weapon.Speed : 0) + (Shield != null ? Shield.Speed : 0) + (Helmet != null ? Helmet.Speed : 0) + (Armor != null ? Armor.Speed : 0) + (Accessory != null ? Accessory.Speed : 0) + BonusSpeed * 1;
                }
                return ((BaseSpeedWithoutStatModifers + 0) * 1) + (Weapon != null ? Weapon.Speed : 0) + (Shield != null ? Shield.Speed : 0) + (Helmet != null ? Helmet.Speed : 0) + (Armor != null ? Armor.Speed : 0) + (Accessory != null ? Accessory.Speed : 0) + BonusSpeed * 1;
            }
        }
        #endregion

        #region MP REGEN

        /// <summary>
        /// This is the flat MP regen every character has before Wisdom counts.
        /// </summary>
        public double BaseMpRegenOffset
        {
            get { return 9; }
        }

        /// <summary>
        /// Gives 0.1 regen per point of fully modified Wisdom, plus 9, so Wisdom 30 gives 12.
        /// </summary>
        public double BaseMpRegen
        {
            get
            {
                return (Wisdom * 0.1F) + BaseMpRegenOffset;
            }
        }

        /// <summary>
        /// Uses WisdomWithoutStatModifers, so wisdom modifiers have no effect on it.
        /// </summary>
        private double BaseMpRegenWithoutStatModifers
        {
            get
            {
                return (WisdomWithoutStatModifers * 0.1F) + BaseMpRegenOffset;
            }
        }

        /// <summary>
        /// Example: Wisdom 30 gives 12, and an Elementalist makes that 22. A base multiplier of 1.5
        /// gives 33, and then items and BonusMpRegen are added before the actual multiplier.
        /// </summary>
        public double MpRegen
        {
            get
            {
                float baseMpRegenMultiplier = 1;
                float actualMpRegenMultiplier = 1;
                int baseMpRegenChange = 0;

                for (int i = 0; i < StatModifiers.Count; i++)
                {
                    baseMpRegenChange += StatModifiers[i].BaseMpRegenChange;
                    baseMpRegenMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].BaseMpRegenMultiplier);
                    actualMpRegenMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].ActualMpRegenMultiplier);
                }

                // The Elementalist bonus joins the flat change before the floors, so it is scaled
                // by the base multiplier like any modifier change.
                if (SpecializationClass == CharacterSpecializationClass.Elementalist)
                {
                    baseMpRegenChange += 10;
                }
                if (baseMpRegenMultiplier < 0)
                {
                    baseMpRegenMultiplier = 0;
                }
                if (actualMpRegenMultiplier < 0)
                {
                    actualMpRegenMultiplier = 0;
                }
                return (((BaseMpRegen + baseMpRegenChange) * baseMpRegenMultiplier) + (Weapon != null ? Weapon.MpRegen : 0) + (Shield != null ? Shield.MpRegen : 0) + (Helmet != null ? Helmet.MpRegen : 0) + (Armor != null ? Armor.MpRegen : 0) + (Accessory != null ? Accessory.MpRegen : 0) + BonusMpRegen) * actualMpRegenMultiplier;
            }
        }

        /// <summary>
        /// Keeps the Elementalist bonus, item regen and BonusMpRegen, with no modifiers.
        /// </summary>
        public double MpRegenWithoutStatModifers
        {
            get
            {
                float baseMpRegenMultiplier = 1;
                float actualMpRegenMultiplier = 1;
                int baseMpRegenChange = 0;

                if (SpecializationClass == CharacterSpecializationClass.Elementalist)
                {
                    baseMpRegenChange += 10;
                }

                return (((BaseMpRegenWithoutStatModifers + baseMpRegenChange) * baseMpRegenMultiplier) + (Weapon != null ? Weapon.MpRegen : 0) + (Shield != null ? Shield.MpRegen : 0) + (Helmet != null ? Helmet.MpRegen : 0) + (Armor != null ? Armor.MpRegen : 0) + (Accessory != null ? Accessory.MpRegen : 0) + BonusMpRegen) * actualMpRegenMultiplier;
            }
        }
        #endregion

        #region DAMAGE RECEIVED/HEALING RECEIVED

        /// <summary>
        /// Returns the multiplier for damage this character takes. It starts at 1 and adds each
        /// counted modifier's deviation from 1. A modifier flagged IsStackable counts only at the
        /// first occurrence of its Name, and later ones with that name are skipped. Unflagged
        /// modifiers count every time. Example: two IsStackable modifiers with the same name at 1.2
        /// each give 1.2, while two unflagged ones give 1.4.
        /// </summary>
        public float IncomingDamageMultiplier
        {
            get
            {
                float incomingDamageBonus = 1;
                // Holds the names already counted in this read and is rebuilt on every call.
                var statModifiersUsed = new List<string>();

                for (int i = 0; i < StatModifiers.Count; i++)
                {
                    if (StatModifiers[i].IsStackable)
                    {
                        if (statModifiersUsed.Contains(StatModifiers[i].Name))
                        {
                            continue;
                        }
                        statModifiersUsed.Add(StatModifiers[i].Name);
                    }

                    incomingDamageBonus += GetActualMultiplierFromStatMultiplier(StatModifiers[i].IncomingDamageMultiplier);
                }
                // The floor keeps damage from turning into healing when reductions sum past 1.
                if (incomingDamageBonus < 0)
                {
                    incomingDamageBonus = 0;
                }

                return incomingDamageBonus;
            }
        }

        /// <summary>
        /// Uses the same additive combination as the other multipliers, with every modifier counted
        /// regardless of IsStackable. Two modifiers at 0.5 give 0, so healing can be cut to nothing
        /// but never made negative.
        /// </summary>
        public float IncomingHealMultiplier
        {
            get
            {
                float incomingHealMultiplier = 1;

                for (int i = 0; i < StatModifiers.Count; i++)
                {
                    incomingHealMultiplier += GetActualMultiplierFromStatMultiplier(StatModifiers[i].IncomingHealMultiplier);
                }
                if (incomingHealMultiplier < 0)
                {
                    incomingHealMultiplier = 0;
                }

                return incomingHealMultiplier;
            }
        }
        #endregion

        #region CRIT RATE BOOST
        /// <summary>
        /// Sums the raw IncomingCriticalHitRateBoost values as whole points, without the multiplier
        /// conversion. The sum is floored at 0 and returned as a float. Example: +10 and -15 give
        /// -5, which is reported as 0.
        /// </summary>
        public float IncomingCriticalHitRateBoost
        {
            get
            {
                var incomingBonus = 0;

                for (int i = 0; i < StatModifiers.Count; i++)
                {
                    incomingBonus += StatModifiers[i].IncomingCriticalHitRateBoost;
                }
                if (incomingBonus < 0)
                {
                    incomingBonus = 0;
                }

                return incomingBonus;
            }
        }
        #endregion
        /// <summary>
        /// Counts how many of the given actor's four enchantment slots hold the given enchantment,
        /// from 0 to 4, comparing each slot with ==. It reads only the actor's slots, not this
        /// object's own Enchantment fields, and the actor must not be null. Example: an actor with
        /// this enchantment in the first and third slots returns 2.
        /// </summary>
        public int GetCountOfEnchantment(GameActor actor, Enchantment enchantment)
        {
            return (actor.Enchantment == enchantment ? 1 : 0) +
                (actor.EnchantmentTier2 == enchantment ? 1 : 0) +
                (actor.EnchantmentTier3 == enchantment ? 1 : 0) +
                (actor.EnchantmentTier4 == enchantment ? 1 : 0);
        }
    }
}
