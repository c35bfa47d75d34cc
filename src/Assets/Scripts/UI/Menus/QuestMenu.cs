/*
 * Builds a quest log screen from the player's saved quests. Each saved entry is joined to its
 * database quest by id, entries whose quest is not found are dropped, and the rest fill an option
 * list on the left. The right panel holds four labelled stat rows, eight description lines, a
 * "Required Items" header and four requirement controls, all created once in Start and then
 * reused. UpdateSelectedQuest refreshes that panel from the list's selected value; it runs once at
 * the end of Start and again from Update whenever the selection changes. Cancel closes the scene,
 * and Dispose releases every control Start created.
 */
using Assets.Scripts.Audio;
using Assets.Scripts.Data;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Models;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.Windows;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.UI.Menus
{
    public class QuestMenu : MenuScene
    {
        #region Constants

        /// <summary>
        /// Fixed count of description TextBlocks created in Start; UpdateSelectedQuest reads
        /// exactly this many entries from the selected part's DescriptionLines.
        /// </summary>
        private const int MAX_DESCRIPTION_LINES = 8;

        #endregion

        #region Fields

        private List<Window> _backgrounds;
        private OptionListWindow<ViewModels.Quests.QuestViewModel> _questList;
        private List<ButtonTooltip> _buttonTooltips;
        private StatRow<ViewModels.Quests.QuestViewModel, string> _questName;
        private StatRow<ViewModels.Quests.QuestViewModel, string> _questStatus;
        private StatRow<ViewModels.Quests.QuestViewModel, string> _questGiverName;
        private StatRow<ViewModels.Quests.QuestViewModel, string> _questGiverLocation;
        private List<TextBlock> _descriptionLines;
        private TextBlock _requiredItemsHeader;
        /// <summary>
        /// Four controls created in Start and reused; UpdateSelectedQuest repositions and shows
        /// only as many as the current part has completion requirements.
        /// </summary>
        private List<QuestRequirementControl> _questRequirements;

        #endregion

        #region Unity Lifecycle Methods

        public override void Start()
        {
            base.Start();

            // When the base scene refuses to start, no controls are built and every field stays
            // null, so Update and Dispose depend on this check having passed.
            if (!CanStart) return;

            _backgrounds = new List<Window>();

            // FirstOrDefault yields null for a saved quest id missing from the database, and the
            // Where drops those entries so later code can read q.Quest without a null check.
            var quests = MainData.PlayerData.Quests.Select(q => new ViewModels.Quests.QuestViewModel
            {
                Quest = Database.Quests.FirstOrDefault(d => d.Id == q.QuestId),
                CurrentPartNumber = q.PartNumber,
                Completed = q.Completed
            }).Where(q => q.Quest != null).ToList();

            int x = 0;
            int y = 15;
            const int xMargin = 10;

            const int questsWidth = 100;
            const int detailsWidth = 210;

            // The same value goes to the Cancel tooltip and, as the z argument, to every TextBlock
            // and QuestRequirementControl created below.
            const int tooltipY = 32501 + xMargin;

            _buttonTooltips = new List<ButtonTooltip>();
            _buttonTooltips.Add(new ButtonTooltip(HorizontalAlignment.Right, VerticalAlignment.Bottom, tooltipY, GameButton.Cancel, "Cancel"));

            var questsQuestBackground = new Window(string.Empty, xMargin + 1, WindowCorner.Bejeweled, WindowCorner.HorizontalJoint,
                WindowCorner.Bejeweled, WindowCorner.HorizontalJoint);
            questsQuestBackground.UpdatePositionAndBounds(x, y, questsWidth + 1, detailsWidth);
            questsQuestBackground.ShowFrameAndBackground = true;
            _backgrounds.Add(questsQuestBackground);

            var questsDetailsBackground = new Window(string.Empty, xMargin, WindowCorner.HorizontalJoint, WindowCorner.Bejeweled,
                WindowCorner.HorizontalJoint, WindowCorner.Bejeweled);
            // The two backgrounds overlap where their HorizontalJoint corners meet: with
            // questsWidth 100 the list frame spans 0 to 101 and the details frame starts at 99
            // with width 221, reaching 320.
            questsDetailsBackground.UpdatePositionAndBounds(questsWidth - 1, y, (320 - questsWidth) + 1, detailsWidth);
            questsDetailsBackground.ShowFrameAndBackground = true;
            _backgrounds.Add(questsDetailsBackground);

            var defaultOption = new UsableOption<ViewModels.Quests.QuestViewModel>(null, SystemColor.ColorDisabled, "None");
            defaultOption.HighlightedColor = SystemColor.ColorDisabled;

            // Placed inside the left frame: starts at (4, 23), width 84 (questsWidth - 16), height
            // 195 (detailsWidth - y).
            _questList = new OptionListWindow<ViewModels.Quests.QuestViewModel>("Quest List", 1, x + 4, y + 8, questsWidth - 16, detailsWidth - y, xMargin + 2, 15,
                WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled);

            var questIconTexture = ResourceUtility.LoadTexture("Menus", "QuestIcons");

            // OrderBy(Completed) puts active quests first since false sorts before true; the
            // descending main-story key then lifts active main-story quests above other active
            // ones, and names break ties. The icon is picked in priority order: completed, then
            // main story, then spec, then side quest.
            _questList.SetOptions(quests.OrderBy(q => q.Completed).ThenByDescending(q => !q.Completed && q.Quest.IsMainStoryQuest).ThenBy(q => q.CurrentPart.Name)
                .Select(q => new UsableOption<ViewModels.Quests.QuestViewModel>(q, q.Completed ? SystemColor.ColorNonplayerAction : SystemColor.ColorDefault,
                    q.CurrentPart.Name, Sprite.Create(questIconTexture, 
                    q.Completed ? QuestIcons.CompletedQuest : q.Quest.IsMainStoryQuest ? QuestIcons.MainStoryQuest : q.Quest.IsSpecQuest ? QuestIcons.SpecQuest : QuestIcons.SideQuest, 
                Vector2.zero, 16.0f))), 0);

            // Detail column starts just right of the list at x 108, level with the list's top at y
            // 23.
            x = questsWidth + 8;
            y = 23;
            int yIncrement = 12;

            Color defaultColor = GameFont.GetColor(SystemColor.ColorDefault);

            // Widest of the four labels plus 4 pixels, so all four values start in one aligned
            // column.
            int descriptionWidth = Mathf.Max(GameFont.MeasureStringWidth("Quest:", true), GameFont.MeasureStringWidth("QuestNpcNameLabel", true),
                GameFont.MeasureStringWidth("Location:", true), GameFont.MeasureStringWidth("Status:", true));
            descriptionWidth += 4;

            _questName = new StatRow<ViewModels.Quests.QuestViewModel, string>(x, y, "Quest:", q => q.CurrentPart.Name, descriptionWidth, 0, HorizontalAlignment.Left,
                HorizontalAlignment.Left, false, SystemColor.ColorDefault, xMargin);

            y += yIncrement;

            _questGiverName = new StatRow<ViewModels.Quests.QuestViewModel, string>(x, y, "QuestNpcNameLabel", q => q.CurrentPart.QuestGiverName, descriptionWidth, 0, HorizontalAlignment.Left,
                HorizontalAlignment.Left, false, SystemColor.ColorDefault, xMargin);

            y += yIncrement;

            _questGiverLocation = new StatRow<ViewModels.Quests.QuestViewModel, string>(x, y, "Location:", q => q.CurrentPart.QuestGiverLocation, descriptionWidth,
                0, HorizontalAlignment.Left, HorizontalAlignment.Left, false, SystemColor.ColorDefault, xMargin);

            y += yIncrement;

            // Status computes both its text and its color from Completed, showing completed quests
            // in ColorHeal.
            _questStatus = new StatRow<ViewModels.Quests.QuestViewModel, string>(x, y, "Status:", q => q.Completed ? "Completed" : "Active", descriptionWidth, 0,
                HorizontalAlignment.Left, HorizontalAlignment.Left, false, SystemColor.ColorDefault, xMargin,
                q => q.Completed ? SystemColor.ColorHeal : SystemColor.ColorDefault);

            y += yIncrement;

            yIncrement = 12;

            // With rows at 23, 35, 47 and 59, this 2-pixel gap starts the description at 73, so
            // the eight lines sit at 73 through 157 and the header at 169.
            y += 2;

            _descriptionLines = new List<TextBlock>();

            for (int i = 0; i < MAX_DESCRIPTION_LINES; i++)
            {
                _descriptionLines.Add(new TextBlock(x, y, tooltipY, string.Empty, defaultColor));
                y += yIncrement;
            }

            // These header and requirement Y values are only initial; UpdateSelectedQuest
            // reassigns Y for each one it shows.
            _requiredItemsHeader = new TextBlock(x, y, tooltipY, "Required Items", GameFont.GetColor(SystemColor.ColorCritical));
            y += yIncrement + 2;

            _questRequirements = new List<QuestRequirementControl>();

            _questRequirements.Add(new QuestRequirementControl(x, y, tooltipY));
            y += yIncrement;

            _questRequirements.Add(new QuestRequirementControl(x, y, tooltipY));
            y += yIncrement;

            _questRequirements.Add(new QuestRequirementControl(x, y, tooltipY));
            y += yIncrement;

            _questRequirements.Add(new QuestRequirementControl(x, y, tooltipY));

            // Fills the panel for the initial selection, which is also how an empty list leaves
            // the panel hidden.
            UpdateSelectedQuest();
        }

        /// <summary>
        /// Everything optional is hidden first, so a previously selected quest's requirement rows
        /// never stay on screen. A null selection leaves only that hidden state, and a completed
        /// quest shows its rows and description but returns before any requirement is laid out.
        /// </summary>
        private void UpdateSelectedQuest()
        {
            var selectedQuest = _questList.SelectedValue;

            _questName.Visible = selectedQuest != null;
            _questGiverName.Visible = selectedQuest != null;
            _questGiverLocation.Visible = selectedQuest != null;
            _questStatus.Visible = selectedQuest != null;

            _requiredItemsHeader.Visible = false;
            _questRequirements.ForEach(x => x.Visible = false);

            if (selectedQuest == null) return;

            _questName.UpdateValue(selectedQuest, false);
            _questGiverName.UpdateValue(selectedQuest, false);
            _questGiverLocation.UpdateValue(selectedQuest, false);
            _questStatus.UpdateValue(selectedQuest, false);

            // One entry is read per TextBlock, so the current part's DescriptionLines must hold at
            // least MAX_DESCRIPTION_LINES entries.
            for (int i = 0; i < _descriptionLines.Count; i++)
            {
                _descriptionLines[i].SetText(selectedQuest.CurrentPart.DescriptionLines[i]);
            }

            if (selectedQuest.Completed) return;

            int descriptionWidth = 0;

            //find the most width we'll need for item reqs
            for (int i = 0; i < selectedQuest.CurrentPart.CompletionRequirements.Length; i++)
            {
                var item = Database.Items.FirstOrDefault(db => db.Id == selectedQuest.CurrentPart.CompletionRequirements[i].ItemId);
                if (item != null)
                {
                    int dw = GameFont.MeasureStringWidth(item.Name, true);
                    if (dw > descriptionWidth) descriptionWidth = dw;
                }
            }

            // Widest item name plus 28 becomes the offset where the count columns start; a widest
            // name of 60 puts every held amount at 88 from the control's left edge.
            descriptionWidth += 28;

            int ySpacing = 12;

            // Bottom-anchors the header and rows: with two requirements, y = 237 - 48 - 6 = 183,
            // so the header sits at 183 and the rows at 197 and 209.
            int y = 237 - ((selectedQuest.CurrentPart.CompletionRequirements.Length + 2) * ySpacing) - 6;

            _requiredItemsHeader.Y = y;
            y += ySpacing + 2;
            // The header appears only when the part has at least one requirement.
            _requiredItemsHeader.Visible = selectedQuest.CurrentPart.CompletionRequirements.Length > 0;

            for (int i = 0; i < selectedQuest.CurrentPart.CompletionRequirements.Length; i++)
            {
                // Requirements beyond the available controls are logged and the loop stops; rows
                // already placed stay visible.
                if (i >= _questRequirements.Count)
                {
                    Logging.LogError("Quest item reqs are greater than 3!  Number: " + selectedQuest.CurrentPart.CompletionRequirements.Length + ", quest ID: " +
                        selectedQuest.Quest.Id + ", quest part name: " + selectedQuest.CurrentPart.Name);
                    return;
                }
                _questRequirements[i].Y = y;
                y += ySpacing;

                _questRequirements[i].Visible = true;
                _questRequirements[i].SetValues(selectedQuest.CurrentPart.CompletionRequirements[i], descriptionWidth);
            }
        }

        /// <summary>
        /// Selection is sampled before the list processes input and compared after, so the panel is
        /// rebuilt only on a frame where the selected value actually changes.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            var selectedValue = _questList.SelectedValue;

            _questList.Update();

            if (selectedValue != _questList.SelectedValue)
                UpdateSelectedQuest();

            if (GameInput.Instance.IsTriggered(GameButton.Cancel))
            {
                SoundEffects.PlayCancel();
                GameScene.RemoveCurrentScene(0.4f, 0.4f);
            }
        }

        /// <summary>
        /// Releases every control built in Start, so it needs Start to have got past CanStart.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            _backgrounds.ForEach(x => x.Dispose());
            _questList.Dispose();
            _buttonTooltips.ForEach(x => x.Dispose());
            _questName.Dispose();
            _questGiverName.Dispose();
            _questGiverLocation.Dispose();
            _questStatus.Dispose();
            _descriptionLines.ForEach(x => x.Dispose());
            _requiredItemsHeader.Dispose();
            _questRequirements.ForEach(x => x.Dispose());
        }

        #endregion

        /// <summary>
        /// One requirement row: item icon and name, then "held / required" counts whose X positions
        /// chain off each other.
        /// </summary>
        private sealed class QuestRequirementControl
        {
            private QuestRequirement _questRequirement;
            private Texture2D _itemIconTexture;
            private IconTextBlock _icon;
            private TextBlock _heldAmount;
            private TextBlock _dividerLine;
            private TextBlock _requiredAmount;
            private bool _visible;
            private int _numbersStartX;
            private int _x;
            private int _y;

            /// <summary>
            /// Fans the flag out to all four blocks so a row is shown or hidden as a unit.
            /// </summary>
            public bool Visible
            {
                get { return _visible; }
                set
                {
                    _visible = value;
                    _icon.Visible = value;
                    _heldAmount.Visible = value;
                    _dividerLine.Visible = value;
                    _requiredAmount.Visible = value;
                }
            }

            /// <summary>
            /// Moves all four blocks together; only Y is stored because each block's X is computed.
            /// </summary>
            public int Y
            {
                get { return _y; }
                set
                {
                    _y = value;
                    _icon.Y = _y;
                    _heldAmount.Y = _y;
                    _dividerLine.Y = _y;
                    _requiredAmount.Y = _y;
                }
            }

            /// <summary>
            /// z is forwarded unchanged to all four blocks. The icon starts as an 11x13 region at
            /// the texture origin until SetValues swaps in the item's own SpriteRect.
            /// </summary>
            public QuestRequirementControl(int x, int y, int z)
            {
                _x = x;

                _itemIconTexture = ResourceUtility.LoadTexture("Icons", "ItemIcons");
                var itemSprite = Sprite.Create(_itemIconTexture, new Rect(0.0f, 0.0f, 11, 13), Vector2.zero, 16.0f);

                _icon = new IconTextBlock(_x, y, z, string.Empty, GameFont.GetColor(SystemColor.ColorDefault), GameFontType.MenuText, itemSprite);

                // These X lambdas read _numbersStartX and the neighbouring block's position and
                // width when evaluated, so held, divider and required amounts follow one another
                // as values change.
                _heldAmount = new TextBlock(str => _x + _numbersStartX, y, z, string.Empty);
                _dividerLine = new TextBlock(str => _heldAmount.X + _heldAmount.TextWidth, y, z, " / ");
                _requiredAmount = new TextBlock(str => _dividerLine.X + _dividerLine.TextWidth, y, z, string.Empty);
            }

            /// <summary>
            /// _numbersStartX is stored before the item lookup; an item id not found in the
            /// database hides the whole row instead of showing stale values.
            /// </summary>
            public void SetValues(QuestRequirement questRequirement, int numbersStartX)
            {
                _numbersStartX = numbersStartX;

                var equippableItem = Database.Items.FirstOrDefault(i => i.Id == questRequirement.ItemId);

                if (equippableItem == null)
                {
                    Visible = false;
                    return;
                }

                _icon.SetIcon(Sprite.Create(_itemIconTexture, equippableItem.SpriteRect, Vector2.zero, 16.0f));
                _icon.SetText(equippableItem.Name);

                int numHeld = MainData.PlayerData.TotalOfItem(equippableItem.Id);
                // The held count is capped at the required quantity: holding 5 of 3 shows "3 / 3"
                // in ColorCritical, while holding 1 shows "1 / 3" in the default color.
                SystemColor qualityColor = numHeld >= questRequirement.Quantity ? SystemColor.ColorCritical : SystemColor.ColorDefault;

                _heldAmount.SetText((numHeld >= questRequirement.Quantity ? questRequirement.Quantity : numHeld).ToString(), qualityColor);
                _dividerLine.SetText(" / ", GameFont.GetColor(qualityColor));
                _requiredAmount.SetText(questRequirement.Quantity.ToString(), qualityColor);
                _heldAmount.RefreshText();
                _dividerLine.RefreshText();
                _requiredAmount.RefreshText();
            }

            public void Dispose()
            {
                _icon.Dispose();
                _heldAmount.Dispose();
                _dividerLine.Dispose();
                _requiredAmount.Dispose();
            }
        }
    }
}
