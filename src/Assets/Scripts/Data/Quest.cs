/*
 * Serializable quest definitions. A quest holds a list of parts, each with display text and item
 * requirements, and the container is built with the name "quests".
 */
using System;

namespace Assets.Scripts.Data
{
    [Serializable]
    public class Quest
    {
        public int Id;
        public bool IsMainStoryQuest;

        public QuestPart[] QuestParts;

        /// <summary>
        /// Fixed set of quest ids; any other id returns false.
        /// </summary>
        public bool IsSpecQuest
        {
            get
            {
                return Id == 22
                    || Id == 27
                    || Id == 28
                    || Id == 29
                    || Id == 34
                    || Id == 35
                    || Id == 36;
            }
        }

        /// <summary>
        /// Starts QuestParts as an empty array rather than null.
        /// </summary>
        public Quest()
        {
            QuestParts = new QuestPart[0];
        }
    }

    [Serializable]
    public class QuestPart
    {
        public string Name;
        public string Description;
        public string[] DescriptionLinesForImporter;
        public string[] DescriptionLines;
        public string QuestGiverName;
        public string QuestGiverLocation;

        public QuestRequirement[] CompletionRequirements;

        public QuestPart()
        {
            // Starts CompletionRequirements as an empty array, so a part with none listed has an
            // empty collection.
            CompletionRequirements = new QuestRequirement[0];
        }
    }

    [Serializable]
    public class QuestRequirement
    {
        public int ItemId;
        public int Quantity;

        public QuestRequirement()
        {
            // A requirement asks for one of the item unless the data sets another quantity.
            Quantity = 1;
        }
    }

    [Serializable]
    public class QuestsContainer : DataContainer<QuestsContainer, Quest>
    {
        public QuestsContainer()
            : base("quests")
        {
        }
    }
}
