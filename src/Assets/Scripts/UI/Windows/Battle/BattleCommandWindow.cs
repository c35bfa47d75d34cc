/*
 * Shows the player's battle command menu as a fixed stack of option slots and moves a highlight
 * through them with Up and Down. The constructor creates every slot up front and hides them all:
 * eight in Story difficulty, seven otherwise, with the window raised by 3 in Story mode. SetPlayer
 * must run before the menu is used. It fills one visible slot per battle option of the player,
 * from the top down, and marks unusable commands disabled. Update then moves the highlight and
 * keeps SelectedValue equal to the highlighted slot's value, but only while Active is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Assets.Scripts.Audio;
using Assets.Scripts.Battle;
using Assets.Scripts.Text;
using Assets.Scripts.Graphics;
using Assets.Scripts.Game;

namespace Assets.Scripts.UI.Windows.Battle
{
    public class BattleCommandWindow : PlayerTurnWindow
    {
        // ===================================================================================================================
        //  PROPERTIES
        // ===================================================================================================================
        private List<BattleWindowListOption<BattlerCommandOption>> _listOptions;
        /// <summary>
        /// Holds the value of the highlighted slot. ResetIndex and Update write it each time they
        /// move the highlight, rather than reading it back from SelectedIndex.
        /// </summary>
        private BattlerCommandOption _selectedValue;
        public BattlerCommandOption SelectedValue { get { return _selectedValue; } }
        public bool Active { get; set; }
        public override bool Visible
        {
            get { return base.Visible; }
            set
            {
                // Pushes the visibility to every slot, including unused ones, so SetPlayer has to
                // hide the extra slots after turning the window on.
                base.Visible = value;
                _listOptions.ForEach(x => x.Visible = value);
            }
        }

        // ===================================================================================================================
        //  INDEXER     FOR NAV
        // ===================================================================================================================
        private int SelectedIndex
        {
            get
            {
                // Returns the first slot that is both visible and highlighted, or 0 when none is.
                for (int i = 0; i < _listOptions.Count; i++)
                {
                    if (_listOptions[i].Visible && _listOptions[i].Highlighted)
                        return i;
                }
                //  weird to hit this line.....
                return 0;
            }
        }

        private int LastIndex
        {
            get
            {
                // Because SetPlayer shows slots only as a prefix, this is the index of the
                // player's last command. With no slot visible it falls back to Count - 1, which is
                // 7 in Story mode and 6 otherwise.
                int last = _listOptions.FindLastIndex(x => x.Visible);
                return last < 0 ? _listOptions.Count - 1 : last;
            }
        }

        // ===================================================================================================================
        //  CONSTRUCTOR
        // ===================================================================================================================
        public BattleCommandWindow(int x, int y, int z, int width, int height) : base(x, y + (MainData.PlayerData.DifficultyMode == DifficultyMode.Story ? -3 : 0), z, width, height)
        {
            // Story mode gets one extra slot, matching the 3-unit upward shift passed to the base
            // constructor.
            int baseNumberOfOptions = MainData.PlayerData.DifficultyMode == DifficultyMode.Story ? 8 : 7;

            _listOptions = new List<BattleWindowListOption<BattlerCommandOption>>();
            for (int i = 0; i < baseNumberOfOptions; i++)
            {
                // Slots are stacked 12 units apart, so slot 3 sits at ContentStartY + 38.
                _listOptions.Add(new BattleWindowListOption<BattlerCommandOption>(ContentStartX + 19, ContentStartY + (i * 12) + 2, z + 1, 0, GameFontType.MenuText));
                _listOptions[_listOptions.Count - 1].Visible = false;
            }
        }

        // ===================================================================================================================
        //  FUNCTIONS   PUBLIC
        // ===================================================================================================================
        public override void SetPlayer(PlayerBattler player)
        {
            base.SetPlayer(player);
            Visible = true;
            for (int i = 0; i < _listOptions.Count; i++)
            {
                // Slots past the player's option count stay hidden, and options past the slot
                // count are never shown.
                if (i >= player.BattleOptions.Count)
                    _listOptions[i].Visible = false;
                else
                {
                    _listOptions[i].Visible = true;
                    BattlerCommandOption option = player.BattleOptions[i];
                    //  This is ugly but it's a bunch of boolean checks
                    //  due to the battle command options not being predefined
                    bool disabled;
                    // A command is disabled when escape is not allowed, when Wait is chosen after
                    // waiting last turn, when Skills is chosen while silenced, or when Story Mode
                    // is already active in the battle scene.
                    disabled = option.CommandType == BattleCommandType.Escape && !PlayerTurnHandler.Instance.CanEscape;
                    disabled |= option.CommandType == BattleCommandType.Wait && player.WaitedLastTurn;
                    disabled |= option.CommandType == BattleCommandType.Skills && player.IsSilenced;
                    disabled |= option.CommandType == BattleCommandType.StoryMode && BattleScene.Instance.StoryModeActive;
                    
                    _listOptions[i].SetValues(option, 0, disabled, option.Text, string.Empty);
                }
            }
            // Runs after the slots are filled so that slot 0 is highlighted and SelectedValue
            // refers to this player's first command, not the previous player's.
            ResetIndex();
        }

        public void ResetIndex()
        {
            for (int i = 0; i < _listOptions.Count; i++)
            {
                _listOptions[i].Highlighted = i == 0;
            }
            _selectedValue = _listOptions[0].Value;
        }

        // ===================================================================================================================
        //  FUNCTIONS   UPDATE/MOVEMENT
        // ===================================================================================================================
        public void Update()
        {
            // Ignores all input while inactive, so the highlight stays where it is.
            if (!Active)
                return;

            //  List movement with sound effects, wrapping around only on a fresh press
            if (GameInput.Instance.IsTriggered(Input.GameButton.Up) || GameInput.Instance.IsRepeated(Input.GameButton.Up))
            {
                int i = SelectedIndex;
                // Moving up from index 0 wraps only on a fresh press. For example, with 5 commands
                // and index 0 highlighted, a new Up press jumps to index 4, while holding Up stays
                // at 0.
                if (i > 0)
                {
                    SoundEffects.PlayCursor();
                    _listOptions[i].Highlighted = false;
                    _listOptions[i - 1].Highlighted = true;
                    _selectedValue = _listOptions[i - 1].Value;
                }
                else if (!GameInput.Instance.IsRepeated(Input.GameButton.Up))
                {
                    SoundEffects.PlayCursor();
                    _listOptions[i].Highlighted = false;
                    _listOptions[LastIndex].Highlighted = true;
                    _selectedValue = _listOptions[LastIndex].Value;
                }
            }
            else if (GameInput.Instance.IsTriggered(Input.GameButton.Down) || GameInput.Instance.IsRepeated(Input.GameButton.Down))
            {
                int i = SelectedIndex;
                // Mirrors Up: at LastIndex a held Down stops, and a new press wraps to slot 0.
                if (i < LastIndex)
                {
                    SoundEffects.PlayCursor();
                    _listOptions[i].Highlighted = false;
                    _listOptions[i + 1].Highlighted = true;
                    _selectedValue = _listOptions[i + 1].Value;
                }
                else if (!GameInput.Instance.IsRepeated(Input.GameButton.Down))
                {
                    SoundEffects.PlayCursor();
                    _listOptions[i].Highlighted = false;
                    _listOptions[0].Highlighted = true;
                    _selectedValue = _listOptions[0].Value;
                }
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            // Each slot was created by this window, so it is disposed here along with the base
            // window.
            _listOptions.ForEach(x => x.Dispose());
        }
    }
}
