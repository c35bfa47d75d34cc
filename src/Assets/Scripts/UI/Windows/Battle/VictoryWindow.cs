/*
 * Shows the rewards of a won battle on two pages inside one bordered window. The first page lists
 * coins, experience and up to five loot items; pressing Action hides it and shows one level
 * display per player. On that page the experience is handed to matching party members in per-frame
 * slices over EXP_DISTRIBUTION_TIME, and a display plays its level-up when its member's level
 * changes. Action then skips to the end of the handout, and a later press sets IsDone. Update must
 * be called each frame while Active, and Dispose releases every control.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Items;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Models;
using Assets.Scripts.Text;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.Controls.Battle;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.Battle
{
    public class VictoryWindow
    {
        private Window _background;
        private StatRow<int, int> _gold;
        private StatRow<int, int> _experience;
        private TextBlock _victoryHeader;
        private TextBlock _lootHeader;
        private OptionListWindow<EquippableItem> _lootList;
        private List<VictoryWindowPlayerCharacterLevelDisplay> _levelDisplays;

        /// <summary>
        /// Sorted by SortOrder; used only to match party members by name while experience is handed
        /// out.
        /// </summary>
        private List<GameActor> _players;

        private int _expToAward;
        private int _expToAwardRemaining;
        private float _timeRemaining;

        /// <summary>
        /// Total time for the experience handout, in the same units as GameTime.DeltaTime.
        /// </summary>
        private const float EXP_DISTRIBUTION_TIME = 1;
        private bool _showingLootPage;

        public bool IsDone { get; private set; }

        public bool Active { get; set; }

        public VictoryWindow(
            int gold,
            int experience,
            IList<GameActor> players,
            IList<InventoryItem> loot)
        {
            _players = players.OrderBy(a => a.SortOrder).ToList();

            var padding = 8;
            var positionY = 38;
            var positionX = 30;
            var textureId = 32500 + 1;
            var borderWidth = 2;
            var lineHeight = 12;
            var width = 150;
            var height = 135;

            _background = new Window("", borderWidth - 1, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled);
            _background.ShowFrameAndBackground = true;
            _background.UpdatePositionAndBounds(positionX, positionY, width, height);
            positionY += 9;

            string victoryText = "VICTORY";
            // Centres the header: with a text width of 60 the offset is 75 - 30 = 45.
            var headerOffeset = width / 2 - GameFont.MeasureStringWidth(victoryText, GameFontType.MenuHeader, true) / 2;
            _victoryHeader = new TextBlock(positionX + headerOffeset, positionY, textureId + 1, victoryText, GameFont.GetColor(SystemColor.ColorCritical), GameFontType.MenuHeader);
            positionX += 8;
            positionY += 24;

            // 150 - 2 * 8 - 2 = 132 units for each stat row.
            var contentWidth = width - 2 * padding - borderWidth;

            _gold = new StatRow<int, int>(positionX, positionY, "Coins:", i => i, 0, contentWidth, zOffset: borderWidth);
            _gold.UpdateValue(gold, false);
            positionY += lineHeight;

            _experience = new StatRow<int, int>(positionX, positionY, "Experience:", i => i, 0, contentWidth, zOffset: borderWidth);
            _experience.UpdateValue(experience, false);
            positionY += lineHeight;

            _lootHeader = new TextBlock(positionX, positionY, borderWidth + 32501, "Loot:", GameFont.GetColor(SystemColor.ColorCritical));
            positionY += lineHeight + 1;
    
            _lootList = new OptionListWindow<EquippableItem>("Loot List", 1, positionX, positionY, width, height, borderWidth, 13);

            var lootTexture = ResourceUtility.LoadTexture("Icons", "ItemIcons");
            var options = new List<UsableOption<EquippableItem>>();
            // At most five loot entries are listed; any further items are ignored.
            for (var i = 0; i < loot.Count && i < 5; i++)
            {
                // First throws if an item id is missing from Database.Items.
                var lootItem = Database.Items.First(db => db.Id == loot[i].ItemId);

                options.Add(new UsableOption<EquippableItem>(lootItem, SystemColor.ColorDefault, lootItem.Name, Sprite.Create(lootTexture, lootItem.SpriteRect, Vector2.zero, 16), loot[i].Quantity.ToString(), width - 2 * padding));
            }
            
            _lootList.SetOptions(options);
            _lootList.Active = false;

            // The level page uses its own layout; rows sit 32 apart, so four players land at y 48,
            // 80, 112 and 144.
            positionY = 48;
            positionX = 38;
            _levelDisplays = new List<VictoryWindowPlayerCharacterLevelDisplay>();
            for (var i = 0; i < players.Count; i++)
            {
                // Rows follow the order of the players argument, not the sorted _players list.
                _levelDisplays.Add(new VictoryWindowPlayerCharacterLevelDisplay(positionX, positionY, textureId + 2, players[i], experience));
                positionY += 32;
            }
            // Hidden until ShowLevelPage reveals them.
            _levelDisplays.ForEach(i => i.Visible = false);

            _showingLootPage = true;

            _expToAward = experience;
            _expToAwardRemaining = _expToAward;
            _timeRemaining = EXP_DISTRIBUTION_TIME;
        }

        public void Update()
        {
            // While inactive nothing advances and no input is read.
            if (Active)
            {
                if (_showingLootPage)
                {
                    if (GameInput.Instance.IsTriggered(GameButton.Action))
                    {
                        // The press that changes page is not also used to skip the handout,
                        // because the level branch runs only from the next frame.
                        ShowLevelPage();
                    }
                }
                else
                {
                    if (_expToAwardRemaining > 0)
                    {
                        // Each frame pays a share of the total proportional to elapsed time: 200
                        // experience at a delta of 0.016 gives ceil(3.2) = 4.
                        var expInterval = Mathf.CeilToInt(_expToAward * (GameTime.DeltaTime / EXP_DISTRIBUTION_TIME));
                        // Keeps the handout moving when the product rounds to zero, such as at a
                        // zero delta.
                        if (expInterval <= 0) expInterval = 1;
                        _timeRemaining -= GameTime.DeltaTime;
                        // The last slice is capped at what remains, and once the timer runs out
                        // everything left is paid at once.
                        if (expInterval > _expToAwardRemaining || _timeRemaining <= 0)
                        {
                            expInterval = _expToAwardRemaining;
                            _timeRemaining = 0;
                        }
                        _expToAwardRemaining -= expInterval;

                        // Only party members whose name matches a battle player gain experience.
                        MainData.PlayerData.Party.ToList().ForEach(x =>
                        {
                            if (_players.Any(p => p.Name == x.Name))
                            {
                                var oldLevel = x.Level;
                                x.AddExperience(expInterval, false);
                                if (oldLevel != x.Level)
                                {
                                    // First needs a display whose Actor is this same party object,
                                    // otherwise it throws.
                                    _levelDisplays.First(i => i.Actor == x).DoLevelUp();
                                }
                            }
                        });
                    }

                    // Displays keep updating after the handout ends so their effects can finish.
                    for (var i = 0; i < _levelDisplays.Count; i++)
                    {
                        _levelDisplays[i].Update();
                    }

                    if (GameInput.Instance.IsTriggered(GameButton.Action))
                    {
                        // The first press sets the timer to zero so the next frame pays out the
                        // rest.
                        if (_expToAwardRemaining > 0)
                        {
                            _timeRemaining = 0;
                        }
                        else
                        {
                            // Can happen in the same frame that pays the last slice; nothing
                            // resets this flag.
                            IsDone = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hides every control on the loot page; the background stays visible.
        /// </summary>
        private void ShowLevelPage()
        {
            _showingLootPage = false;

            _victoryHeader.Visible = false;
            _gold.Visible = false;
            _experience.Visible = false;

            _lootHeader.Visible = false;
            _lootList.Visible = false;

            _levelDisplays.ForEach(x => x.Visible = true);
        }

        /// <summary>
        /// Releases every control, background last; nothing guards against a second call.
        /// </summary>
        public void Dispose()
        {
            _victoryHeader.Dispose();
            _gold.Dispose();
            _experience.Dispose();
            _lootHeader.Dispose();
            _lootList.Dispose();

            _levelDisplays.ForEach(x => x.Dispose());
            _background.Dispose();
        }
    }
}
