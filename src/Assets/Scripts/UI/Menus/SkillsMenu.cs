/*
 * Runs the party skills screen. Start builds an actor info window, a skill details window, a
 * vertical list of skills and per-actor stone counters, then selects the first party member.
 * ChangeActor rebuilds the list from that actor's unlocked skills, and UpdateCursorPosition and
 * UpdateSkillSelection keep the highlight and the details panel on the chosen entry. Update reads
 * input each frame to move between skills, cycle actors, open the upgrade modal or leave; while
 * the modal is visible it takes all input. After a purchase the modal calls PostSkillPurchase,
 * which refreshes the counters and the list, keeps the same skill selected and checks the upgrade
 * achievement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Audio;
using Assets.Scripts.Battle.Skills;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Input;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.Controls.Skills;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.UI.Windows.Skills;
using Assets.Scripts.Utilities;
using UnityEngine;
using SystemColor = Assets.Scripts.Graphics.SystemColor;

namespace Assets.Scripts.UI.Menus
{
    /// <summary>
    /// Every field below is created in Start, after the CanStart check, and released in Dispose.
    /// </summary>
    public class SkillsMenu : MenuScene
    {
        /// <summary>
        /// Always one of the entries in _actors; left and right navigation find the next actor
        /// through IndexOf on this reference.
        /// </summary>
        private GameActor _currentActor;
        /// <summary>
        /// A ToList copy of the party taken in Start, so changes to the party while the menu is
        /// open are not seen here.
        /// </summary>
        private List<GameActor> _actors;
        private HighlightCursor _skillCursor;
        /// <summary>
        /// _selectedSkill and _selectedSkillIndex must describe the same entry: the index points
        /// into _treeSkillIcons, and UpdateCursorPosition reads only the index.
        /// </summary>
        private CharacterSkill _selectedSkill;
        private int _selectedSkillIndex;
        /// <summary>
        /// This list and the three below it are filled in party order, so entry i of each belongs
        /// to _actors[i]; ChangeActor and UpdateActorFacePlusIcons depend on that shared index.
        /// </summary>
        private List<GameObject> _actorFaceGraphics;
        private List<GameObject> _actorUpgradeStoneIcons;
        private List<TextBlock> _actorUpgradeStoneLabels;
        private List<GameObject> _faceUpgradeIcons;
        private Window _actorInfoWindow;

        private TextBlock _actorNameRow;
        private StatRow<GameActor, string> _actorClassRow;
        private StatRow<GameActor, int> _actorLevelRow;
        private Window _skillInfoWindow;
        private TextBlock _skillName;
        private StatRow<CharacterSkill, string> _skillScope;
        private StatRow<CharacterSkill, string> _skillSpCost;
        private StatRow<CharacterSkill, string> _skillPotency;
        /// <summary>
        /// Seven fixed description rows; UpdateSkillSelection fills rows in order and drops any
        /// description lines past the seventh.
        /// </summary>
        private TextBlock _skillDescriptionLine1;
        private TextBlock _skillDescriptionLine2;
        private TextBlock _skillDescriptionLine3;
        private TextBlock _skillDescriptionLine4;
        private TextBlock _skillDescriptionLine5;
        private TextBlock _skillDescriptionLine6;
        private TextBlock _skillDescriptionLine7;

        private TextBlock _upgradedLabel;
        private StatRow<CharacterSkill, string> _skillAugmentationName;

        private GameObject _specSkillStoneIcon;
        private TextBlock _specSkillStoneText;

        private Window _treeWindow;
        /// <summary>
        /// Rebuilt on every ChangeActor, with one node per unlocked skill of the current actor.
        /// </summary>
        private List<SkillTreeNode> _treeSkillIcons;

        private List<ButtonTooltip> _buttonTooltips;
        /// <summary>
        /// Built with PostSkillPurchase as its callback, so a purchase made in the modal refreshes
        /// this menu.
        /// </summary>
        private SkillMenuUpgradeModal _upgradeModal;

        public SkillsMenu()
        {
        }

        public override void Start()
        {
            base.Start();

            // When the base scene refuses to start, nothing below runs and every field stays null.
            if (!CanStart)
                return;

            // Copies the party here, so the per-actor lists built below follow this order.
            _actors = MainData.PlayerData.Party.ToList();

            int leftWindowsWidth = 250;

            // actor info window
            int actorInfoWindowY = 60;
            _actorInfoWindow = new Window(string.Empty, 2, WindowCorner.Bejeweled, WindowCorner.HorizontalJoint, WindowCorner.VerticalJoint, WindowCorner.VerticalJoint);
            _actorInfoWindow.UpdatePositionAndBounds(0, 15, leftWindowsWidth + 2, actorInfoWindowY + 2);
            _actorInfoWindow.ShowFrameAndBackground = true;

            int actorNameX = 4;
            int actorNameY = 23;
            int padding = 3;
            // Used as the width of every text block, and also passed as the final argument to
            // CreateSprite and ButtonTooltip further down.
            int statWidth = 32501 + padding;
            int rowheight = 11;

            _actorFaceGraphics = new List<GameObject>();
            _faceUpgradeIcons = new List<GameObject>();
            foreach (GameActor actor in _actors)
            {
                // Picks the face from a sheet of 48-pixel cells, four per row, with rows counted
                // down from y = 192. For FaceIndex 5: x = 1 * 48 = 48, y = 192 - 48 - 48 = 96.
                Rect faceRect = new Rect((actor.FaceIndex % 4) * 48, 192 - (actor.FaceIndex / 4) * 48 - 48, 48, 48);
                _actorFaceGraphics.Add(SpriteUtility.CreateSprite(actorNameX, actorNameY - 1, ResourceUtility.Faceset(actor.FaceTextureName),
                    faceRect, 32500 + 4));
                // The plus icon sits at the lower right of each face; UpdateActorFacePlusIcons
                // decides whether it is shown.
                _faceUpgradeIcons.Add(SpriteUtility.CreateSprite(actorNameX + 26, actorNameY + 39, 32500 + 5,
                    ResourceUtility.LoadTexture("Icons", "PlusIcon")));
                // Faces advance 32 pixels each, so the next face overlaps part of the one before
                // it.
                actorNameX += 32;
            }

            // The name column starts 8 pixels after the last face; with four actors, x = 4 + 4 *
            // 32 + 8 = 140.
            actorNameX += 8;
            _actorNameRow = new TextBlock(
                    actorNameX,
                    actorNameY,
                    statWidth,
                    string.Empty,
                    GameFont.GetColor(SystemColor.ColorDefault)
            );
            actorNameY += rowheight + 2;
            // The label width comes from measuring the label text, so the value follows directly
            // after "Class:" and "Level:".
            _actorClassRow = new StatRow<GameActor, string>(actorNameX, actorNameY, "Class:", a => a.ClassName, GameFont.MeasureStringWidth("Class:", GameFontType.MenuText, true));
            actorNameY += rowheight;
            _actorLevelRow = new StatRow<GameActor, int>(actorNameX, actorNameY, "Level:", a => a.Level, GameFont.MeasureStringWidth("Level:", GameFontType.MenuText, true));

            // skill info window
            int skillInfoWindowY = actorInfoWindowY + 15;
            // The details window starts at y = 75 and is 240 - 60 - 30 = 150 pixels tall, so it
            // ends at y = 225.
            int skillInfoWindowHeight = 240 - actorInfoWindowY - 30;
            _skillInfoWindow = new Window(string.Empty, 2, WindowCorner.VerticalJoint, WindowCorner.VerticalJoint, WindowCorner.Bejeweled, WindowCorner.HorizontalJoint);
            _skillInfoWindow.UpdatePositionAndBounds(0, skillInfoWindowY, leftWindowsWidth + 2, skillInfoWindowHeight);
            _skillInfoWindow.ShowFrameAndBackground = true;

            int skillInfoX = 8;
            int skillInfoY = skillInfoWindowY + 8;
            rowheight = 11;

            _skillName = new TextBlock(skillInfoX, skillInfoY, statWidth, string.Empty, GameFont.GetColor(SystemColor.ColorDefault), GameFontType.MenuHeader);
            // The x position is computed from the text itself, which right-aligns "Upgraded" to x
            // = 250 - 8 = 242 whatever its measured width.
            _upgradedLabel = new TextBlock(
                    (s => leftWindowsWidth - 8 - GameFont.MeasureStringWidth(s)), 
                    skillInfoY, 
                    statWidth, 
                    "Upgraded", 
                    GameFont.GetColor(SystemColor.ColorCritical)
            );
            skillInfoY += 14;
            int rightRowWidth = 45;
            _skillScope = new StatRow<CharacterSkill, string>(skillInfoX, skillInfoY, "Target:", a => a.SkillScope.GetDescription(), rightRowWidth);
            skillInfoY += rowheight;
            // A potency of zero shows "-" instead of 0; the MP cost row below does the same.
            _skillPotency = new StatRow<CharacterSkill, string>(skillInfoX, skillInfoY, "Potency:", s => s.Potency != 0 ? s.Potency.ToString() : "-", rightRowWidth);
            skillInfoY += rowheight;
            _skillSpCost = new StatRow<CharacterSkill, string>(skillInfoX, skillInfoY, "MP Cost:", s => s.MpCost != 0 ? s.MpCost.ToString() : "-", rightRowWidth);
            skillInfoY += rowheight + 3;
            _skillDescriptionLine1 = new TextBlock(skillInfoX, skillInfoY, statWidth, string.Empty, GameFont.GetColor(SystemColor.ColorDefault));
            skillInfoY += rowheight;
            _skillDescriptionLine2 = new TextBlock(skillInfoX, skillInfoY, statWidth, string.Empty, GameFont.GetColor(SystemColor.ColorDefault));
            skillInfoY += rowheight;
            _skillDescriptionLine3 = new TextBlock(skillInfoX, skillInfoY, statWidth, string.Empty, GameFont.GetColor(SystemColor.ColorDefault));
            skillInfoY += rowheight;
            _skillDescriptionLine4 = new TextBlock(skillInfoX, skillInfoY, statWidth, string.Empty, GameFont.GetColor(SystemColor.ColorDefault));
            skillInfoY += rowheight;
            _skillDescriptionLine5 = new TextBlock(skillInfoX, skillInfoY, statWidth, string.Empty, GameFont.GetColor(SystemColor.ColorDefault));
            skillInfoY += rowheight;
            _skillDescriptionLine6 = new TextBlock(skillInfoX, skillInfoY, statWidth, string.Empty, GameFont.GetColor(SystemColor.ColorDefault));
            skillInfoY += rowheight;
            _skillDescriptionLine7 = new TextBlock(skillInfoX, skillInfoY, statWidth, string.Empty, GameFont.GetColor(SystemColor.ColorDefault));
            skillInfoY += rowheight;

            // Pinned to the bottom of the details window rather than following the description
            // rows: 75 + 150 - 3 - 11 - 2 = 209.
            _skillAugmentationName = new StatRow<CharacterSkill, string>(
                    skillInfoX, 
                    skillInfoWindowY + skillInfoWindowHeight - padding - rowheight - 2, 
                    "Augmentation:", 
                    s => s.ActiveAugmentation != null ? s.ActiveAugmentation.Name : string.Empty,
                    0,
                    0,
                    HorizontalAlignment.Left,
                    HorizontalAlignment.Left,
                    false,
                    SystemColor.ColorDefault,
                    padding
            );

            // skill tree window
            _treeWindow = new Window(string.Empty, 1, WindowCorner.HorizontalJoint, WindowCorner.Bejeweled, WindowCorner.HorizontalJoint, WindowCorner.Bejeweled);
            // The skill list window fills the right side of the screen: x from 250, 70 pixels wide
            // and 210 tall.
            _treeWindow.UpdatePositionAndBounds(leftWindowsWidth, 15, 320 - leftWindowsWidth, 210);
            _treeWindow.ShowFrameAndBackground = true;

            Texture2D frameSprite = ResourceUtility.LoadTexture("Menus", "Pixel");
            // The highlight spans the 70-pixel list column and one 30-pixel skill row;
            // UpdateCursorPosition moves it.
            _skillCursor = new HighlightCursor(leftWindowsWidth, 0, statWidth - 1, 320 - leftWindowsWidth, 30, DEFAULT_MENU_TRANSITION_IN_TIME, 0.1f, 0.0025f);

            // skill point boxes icons
            int actorUpgradeStoneX = leftWindowsWidth + 14;
            int actorUpgradeStoneY = 211;
            _actorUpgradeStoneIcons = new List<GameObject>();
            _actorUpgradeStoneLabels = new List<TextBlock>();
            for (int i = 0; i < _actors.Count; i++)
            {
                // Chooses a stone icon from the actor's base class; any class other than the three
                // tested falls through to the last name.
                string iconName = (_actors[i].BaseClass == CharacterBaseClass.Archer) ? "LitaSkillStone"
                    : (_actors[i].BaseClass == CharacterBaseClass.Warrior) ? "AdrianSkillStone"
                    : (_actors[i].BaseClass == CharacterBaseClass.Mage) ? "SeriSkillStone"
                    : "DorenSkillStone";
                // Every actor's stone is placed at the same spot (264, 211); ChangeActor shows
                // only the current actor's icon and label, so they never overlap on screen.
                _actorUpgradeStoneIcons.Add(SpriteUtility.CreateSprite(actorUpgradeStoneX, actorUpgradeStoneY,
                    ResourceUtility.LoadTexture("Icons", iconName), null, statWidth));
                _actorUpgradeStoneLabels.Add(new TextBlock(actorUpgradeStoneX + 9, actorUpgradeStoneY, statWidth, string.Empty, GameFont.GetColor(SystemColor.ColorDefault)));
            }

            // The shared stone goes 28 pixels to the right, at x = 292, next to the per-actor
            // stone.
            actorUpgradeStoneX += 28;
            _specSkillStoneIcon = SpriteUtility.CreateSprite(actorUpgradeStoneX, actorUpgradeStoneY,
                ResourceUtility.LoadTexture("Icons", "SpecSkillStone"), null, statWidth);
            // Starts with the player's count of item 1099; PostSkillPurchase refreshes it after
            // each purchase.
            _specSkillStoneText = new TextBlock(actorUpgradeStoneX + 9, actorUpgradeStoneY, statWidth,
                MainData.PlayerData.TotalOfItem(1099).ToString(), GameFont.GetColor(SystemColor.ColorDefault));

            // The modal stays hidden until the Action button opens it from Update.
            _upgradeModal = new SkillMenuUpgradeModal(PostSkillPurchase);
            _upgradeModal.Hide();

            _treeSkillIcons = new List<SkillTreeNode>();

            _buttonTooltips = new List<ButtonTooltip>();
            _buttonTooltips.Add(new ButtonTooltip(HorizontalAlignment.Left, VerticalAlignment.Top, statWidth, GameButton.Left, "Previous"));
            _buttonTooltips.Add(new ButtonTooltip(HorizontalAlignment.Right, VerticalAlignment.Top, statWidth, GameButton.Right, "Next"));
            _buttonTooltips.Add(new ButtonTooltip(HorizontalAlignment.Right, VerticalAlignment.Bottom, statWidth, GameButton.Action, "Upgrade"));

            // Sets the per-actor counts and plus icons before the first actor is drawn.
            UpdateActorFacePlusIcons();

            // ChangeActor runs after _treeSkillIcons is created because it disposes and clears
            // that list first. First() throws if the party is empty.
            ChangeActor(_actors.First());
        }

        /// <summary>
        /// Writes each actor's class stone count into its label and shows the face plus icon only
        /// when HasUpgradableOrAugmentableSkills is true for that actor.
        /// </summary>
        private void UpdateActorFacePlusIcons()
        {
            MainData.PlayerData.TotalOfItem(1099);
            for (int i = 0; i < _actors.Count; i++)
            {
                // Maps the base class to the item counted for that actor's label; classes not
                // tested here use the last id.
                int itemId = _actors[i].BaseClass == CharacterBaseClass.Archer ? 1259
                    : _actors[i].BaseClass == CharacterBaseClass.Warrior ? 1260
                    : _actors[i].BaseClass == CharacterBaseClass.Mage ? 1262
                    : 1261;
                int classSp = MainData.PlayerData.TotalOfItem(itemId);
                _actorUpgradeStoneLabels[i].SetText(classSp.ToString());
                _faceUpgradeIcons[i].SetActive(_actors[i].HasUpgradableOrAugmentableSkills());
            }
        }

        /// <summary>
        /// Runs after the modal completes a purchase. It refreshes the counters, rebuilds the
        /// current actor's list and returns the selection to the skill that was upgraded.
        /// </summary>
        private void PostSkillPurchase()
        {
            UpdateActorFacePlusIcons();

            int sp = MainData.PlayerData.TotalOfItem(1099);
            _specSkillStoneText.SetText(sp.ToString());

            // ChangeActor resets the selection to the first node, so the skill is saved first and
            // restored afterwards.
            CharacterSkill localizedSkill = _selectedSkill;
            ChangeActor(_currentActor);
            _selectedSkill = localizedSkill;

            // Finds the restored skill's new node by reference, so the cursor goes back to the
            // same row in the rebuilt list.
            for (int i = 0; i < _treeSkillIcons.Count; i++)
            {
                if (_treeSkillIcons[i].Skill == _selectedSkill)
                {
                    _selectedSkillIndex = i;
                    break;
                }
            }
            UpdateCursorPosition();
            UpdateSkillSelection(_selectedSkill);

            // Counts, across the whole party, the skills that are upgraded or ultimate and also
            // have at least one augmentation unlocked.
            int upgradedSkillCount = 0;
            for (int i = 0; i < MainData.PlayerData.Party.Length; i++)
            {
                GameActor member = MainData.PlayerData.Party[i];
                if (member == null)
                    continue;

                for (int k = 0; k < member.Skills.Length; k++)
                {
                    CharacterSkill skill = member.Skills[k];
                    if (skill == null)
                        continue;
                    // These three skills are left out of the count.
                    if (skill.SkillId == SkillIds.LitaBasePowerShot || skill.SkillId == SkillIds.LitaBaseRapidFire || skill.SkillId == SkillIds.LitaFirstAid)
                        continue;

                    if (skill.Upgraded || skill.IsUltimate)
                    {
                        if (skill.LeftAugmentationStatus == SkillAugmentationStatus.Unlocked ||
                            skill.RightAugmentationStatus == SkillAugmentationStatus.Unlocked)
                        {
                            upgradedSkillCount++;
                        }
                    }
                }

                // The running total is checked after each party member, so the achievement unlocks
                // as soon as the total reaches 24. Every later purchase calls UnlockAchievement
                // again.
                if (upgradedSkillCount >= 24)
                {
                    AchievementHandler.UnlockAchievement(Achievements.UpgradeAllSkills);
                }
            }
        }

        /// <summary>
        /// Fills the details window for one skill. Callers assign _selectedSkill to the same skill
        /// before calling, because the augmentation row reads _selectedSkill and not the parameter.
        /// </summary>
        private void UpdateSkillSelection(CharacterSkill skill)
        {
            // A skill that is not unlocked hides every detail row, and only the name row shows
            // "Locked".
            bool forceLockedDisplay = skill.SkillStatus != SkillStatus.Unlocked;
            _upgradedLabel.Visible = !forceLockedDisplay;
            _skillScope.Visible = !forceLockedDisplay;
            _skillSpCost.Visible = !forceLockedDisplay;
            _skillPotency.Visible = !forceLockedDisplay;

            _skillDescriptionLine1.Visible = !forceLockedDisplay;
            _skillDescriptionLine2.Visible = !forceLockedDisplay;
            _skillDescriptionLine3.Visible = !forceLockedDisplay;
            _skillDescriptionLine4.Visible = !forceLockedDisplay;
            _skillDescriptionLine5.Visible = !forceLockedDisplay;
            _skillDescriptionLine6.Visible = !forceLockedDisplay;
            _skillDescriptionLine7.Visible = !forceLockedDisplay;
            _skillAugmentationName.Visible = !forceLockedDisplay;

            if (skill.SkillStatus != SkillStatus.Unlocked)
            {
                _skillName.SetText("Locked");
                return;
            }

            _skillName.SetText(skill.Name);
            // Sets the label's visibility again now that the skill is known to be unlocked; the
            // label shows only for upgraded skills.
            _upgradedLabel.Visible = skill.Upgraded;
            _skillScope.UpdateValue(skill);
            _skillSpCost.UpdateValue(skill);
            _skillPotency.UpdateValue(skill);

            // The augmentation row appears only when the skill has an active augmentation;
            // otherwise it stays hidden with its old value.
            _skillAugmentationName.Visible = _selectedSkill.ActiveAugmentation != null;
            if (_selectedSkill.ActiveAugmentation != null)
            {
                _skillAugmentationName.UpdateValue(_selectedSkill);
            }

            // Gathers up to three paragraphs into one list of lines. For example, two lines in
            // paragraph 1 and one in paragraph 2 give a, b, blank, c, so four rows are filled and
            // three are left empty.
            List<string> skillDescriptionLines = new List<string>();
            if (skill.LongDescriptionParagraph1Lines.Length > 0)
            {
                for (int i = 0; i < skill.LongDescriptionParagraph1Lines.Length; i++)
                {
                    // Localization is used only to skip lines that are blank once localized; the
                    // stored entry is the original line, which SetText receives.
                    if (!string.IsNullOrWhiteSpace(
                        Localization.Localize(skill.LongDescriptionParagraph1Lines[i])))
                    {
                        skillDescriptionLines.Add(
                            skill.LongDescriptionParagraph1Lines[i]);
                    }
                }
            }
            if (skill.LongDescriptionParagraph2Lines.Length > 0)
            {
                for (int i = 0; i < skill.LongDescriptionParagraph2Lines.Length; i++)
                {
                    if (!string.IsNullOrWhiteSpace(
                        Localization.Localize(skill.LongDescriptionParagraph2Lines[i])))
                    {
                        // A blank separator goes in front of paragraphs 2 and 3, but only when
                        // that paragraph's first line is non-blank.
                        if(i == 0)
                        {
                            skillDescriptionLines.Add(string.Empty);
                        }

                        skillDescriptionLines.Add(
                            skill.LongDescriptionParagraph2Lines[i]);
                    }
                }
            }
            if (skill.LongDescriptionParagraph3Lines.Length > 0)
            {
                for (int i = 0; i < skill.LongDescriptionParagraph3Lines.Length; i++)
                {
                    if (!string.IsNullOrWhiteSpace(
                        Localization.Localize(skill.LongDescriptionParagraph3Lines[i])))
                    {
                        if (i == 0)
                        {
                            skillDescriptionLines.Add(string.Empty);
                        }

                        skillDescriptionLines.Add(
                            skill.LongDescriptionParagraph3Lines[i]);
                    }
                }
            }
            // Rows past the end of the list are cleared, so no text from the previous skill is
            // left behind.
            _skillDescriptionLine1.SetText(skillDescriptionLines.Count > 0 ? skillDescriptionLines[0] : string.Empty);
            _skillDescriptionLine2.SetText(skillDescriptionLines.Count > 1 ? skillDescriptionLines[1] : string.Empty);
            _skillDescriptionLine3.SetText(skillDescriptionLines.Count > 2 ? skillDescriptionLines[2] : string.Empty);
            _skillDescriptionLine4.SetText(skillDescriptionLines.Count > 3 ? skillDescriptionLines[3] : string.Empty);
            _skillDescriptionLine5.SetText(skillDescriptionLines.Count > 4 ? skillDescriptionLines[4] : string.Empty);
            _skillDescriptionLine6.SetText(skillDescriptionLines.Count > 5 ? skillDescriptionLines[5] : string.Empty);
            _skillDescriptionLine7.SetText(skillDescriptionLines.Count > 6 ? skillDescriptionLines[6] : string.Empty);
        }

        /// <summary>
        /// Makes newActor current: it greys out the other faces, shows only this actor's stone
        /// counter, rebuilds the skill list and selects its first entry.
        /// </summary>
        private void ChangeActor(GameActor newActor)
        {
            _currentActor = newActor;
            int actorIndex = _actors.IndexOf(newActor);

            for (int i = 0; i < _actors.Count; i++)
            {
                // The selected actor's face uses the normal material and the others use the
                // grayscale one.
                _actorFaceGraphics[i].GetComponent<SpriteRenderer>().material = (i == actorIndex)
                    ? GameScreen.Instance.DefaultSpriteMaterial
                    : GameScreen.Instance.GrayscaleMaterial;
                _actorUpgradeStoneIcons[i].SetActive(i == actorIndex);
                _actorUpgradeStoneLabels[i].Visible = (i == actorIndex);
            }

            _actorNameRow.SetText(_currentActor.Name);
            _actorClassRow.UpdateValue(newActor);
            _actorLevelRow.UpdateValue(newActor);

            // Old nodes are disposed before the list is cleared, so the previous actor's icons do
            // not stay on screen.
            _treeSkillIcons.ForEach(x => x.Dispose());
            _treeSkillIcons.Clear();

            int skillY = 24;
            // Only unlocked skills are listed, sorted by LevelUnlockedAt. OrderBy is stable, so
            // skills with the same level keep their array order.
            List<CharacterSkill> skills = _currentActor.Skills.Where(x => x.SkillStatus == SkillStatus.Unlocked).OrderBy(x => x.LevelUnlockedAt).ToList();
            for (int i = 0; i < skills.Count; i++)
            {
                CharacterSkill skill = skills[i];
                _treeSkillIcons.Add(
                        new SkillTreeNode(
                            274,
                            skillY,
                            32500 + 4, 
                            newActor,
                            skill,
                            newActor.SpecializationClass)
                );
                // Rows are 30 pixels apart: y = 24, 54, 84 and so on, matching the offsets in
                // UpdateCursorPosition.
                skillY += 30;
            }

            // The actor must have at least one unlocked skill; with none, the index [0] on the
            // empty list throws.
            _selectedSkillIndex = 0;
            UpdateCursorPosition();
            _selectedSkill = _treeSkillIcons[0].Skill;
            UpdateSkillSelection(_selectedSkill);
        }

        /// <summary>
        /// Highlights only the node at _selectedSkillIndex and moves the cursor to y = index * 30 +
        /// 21. For index 2 that is 81, three pixels above that node's row at 84.
        /// </summary>
        private void UpdateCursorPosition()
        {
            for (int i = 0; i < _treeSkillIcons.Count; i++)
            {
                _treeSkillIcons[i].Highlighted = _selectedSkillIndex == i;
            }

            int skillY = _selectedSkillIndex * 30 + 15 + 8 - 2;
            _skillCursor.SetPosition(250, skillY);
        }

        protected override void Update()
        {
            base.Update();

            // While the modal is open it gets the per-frame update and this menu ignores all
            // input.
            if (_upgradeModal.Visible)
            {
                _upgradeModal.Update();
                return;
            }

            _skillCursor.Update();

            // The else-if chain handles one button per frame, checked in this order: down, up,
            // right, left, action, cancel.
            if (GameInput.Instance.IsTriggered(GameButton.Down) || GameInput.Instance.IsRepeated(GameButton.Down))
            {
                // Up and down stop at the ends of the list and do not wrap.
                if (_selectedSkillIndex + 1 < _treeSkillIcons.Count)
                {
                    SoundEffects.PlayCursor();
                    _selectedSkillIndex++;
                    UpdateCursorPosition();
                    _selectedSkill = _treeSkillIcons[_selectedSkillIndex].Skill;
                    UpdateSkillSelection(_selectedSkill);
                }
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Up) || GameInput.Instance.IsRepeated(GameButton.Up))
            {
                if (_selectedSkillIndex > 0)
                {
                    SoundEffects.PlayCursor();
                    _selectedSkillIndex--;
                    UpdateCursorPosition();
                    _selectedSkill = _treeSkillIcons[_selectedSkillIndex].Skill;
                    UpdateSkillSelection(_selectedSkill);
                }
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Right) || GameInput.Instance.IsRepeated(GameButton.Right) ||
                     GameInput.Instance.IsTriggered(GameButton.PageRight) || GameInput.Instance.IsRepeated(GameButton.PageRight))
            {
                if (_actors.Count > 1)
                {
                    SoundEffects.PlayCursor();
                    // Actor cycling wraps around; with three actors, Right on index 2 goes to
                    // index 0.
                    int nextActor = (_actors.IndexOf(_currentActor) + 1);
                    if (nextActor >= _actors.Count) nextActor = 0;
                    ChangeActor(_actors[nextActor]);
                }
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Left) || GameInput.Instance.IsRepeated(GameButton.Left) ||
                     GameInput.Instance.IsTriggered(GameButton.PageLeft) || GameInput.Instance.IsRepeated(GameButton.PageLeft))
            {
                if (_actors.Count > 1)
                {
                    SoundEffects.PlayCursor();
                    int previousActor = (_actors.IndexOf(_currentActor) - 1);
                    // Left on the first actor wraps around to the last one.
                    if (previousActor < 0) previousActor = _actors.Count - 1;
                    ChangeActor(_actors[previousActor]);
                }
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Action))
            {
                SoundEffects.PlayDecision();
                // The modal is opened for the current actor and skill; a purchase made there comes
                // back through PostSkillPurchase.
                _upgradeModal.Display(_currentActor, _selectedSkill);
            }
            else if (GameInput.Instance.IsTriggered(GameButton.Cancel))
            {
                SoundEffects.PlayCancel();
                // Cancel closes this scene with 0.4-second transitions.
                GameScene.RemoveCurrentScene(0.4f, 0.4f, null);
            }
        }

        /// <summary>
        /// Releases each window, text block, sprite, list node, tooltip and the modal that Start
        /// created; Unity objects are destroyed and the UI wrappers are disposed.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            _actorInfoWindow.Dispose();

            _actorNameRow.Dispose();
            _actorClassRow.Dispose();
            _actorLevelRow.Dispose();
            _actorUpgradeStoneLabels.ForEach(x => x.Dispose());
            _actorUpgradeStoneIcons.ForEach(x => UnityEngine.Object.Destroy(x));
            _actorFaceGraphics.ForEach(x => UnityEngine.Object.Destroy(x));
            _faceUpgradeIcons.ForEach(x => UnityEngine.Object.Destroy(x));
            _skillCursor.Dispose();
            _skillInfoWindow.Dispose();

            _skillName.Dispose();
            _skillScope.Dispose();
            _skillSpCost.Dispose();
            _skillPotency.Dispose();
            _skillDescriptionLine1.Dispose();
            _skillDescriptionLine2.Dispose();
            _skillDescriptionLine3.Dispose();
            _skillDescriptionLine4.Dispose();
            _skillDescriptionLine5.Dispose();
            _skillDescriptionLine6.Dispose();
            _skillDescriptionLine7.Dispose();

            _upgradedLabel.Dispose();
            _skillAugmentationName.Dispose();

            UnityEngine.Object.Destroy(_specSkillStoneIcon);
            _specSkillStoneText.Dispose();

            _treeWindow.Dispose();
            // Disposes the nodes of the actor shown last, since ChangeActor had already disposed
            // the earlier ones.
            _treeSkillIcons.ForEach(x => x.Dispose());

            _upgradeModal.Dispose();
            _buttonTooltips.ForEach(x => x.Dispose());
        }
    }
}
