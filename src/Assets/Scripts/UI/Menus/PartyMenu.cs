/*
 * Builds the main party menu. A left column holds the option list above a coin counter, and a
 * right panel shows one display per party member. Options disabled by player-data flags still
 * appear, drawn in StatDown colours, and only play the buzzer when chosen. Enabled options open
 * their submenu through OpenMenu. Update feeds input to the list, closes on Cancel and otherwise
 * runs the selected option's delegate on Action. ToggleVisibility shows or hides every element
 * together and refreshes the actor displays whenever the menu becomes visible again.
 */
using Assets.Scripts.Audio;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.Windows;
using Assets.Scripts.UI.Windows.Party;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.UI.Menus
{
    public class PartyMenu : MenuScene
    {
        private Window _goldWindow;
        StatRow<Data.PlayerData, int> _goldLabel;
        private Window _optionsWindow;
        private Window _partyWindow;
        private OptionListWindow<Action> _optionsList;
        private List<PartyWindowActorDisplay> _characterDisplays;
        private List<ButtonTooltip> _buttonTooltips;

        public override void Start()
        {
            base.Start();
            if (!CanStart)
            {
                return;
            }
            int X = 0;
            int Y = 15;

            int zOrder = 0;
            // Text, tooltips and actor displays use a z-order far above the windows' 0 to 10
            // range, so they draw over the frames.
            int textZOrder = 32501 + zOrder;

            _buttonTooltips = new List<ButtonTooltip>();
            _buttonTooltips.Add(new ButtonTooltip(HorizontalAlignment.Right, VerticalAlignment.Bottom, textZOrder, GameButton.Cancel, "Cancel"));
            _buttonTooltips.Add(new ButtonTooltip(HorizontalAlignment.Left, VerticalAlignment.Bottom, textZOrder, GameButton.Action, "Open Menu"));

            int optionsWindowWidth = 80;
            int goldWindowHeight = 23;
            // The options window and the coin window split the 210-pixel column: 187 + 23 = 210,
            // the same height as the party window.
            int optionsWindowHeight = 210 - goldWindowHeight;

            _optionsWindow = new Window(string.Empty, zOrder + 5, WindowCorner.Bejeweled, WindowCorner.HorizontalJoint, WindowCorner.VerticalJoint, WindowCorner.VerticalJoint);

            _optionsWindow.ShowFrameAndBackground = true;
            // Adding 1 to width and height, together with the party window starting at X + 80 - 1
            // and the coin window at Y - 1, makes neighbouring frames overlap by one pixel.
            _optionsWindow.UpdatePositionAndBounds(X, Y, optionsWindowWidth + 1, optionsWindowHeight + 1);

            // The list is inset 8 pixels inside its window, giving a 64-pixel width and a
            // 176-pixel height (187 - 8 - 3).
            _optionsList = new OptionListWindow<Action>("Options List", 1, X + 8, Y + 8, optionsWindowWidth - 16, optionsWindowHeight - 8 - 3, zOrder + 10, 12, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled);
            _optionsList.Font = Text.GameFontType.MenuText;
            _optionsList.NoScrollbar = true;

            // The flags are read once, here. The delegates capture these locals, so changes to
            // player data while the menu is open do not change which options are enabled.
            bool questsEnabled = MainData.PlayerData.Quests.Length > 0;
            bool mapEnabled = !MainData.PlayerData.MapDisabled;
            // Crafting needs at least one known recipe and must not be disabled.
            bool craftingEnabled = MainData.PlayerData.CraftingRecipes.Length > 0 && !MainData.PlayerData.CraftingDisabled;
            bool itemsEnabled = !MainData.PlayerData.ItemsDisabled;
            bool skillsEnabled = !MainData.PlayerData.SkillsDisabled;
            bool statusEnabled = !MainData.PlayerData.StatusDisabled;

            // Each option's value is the Action run when the Action button is pressed on it.
            // Disabled entries get StatDown text and FontStat highlighting instead of the normal
            // colours.
            _optionsList.SetOptions(new UsableOption<Action>[]
            {
                new UsableOption<Action>(delegate ()
                {
                    if (questsEnabled)
                    {
                        OpenMenu(new QuestMenu());

                    } else
                    {
                        SoundEffects.PlayBuzzer();
                    }
                }, questsEnabled ? SystemColor.ColorDefault : SystemColor.StatDown, "Quests")
                {HighlightedColor = questsEnabled ? SystemColor.FontB : SystemColor.FontStat},
                new UsableOption<Action>(delegate ()
                {
                    if (itemsEnabled)
                    {
                        OpenMenu(new ItemMenu());

                    }
                    else
                    {
                        SoundEffects.PlayBuzzer();
                    }
                }, itemsEnabled ? SystemColor.ColorDefault : SystemColor.StatDown, "Items")
                {HighlightedColor = itemsEnabled ? SystemColor.FontB : SystemColor.FontStat},
                new UsableOption<Action>(delegate ()
                {
                    if (craftingEnabled)
                    {
                        OpenMenu(new CraftingMenu());

                    }
                    else
                    {
                        SoundEffects.PlayBuzzer();
                    }
                }, craftingEnabled ? SystemColor.ColorDefault : SystemColor.StatDown, "Crafting")
                {HighlightedColor = craftingEnabled ? SystemColor.FontB : SystemColor.FontStat},
                new UsableOption<Action>(delegate ()
                {
                    if (skillsEnabled)
                    {
                        OpenMenu(new SkillsMenu());

                    }
                    else
                    {
                        SoundEffects.PlayBuzzer();
                    }
                }, skillsEnabled ? SystemColor.ColorDefault : SystemColor.StatDown, "Skills")
                {HighlightedColor = skillsEnabled ? SystemColor.FontB : SystemColor.FontStat},
                new UsableOption<Action>(delegate ()
                {
                    if (statusEnabled)
                    {
                        OpenMenu(new StatusMenu(null));

                    }
                    else
                    {
                        SoundEffects.PlayBuzzer();
                    }
                }, statusEnabled ? SystemColor.ColorDefault : SystemColor.StatDown, "Status")
                {HighlightedColor = statusEnabled ? SystemColor.FontB : SystemColor.FontStat},
                new UsableOption<Action>(delegate ()
                {
                    if (mapEnabled)
                    {
                        OpenMenu(new MapMenu());

                    } else
                    {
                        SoundEffects.PlayBuzzer();
                                    
                    }
                }, mapEnabled ? SystemColor.ColorDefault : SystemColor.StatDown, "Map")
                {HighlightedColor = mapEnabled ? SystemColor.FontB : SystemColor.FontStat},
                new UsableOption<Action>(delegate ()
                {
                    // Save, Settings and Quit have no enable flag and always open.
                    OpenMenu(new SaveMenu());
                }, SystemColor.ColorDefault, "Save"),
                new UsableOption<Action>(delegate ()
                {
                    OpenMenu(new SettingsMenu());
                }, SystemColor.ColorDefault, "Settings"),
                new UsableOption<Action>(delegate ()
                {
                    SoundEffects.PlayDecision();
                    // Quit bypasses OpenMenu and replaces the current scene directly with the
                    // QuitGame scene.
                    GameScene.ReplaceScene(new QuitGame(), true, true);
                }, SystemColor.ColorDefault, "Quit"),
            }, 0);

            _partyWindow = new Window(string.Empty, zOrder, WindowCorner.HorizontalJoint, WindowCorner.Bejeweled, WindowCorner.HorizontalJoint, WindowCorner.Bejeweled);
            _partyWindow.ShowFrameAndBackground = true;
            _partyWindow.UpdatePositionAndBounds(X + optionsWindowWidth - 1, Y, 320 - optionsWindowWidth + 1, 210);

            // The coin window sits directly below the options window, at y = 202, drawn one pixel
            // higher to share its border.
            Y = 15 + optionsWindowHeight;
            _goldWindow = new Window(string.Empty, zOrder + 6, WindowCorner.VerticalJoint, WindowCorner.VerticalJoint, WindowCorner.Bejeweled, WindowCorner.HorizontalJoint);
            _goldWindow.ShowFrameAndBackground = true;
            _goldWindow.UpdatePositionAndBounds(X, Y - 1, optionsWindowWidth + 1, goldWindowHeight + 1);

            // The coin row reads Gold through the selector. In this class its value is set only
            // once, here in Start.
            _goldLabel = new StatRow<Data.PlayerData, int>(X + 8, Y + 8, "Coins:", (Data.PlayerData i) => i.Gold,
                0, 65, Controls.HorizontalAlignment.Left, Controls.HorizontalAlignment.Right, false, SystemColor.ColorDefault, zOrder + 7);

            _goldLabel.UpdateValue(MainData.PlayerData);

            // The actor displays start to the right of the options column at x = 88, y = 22, and
            // each is placed 50 pixels below the previous one.
            X = optionsWindowWidth + 8;
            Y = 22;

            _characterDisplays = new List<PartyWindowActorDisplay>();
            foreach (GameActor gameActor in MainData.PlayerData.Party)
            {
                _characterDisplays.Add(new PartyWindowActorDisplay(gameActor, X, Y, textZOrder + 5));
                Y += 50;
            }
        }
        private void OpenMenu(GameScene menu)
        {
            SoundEffects.PlayDecision();
            GameScene.TransitionToScene(menu, 0.4f);
        }
        protected override void Update()
        {
            base.Update();
            _optionsList.Update();
            // Cancel is checked before Action, so pressing both in one frame only closes the menu.
            if (GameInput.Instance.IsTriggered(GameButton.Cancel))
            {
                SoundEffects.PlayCancel();
                GameScene.RemoveCurrentScene(0.4f, 0.4f, null);
                return;
            }

            if(GameInput.Instance.IsTriggered(GameButton.Action))
            {
                // The selected option's delegate decides for itself whether to open a submenu or
                // play the buzzer.
                _optionsList.SelectedValue.Invoke();
            }
        }

        public override void ToggleVisibility(bool visible)
        {
            base.ToggleVisibility(visible);
            _optionsList.Visible = visible;
            _goldWindow.Visible = visible;
            _goldLabel.Visible = visible;
            _partyWindow.Visible = visible;
            _optionsWindow.Visible = visible;
            _characterDisplays.ForEach(x => x.Visible = visible);
            _buttonTooltips.ForEach(x => x.Visible = visible);
            // The refresh is skipped when hiding and runs only when the menu is shown again.
            if (!visible)
            {
                return;
            }

            for (int i = 0; i < _characterDisplays.Count; i++)
            {
                _characterDisplays[i].Refresh();
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            _optionsList.Dispose();
            _goldWindow.Dispose();
            _goldLabel.Dispose();
            _partyWindow.Dispose();
            _optionsWindow.Dispose();
            _characterDisplays.ForEach(x => x.Dispose());
            _buttonTooltips.ForEach(x => x.Dispose());
        }
    }
}
