/*
 * Pairs a quest with a current part index, used to look up CurrentPart, and a completion flag.
 */
using Assets.Scripts.Data;

namespace Assets.Scripts.UI.ViewModels.Quests
{
    public class QuestViewModel
    {
        public Quest Quest { get; set; }

        public int CurrentPartNumber { get; set; }

        public QuestPart CurrentPart { get { return Quest.QuestParts[CurrentPartNumber]; } }

        public bool Completed { get; set; }
    }
}
