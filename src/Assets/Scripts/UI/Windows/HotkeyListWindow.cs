/*
 * Shows GameButtons as rows of HotkeyListItem. Up, Down, Left and Right are marked read-only.
 * BeginMappingSelection puts the selected row into a waiting-for-input state. While it waits,
 * Update sends each frame only to that row and skips the base list navigation, until the row
 * reports that it has stopped waiting.
 */
using Assets.Scripts.Input;
using Assets.Scripts.UI.Controls;

namespace Assets.Scripts.UI.Windows
{
    public class HotkeyListWindow : OptionListWindow<GameButton>, IUIElement
    {
        public bool WaitingForInputKey { get; private set; }

        public HotkeyListWindow(int x, int y, int z, int width, int height)
            : base(string.Empty, 1, x, y, width, height, z - 32501, 12, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled)
        {
        }

        protected override void CreateContents(int x, int y, int width, int zOffset)
        {
            if (Options == null)
                return;

            for (int i = 0; i < Options.Count; i++)
            {
                // The row index is i / Columns, so each option gets its own row when there is one
                // column.
                int optionY = y + ((i / Columns) * ItemHeight);

                bool isReadonly = Options[i].Value == GameButton.Up || Options[i].Value == GameButton.Down ||
                                  Options[i].Value == GameButton.Left || Options[i].Value == GameButton.Right;

                ListItems.Add(new HotkeyListItem(x, optionY, this, Options[i].Value, Options[i].Color, isReadonly));
            }
        }

        public void BeginMappingSelection(bool isKeyboard)
        {
            var listItem = ListItems[SelectedIndex] as HotkeyListItem;

            // Read-only rows never enter the mapping state.
            if (listItem.Readonly)
                return;
            
            listItem.BeginWaitingForInput(isKeyboard);
            WaitingForInputKey = true;
        }

        public void RefreshButtons()
        {
            // Redraws each row's shown binding, for example after the mappings change.
            ListItems.ForEach(x => ((HotkeyListItem) x).RefreshButton());
        }

        public override void Update()
        {
            if (WaitingForInputKey)
            {
                var listItem = ListItems[SelectedIndex] as HotkeyListItem;
                listItem.Update();
                // Stays in the waiting mode until the row itself stops waiting.
                WaitingForInputKey = listItem.WaitingForInput;
                return;
            }

            base.Update();
        }
    }
}
