/*
 * Runs a vendor event command as a state machine that Update drives until it returns true. The
 * first parameter names a vendor. The handler shows a menu of the services that vendor offers,
 * then queues the shop scene and waits for it to close, heals the party, or walks through
 * stat-reset instructions, actor choice and confirmation. Flags record which step is waiting on
 * the shared GameMessage choice. The speaker face is memorized so it can be restored when the menu
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Audio;
using Assets.Scripts.Battle;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Shop;
using Assets.Scripts.Models;
using Assets.Scripts.Utilities;

namespace Assets.Scripts.Events
{
    public class ShopCommandHandler
    {
        /// <summary>
        /// Event id of the command's sender, passed on when the shop menu is queued.
        /// </summary>
        private int _senderId;
        private List<string> _parameters;
        private bool _waitingForShopMenuToClose;
        private bool _waitingForShopChatOptionSelection;
        private VendorInventory _pendingShop;
        /// <summary>
        /// Menu positions of the three optional services, with -1 for a service not offered; they
        /// are recomputed each time the menu is shown.
        /// </summary>
        private int _shopBuyOptionIndex;
        private int _shopHealInjuriesOptionIndex;
        private int _shopSkillResetOptionIndex;
        private bool _showingSkillResetInstructions;
        private bool _waitingForSkillResetActorSelection;
        private bool _waitingForSkillResetConfirmation;
        private int _selectedStatResetActorIndex;
        /// <summary>
        /// Face captured at construction, so the speaker reappears after the reset instructions
        /// blank it.
        /// </summary>
        private int _statResetMemorizedFaceIndex;
        private string _statResetMemorizedFaceName;
        /// <summary>
        /// Evaluated once in the constructor: with a cost of 500 and 300 gold it stays true for the
        /// whole command, even if gold changes later.
        /// </summary>
        private bool _cantAffordStatReset;

        public ShopCommandHandler(int senderId, IList<string> parameters)
        {
            _senderId = senderId;
            _parameters = parameters.ToList();
            _cantAffordStatReset = MainData.PlayerData.StatResetCost > MainData.PlayerData.Gold;
            _statResetMemorizedFaceIndex = GameMessage.FaceIndex;
            _statResetMemorizedFaceName = GameMessage.FaceName;
        }

        private void ShowShopMenuOptions()
        {
            // Only offered services are listed, so indices shift. Example: no shopping but inn and
            // reset give Heal Injuries at 0, Reset Stats at 1 and Leave at 2, with a buy index of
            // -1.
            _waitingForShopChatOptionSelection = true;

            var shopOptions = new List<string>();

            if (_pendingShop.OfferShopping)
            {
                _shopBuyOptionIndex = shopOptions.Count;
                shopOptions.Add("Shop");
            }
            else
            {
                _shopBuyOptionIndex = -1;
            }

            if (_pendingShop.OfferInn)
            {
                _shopHealInjuriesOptionIndex = shopOptions.Count;
                shopOptions.Add("Heal Injuries");
            }
            else
            {
                _shopHealInjuriesOptionIndex = -1;
            }

            if (_pendingShop.OfferSkillReset)
            {
                _shopSkillResetOptionIndex = shopOptions.Count;
                shopOptions.Add("Reset Stats");
            }
            else
            {
                _shopSkillResetOptionIndex = -1;
            }

            shopOptions.Add("Leave");

            GameMessage.MessagePending = true;
            GameMessage.FirstChoiceIndex = 0;
            // Both equal the option count, so a cancel lands outside every service index and
            // Update ends the command as it does for Leave.
            GameMessage.LastChoiceIndex = shopOptions.Count;
            GameMessage.ChoiceCancelledIndex = shopOptions.Count;
            // A fresh array is all false, so no option is disabled.
            GameMessage.DisabledChoiceIndexes = new bool[8];
            GameMessage.TextLines.AddRange(shopOptions);
        }

        private void ShowStatResetInstructions()
        {
            _showingSkillResetInstructions = true;
            GameMessage.MessagePending = true;

            // A player who can't pay sees only the price lines and keeps the speaker's face;
            // otherwise the face is cleared for the explanation.
            if (_cantAffordStatReset)
            {
                GameMessage.FaceIndex = _statResetMemorizedFaceIndex;
                GameMessage.FaceName = _statResetMemorizedFaceName;
                GameMessage.TextLines.Add(@"The current price to reset is \g");
                GameMessage.TextLines.Add("coins.  You do not have enough.");
                return;
            }

            GameMessage.FaceIndex = 0;
            GameMessage.FaceName = string.Empty;
            GameMessage.TextLines.Add("Resetting a character's stats let you reassign");
            GameMessage.TextLines.Add("all of their stat points again.  With each reset,");
            GameMessage.TextLines.Add("the price for resetting increases.");
            GameMessage.TextLines.Add(@"The current price to reset is \g coins.");
        }

        private void ShowStatResetPlayerSelection()
        {
            _waitingForSkillResetActorSelection = true;
            GameMessage.MessagePending = true;
            // One choice per party member in party order, so the selected index is used directly
            // as the party index.
            GameMessage.TextLines.AddRange(MainData.PlayerData.Party.Select(x => x.Name));
            GameMessage.FirstChoiceIndex = 0;
            GameMessage.LastChoiceIndex = GameMessage.TextLines.Count;
            // Cancelling reports 5, which Update treats as going back to the shop menu.
            GameMessage.ChoiceCancelledIndex = 5;
        }

        private void ShowStatResetConfirmation()
        {
            _waitingForSkillResetConfirmation = true;
            GameMessage.MessagePending = true;

            // Only the first word of the actor's name is used. For example, a name "Kit Two" gives
            // "KitResetStatsLine1" and "KitResetStatsLine2", followed by the Yes and No choices.
            var actorName = MainData.PlayerData.Party[_selectedStatResetActorIndex].Name.Split(' ')[0];
            GameMessage.TextLines.Add(actorName + "ResetStatsLine1");
            GameMessage.TextLines.Add(actorName + "ResetStatsLine2");
            GameMessage.TextLines.Add("Yes");
            GameMessage.TextLines.Add("No");
            GameMessage.FirstChoiceIndex = 2;
            GameMessage.LastChoiceIndex = 2;
            GameMessage.ChoiceCancelledIndex = 3;
        }

        public bool Update()
        {
            // Once the shop scene is queued, the command stays active until the scene type is no
            // longer Shop, then ends.
            if (_waitingForShopMenuToClose)
            {
                if (GameScene.CurrentSceneType != GameSceneType.Shop)
                {
                    _waitingForShopMenuToClose = false;
                    _pendingShop = null;
                    return true;
                }
                return false;
            }

            // The vendor is resolved once from the first parameter. A non-numeric id, or one
            // missing from the database, logs a warning and ends the command.
            if (_pendingShop == null)
            {
                var vendorId = 0;
                if (!int.TryParse(_parameters[0], out vendorId))
                {
                    Logging.LogWarning("Invalid vendor ID provided for vendor command.");
                    return true;
                }

                _pendingShop = Database.VendorInventories.FirstOrDefault(x => x.Id == vendorId);
                if (_pendingShop == null)
                {
                    Logging.LogWarning("Failed to load vendor shop with ID of " + vendorId);
                    return true;
                }
            }

            if (_waitingForShopChatOptionSelection)
            {
                if (GameMessage.SelectedChoiceIndex < 0)
                {
                    // We're still waiting for choice
                    return false;
                }

                // The buy, heal and reset indices are compared in turn. An index of -1 never
                // matches because negative selections returned above, and Leave or cancel match
                // none and end the command.
                _waitingForShopChatOptionSelection = false;

                // Item Buy/Sell
                if (GameMessage.SelectedChoiceIndex == _shopBuyOptionIndex)
                {
                    // The shop scene is only queued here; the command then waits for it to close.
                    GameTemp.QueuedShopMenu = new QueuedShopMenu
                    {
                        MapId = GameMap.Instance.MapId,
                        EventId = _senderId,
                        VendorId = _pendingShop.Id,
                    };

                    _waitingForShopMenuToClose = true;
                    return false;
                }

                // Healer
                if (GameMessage.SelectedChoiceIndex == _shopHealInjuriesOptionIndex)
                {
                    // Animation 111 plays on the player, the modifiers are cleared, and the
                    // command ends.
                    GameMap.Instance.ShowAnimation(111, CharacterEventIds.Player);

                    // Clear injuries on every party member
                    for (var i = 0; i < MainData.PlayerData.Party.Length; i++)
                    {
                        MainData.PlayerData.Party[i].StatModifiers = new List<StatModifier>();
                    }

                    return true;
                }

                if (GameMessage.SelectedChoiceIndex == _shopSkillResetOptionIndex)
                {
                    ShowStatResetInstructions();
                    return false;
                }

                return true;
            }
            
            if (_showingSkillResetInstructions)
            {
                // Waits until the instructions message has been dismissed.
                if (GameMessage.MessagePending)
                {
                    return false;
                }

                // If this is the case, then the player brought up the skill reset instructions, but they can't
                // afford to reset. Let them view the instructions once, but then show the shop menu.
                if (_cantAffordStatReset)
                {
                    GameMessage.FaceIndex = _statResetMemorizedFaceIndex;
                    GameMessage.FaceName = _statResetMemorizedFaceName;
                    ShowShopMenuOptions();
                    return false;
                }

                // Only an affordable reset reaches actor selection; clearing the flag keeps later
                // updates out of this branch.
                _showingSkillResetInstructions = false;

                ShowStatResetPlayerSelection();
                return false;
            }
            
            // Waiting for player to select the actor to reset skills for
            if (_waitingForSkillResetActorSelection)
            {
                if (GameMessage.SelectedChoiceIndex < 0)
                {
                    // We're still waiting for choice
                    return false;
                }

                _waitingForSkillResetActorSelection = false;

                // Indices below 5 pick a party member; 5, the cancel value, restores the memorized
                // face and returns to the menu.
                if (GameMessage.SelectedChoiceIndex < 5)
                {
                    _selectedStatResetActorIndex = GameMessage.SelectedChoiceIndex;

                    ShowStatResetConfirmation();
                    return false;
                }
                
                GameMessage.FaceIndex = _statResetMemorizedFaceIndex;
                GameMessage.FaceName = _statResetMemorizedFaceName;
                ShowShopMenuOptions();
                return false;
            }

            // Confirmation of skill reset after dialog and selection is over
            if (_waitingForSkillResetConfirmation)
            {
                if (GameMessage.SelectedChoiceIndex < 0)
                {
                    // We're still waiting for choice
                    return false;
                }

                _waitingForSkillResetConfirmation = false;

                // Index 0 is the Yes choice. Gold is deducted at the current price before
                // IncreaseStatResetCost raises it, so the player pays the pre-increase price. Any
                // other choice returns to the menu.
                if (GameMessage.SelectedChoiceIndex == 0)
                {
                    AudioInterface.PlaySound("Coins", 100, 100, 50);
                    MainData.PlayerData.Gold -= MainData.PlayerData.StatResetCost;
                    MainData.PlayerData.Party[_selectedStatResetActorIndex].ResetStats();
                    MainData.PlayerData.IncreaseStatResetCost();
                    return true;
                }
                
                GameMessage.FaceIndex = _statResetMemorizedFaceIndex;
                GameMessage.FaceName = _statResetMemorizedFaceName;
                ShowShopMenuOptions();
                return false;
            }
            
            // Show the initial dialog
            ShowShopMenuOptions();
            return false;
        }
    }
}
