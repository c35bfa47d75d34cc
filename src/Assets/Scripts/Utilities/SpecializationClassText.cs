/*
 * Holds the fixed text for the class selection menu: two headers, one lore description per
 * specialization class, and one array of bonus lines per class.
 */
using System.Linq;

namespace Assets.Scripts
{
    public static class SpecializationClassText
    {
        public const string ClassSelectionMenuHeader = "CLASS SELECTION";
        /// <summary>
        /// Header shown above the selected class's bonus lines.
        /// </summary>
        public const string ClassBonusesHeader = "Bonuses:";

        /// <summary>
        /// Description strings use two spaces between sentences; changing them alters how the text
        /// is laid out on screen.
        /// </summary>
        public const string BerserkerDescription = "Anger, rage, fury.  These are the fuel of berserkers.  Berserkers charge into battle with dual axes, foregoing defense in lieu of a strong offense.";
        public const string PaladinDescription = "Bearers of truth, bringers of light and justice.  Paladins are the pinnacle of mitigation, borrowing from the aether to block spells and support their allies.";
        public const string ValkyrieDescription = "Hybrids of physical and magical, valkyries understand that the aether flows through everything, and use it to guide their holy magic.";
        public const string RangerDescription = "Masters of hunting and scouting, rangers specialize in identifying the weaknesses of their opponents and striking where most effective.";
        public const string OccultistDescription = "Embrace the abyss, use its power to give strength to you and your allies.  You can use your enemies' very life force to power your spells, all you have to do is borrow from the darkness.";
        public const string HealerDescription = "Fully attune yourself to the aether, forego the temptation of dark magic.  Let the aether become a well of energy you can draw from freely, let it enhance your restorative magic.";
        public const string BattleMageDescription = "Learn the dance of the elements, the harmonious flow of magical and physical.  Let your battle staff be an extension of your magical prowess.";
        public const string ElementalistDescription = "Embrace the power of the elements greedily.  Take all they have to offer and unlock the true potential of your spells.";

        /// <summary>
        /// Each array element is one bonus line, and lines display in array order. The Berserker
        /// lines match BerserkerWisDescription in CharacterStatText, which says rage replaces mana.
        /// </summary>
        public static readonly string[] BerserkerBonuses = new[] { "Replaces MP with Rage", "Rage increases damage", "Can no longer use a shield" };
        public static readonly string[] PaladinBonuses = new[] { "Can block spells", "Increased utility" };
        public static readonly string[] ValkyrieBonuses = new[] { "Increased support ability", "More area of effect" };
        /// <summary>
        /// These figures are only display text; nothing in this class applies them to stats, so a
        /// balance change has to be made in the text and elsewhere as well.
        /// </summary>
        public static readonly string[] RangerBonuses = new[] { "+5% Critical Hit Rate", "+25% Critical Hit Power", "+20 Speed" };
        /// <summary>
        /// These two elements form one sentence split across two lines, so reordering them or
        /// showing them separately breaks the wording.
        /// </summary>
        public static readonly string[] OccultistBonuses = new[] { "Use enemy HP for 50% of all", "MP costs" };
        public static readonly string[] HealerBonuses = new[] { "Max MP is doubled," };
        public static readonly string[] BattleMageBonuses = new[] { "Attack damage increased", "Attacks trigger spell effects" };
        public static readonly string[] ElementalistBonuses = new[] { "+10 MP regen", "Increased elemental power" };
     }
}
