/*
 * Stores a translated prophecy in six const strings for quest logging, one passage per constant,
 * with the suffixes Part1 to Part6 giving the reading order.
 */
namespace Assets.Scripts.Constants.Text
{
    /// <summary>
    /// A list of strings that contain the translation of the Vampire Prophecy for quest logging
    /// </summary>
    public sealed class VampireProphecyText
    {
        /// <summary>
        /// None of the parts contain placeholders, so they can be logged or shown exactly as
        /// written.
        /// </summary>
        public const string TranslatedProphecyPart1 = "It began as a quest for immortality; a spell to make us gods.";
        public const string TranslatedProphecyPart2 = "But the magic failed. We became vampires instead. We went to war with the elves. We won. But in their death, they turned themselves to stone and sealed away the sunstone.";
        public const string TranslatedProphecyPart3 = "We have withered since then. But there is a way to break our curse. There is a way to make us whole.";
        public const string TranslatedProphecyPart4 = "In time, I realized the answer. The sunstone was sealed with the Artifacts of Power. They are enchanted with sunlight and we cannot touch them. We must find a human thrall.";
        public const string TranslatedProphecyPart5 = "We will gather the artifacts. The way to the sunstone will be opened.";
        public const string TranslatedProphecyPart6 = "We will gain its power once more. We will become what we were meant to be.";
    }
}
