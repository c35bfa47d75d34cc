/*
 * Interprets event text that starts with a slash as a custom script command and carries it out
 * against the game's shared singletons, such as the map, the player data, the battle scene and the
 * scene manager. ProcessCommand splits the text into tokens, lowercases the first token to pick a
 * handler, and passes the remaining tokens to that handler. Each handler returns whether the
 * command is finished. Most handlers act at once and return true. The battle, teleport, spec class
 * and vendor handlers return false to keep the command pending, and they keep state in instance
 * fields so that a later call with the same command can finish it; the title screen handler always
 * returns false. The GameScreen given to the constructor is used for banners, corner
 * notifications, lighting layers and particle effects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Assets.Scripts.Audio;
using Assets.Scripts.Battle;
using Assets.Scripts.Config;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Gathering;
using Assets.Scripts.Data.Quests;
using Assets.Scripts.Models;
using Assets.Scripts.Player;
using Assets.Scripts.UI.Menus;

namespace Assets.Scripts.Events
{
    /// <summary>
    /// Holds the waiting state for the commands that take more than one call. A single instance
    /// therefore tracks at most one pending battle, teleport menu, spec class menu and shop at a
    /// time.
    /// </summary>
    public class CustomCommandProcessor
    {
        /// <summary>
        /// Set once a teleport menu has been queued. The next /teleport call sees this flag, clears
        /// it and reports the command as finished.
        /// </summary>
        private bool _waitingForTeleportMenuToClose;
        /// <summary>
        /// Set once a battle has been queued. The next /battle call clears it and returns true, so
        /// each battle command needs exactly two calls to complete.
        /// </summary>
        private bool _waitingForBattleToEnd;
        /// <summary>
        /// Set while a spec class selection menu is queued or open. It is cleared only after the
        /// current scene is no longer the spec class selection scene.
        /// </summary>
        private bool _waitingForSpecClassSelectionToClose;
        /// <summary>
        /// The shop handler for an unfinished /vendor command. It is kept across calls until its
        /// Update reports completion, and null means that no shop is in progress.
        /// </summary>
        private ShopCommandHandler _shopCommandHandler;
        /// <summary>
        /// The screen that receives notifications, weather, lighting layer changes and cave dust
        /// effects from the handlers.
        /// </summary>
        private GameScreen _screen;

        public CustomCommandProcessor(GameScreen screen)
        {
            _screen = screen;
        }

        /// <summary>
        /// Returns true when the command is complete and false when it must be called again. Text
        /// that is empty or does not begin with a slash is not a command, and it is reported as
        /// complete without doing anything.
        /// </summary>
        public bool ProcessCommand(GameEvent sender, int senderId, string text)
        {
            if (text.Length == 0 || text[0] != '/')
            {
                return true;
            }

            // Strip parameters
            // /test 1 2 3 "4 5 6" 7 => [ "test", "1", "2", "3", "4 5 6", "7" ]
            List<string> parameters = new List<string>();
            // Tracks whether the scan is inside a quoted span, where spaces do not split tokens.
            // Each double quote flips this state.
            bool inQuotes = false;
            StringBuilder parameterBuilder = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                // The quote character is kept in the token, so a quoted argument reaches the
                // handlers as "4 5 6" with its quotes. This is why several handlers strip the
                // quotes themselves.
                if (text[i] == '\"')
                {
                    inQuotes = !inQuotes;
                    parameterBuilder.Append(text[i]);
                }
                else if (!inQuotes && text[i] == ' ')
                {
                    // Every unquoted space ends a token, so two spaces in a row produce an empty
                    // token. For example, "/quest add  5" becomes ["/quest", "add", "", "5"],
                    // which gives three parameters and fails the quest command's check for exactly
                    // two.
                    parameters.Add(parameterBuilder.ToString());
                    parameterBuilder = new StringBuilder();
                }
                else
                {
                    parameterBuilder.Append(text[i]);
                }
            }
            // Adds the last token, which has no space after it. A trailing space therefore adds an
            // empty final token.
            parameters.Add(parameterBuilder.ToString());

            // Command string
            string commandString = parameters.First().ToLower(PlayerSettings.CultureInfo);
            // Removes the command name so that every handler sees its own arguments starting at
            // index 0.
            parameters.RemoveAt(0);

            // Process command - Returning true marks command as complete / successful. 
            switch (commandString)
            {
                case "/gather":
                    return GatherOtherNodeCommand(sender, parameters);
                case "/gathering":
                    return GatheringCommand(sender, parameters);
                case "/panorama":
                    return PanoramaCommand(parameters);
                case "/tintpanoramas":
                    return TintPanoramasCommand();
                case "/notintpanoramas":
                    return NoTintPanoramasCommand();
                case "/quest":
                    return QuestCommand(parameters);
                case "/quests":
                    return QuestCommand(parameters);
                case "/craft":
                    return CraftCommand();
                case "/addrecipe":
                    return AddRecipeCommand(parameters);
                case "/glow":
                    return AddGlowEffectToEventCommand(sender, parameters);
                case "/inventory":
                    return AlterEntireInventoryCommand(parameters);
                case "/mapborder":
                    return ChangeMapBorderCommand(parameters);
                case "/vampireprophecy":
                    return VampireProphecyCommand(parameters);
                case "/vendor":
                    return VendorCommand(senderId, parameters);
                case "/item":
                    return ItemCommand(parameters);
                case "/items":
                    return ItemCommand(parameters);
                case "/music":
                    return MusicCommand(parameters);
                case "/artifact":
                    return ArtifactCommand();
                case "/battle":
                    return BattleCommand(parameters);
                case "/fly":
                    return ForceFlyCommand();
                case "/removeinjuries":
                    return RemoveInjuriesCommand();
                case "/checkwaterafterladder":
                    return CheckForSwimmingChangeAfterClimbingLadderCommand();
                case "/teleport":
                    return TeleportMenuCommand(parameters);
                case "/disableactions":
                    return DisableActionsCommand();
                case "/enableactions":
                    return EnableActionsCommand();
                case "/map":
                    return ToggleMapCommand(parameters);
                case "/shadow":
                    return ChangeShadowLayerCommand(parameters);
                case "/lightlayer":
                    return ChangeLightLayerCommand(parameters);
                case "/tutorial":
                    return ShowTutorialCommand(parameters);
                case "/tutorials":
                    return ShowTutorialCommand(parameters);
                case "/spec":
                    return SpecSpecClassSelectionCommand(parameters);
                case "/heal":
                    return HealAllBattlePlayersToFull();
                case "/autosave":
                    return Autosave();
                case "/hideevent":
                    return HideEvent(parameters);
                case "/showbattlehud":
                    return ShowBattleHud();
                case "/hidebattlehud":
                    return HideBattleHud();
                case "/unlockepilogue":
                    return UnlockEpilogue();
                case "/titlescreen":
                    return ReturnToTitleScreen();
                case "/epilogue":
                    return DisableMenuOptionsForEpilogue();
                case "/disableautosave":
                    return DisableAutosave();
                case "/enableautosave":
                    return EnableAutosave();
                case "/endbattle":
                    return EndBattle();
                case "/vampiretranslator":
                    return VampireTranslator();
                case "/cavedust":
                    return CaveDust(sender, parameters, "Cave Dust");
                case "/cavedust2":
                    return CaveDust(sender, parameters, "Cave Dust Trans");
                case "/weather":
                    return Weather(parameters);
                case "/credits":
                    return Credits(parameters);
                case "/fadeboss":
                    return FadeBoss(parameters);
                case "/lockcrawling":
                    return LockCrawling(parameters);
                case "/unlockcrawling":
                    return UnlockCrawling(parameters);
                // An unknown command is logged and reported as complete, so the event does not
                // wait on it.
                default:
                    Logging.LogWarning("Unknown custom command: " + commandString + ".  Please see usage notes");
                    return true;
            }
        }

        /// <summary>
        /// Gathers from a different map event instead of the sender. It expects parameters[0] to be
        /// that event's ID and parameters[1] to be the gathering node ID, and it then reuses
        /// GatheringCommand with the found event acting as the sender.
        /// </summary>
        private bool GatherOtherNodeCommand(GameEvent sender, IList<string> parameters)
        {
            int eventId = 0;
            if (parameters.Count <= 0 || !int.TryParse(parameters[0], out eventId))
            {
                Logging.LogWarning("Unable to parse event ID for gather-other-node command.  Event id: " + (parameters.Count > 0 ? parameters[0] : string.Empty));
                return true;
            }

            GameEvent otherEvent = GameMap.Instance.GetEvent(eventId);
            // The node ID is not checked for a number here. It is passed on as a single-element
            // list, and GatheringCommand parses it.
            if (otherEvent == null || parameters.Count < 2)
            {
                Logging.LogWarning("Unable to parse gathering node ID for gather-other-node command");
                return true;
            }
            return GatheringCommand(otherEvent, new List<string>() { parameters[1] });
        }


        /// <summary>
        /// Looks up the gathering node by the numeric ID in parameters[0] and lets GameMap decide
        /// whether the sender may pick it. The command is reported as complete whether or not the
        /// node was picked.
        /// </summary>
        private bool GatheringCommand(GameEvent sender, IList<string> parameters)
        {
            int gatheringNodeId = int.Parse(parameters[0]);
            GatheringNode node = Database.GatheringNodes.First(x => x.Id == gatheringNodeId);

            if (GameMap.Instance.CannotPickNode(sender, node))
            {
                return true;
            }

            GameMap.Instance.PickGatheringNode(sender, node);

            return true;
        }

        /// <summary>
        /// Makes every panorama already on the map, and the map background if there is one, respond
        /// to the screen tint. It does not change how panoramas added later are tinted;
        /// PanoramaCommand sets that for each panorama.
        /// </summary>
        private bool TintPanoramasCommand()
        {
            // Tint panoramas that are already added
            for (int i = 0; i < GameMap.Instance.Panoramas.Count; i++)
            {
                GameMap.Instance.Panoramas[i].AffectedByTint = true;
            }

            // Tint the map background panorama
            if (SceneMap.Instance.Spriteset.MapBackground != null)
            {
                SceneMap.Instance.Spriteset.MapBackground.AffectedByTint = true;
            }

            return true;
        }

        /// <summary>
        /// Reverses TintPanoramasCommand for the existing panoramas and the map background, so that
        /// they ignore the screen tint.
        /// </summary>
        private bool NoTintPanoramasCommand()
        {
            // Un-tint panoramas that are already added
            for (int i = 0; i < GameMap.Instance.Panoramas.Count; i++)
            {
                GameMap.Instance.Panoramas[i].AffectedByTint = false;
            }

            // Un-tint the map background panorama
            if (SceneMap.Instance.Spriteset.MapBackground != null)
            {
                SceneMap.Instance.Spriteset.MapBackground.AffectedByTint = false;
            }

            return true;
        }

        /// <summary>
        /// Adds a panorama from positional arguments: picture name, scroll speed, an optional
        /// "above" for drawing on top, an optional "tint", four optional 0 to 255 RGBA values, and
        /// an optional layer number. Each later argument is only read when every earlier position
        /// is present.
        /// </summary>
        private bool PanoramaCommand(IList<string> parameters)
        {
            if (parameters.Count < 2)
            {
                Logging.LogWarning("The Panorama command requires at least two parameters.  Please see usage notes.");
                return true;
            }

            if (parameters[0] == null)
            {
                Logging.LogWarning("Invalid picture name for panorama.  Please see usage notes.");
                return true;
            }

            if (parameters[1] == null)
            {
                Logging.LogWarning("Invalid scroll speed for panorama.  Please see usage notes.");
                return true;
            }

            // Removes the quotes that the tokenizer kept, so a quoted name with spaces is usable
            // as a picture name.
            string panoramaName = parameters[0].Replace("\"", "");
            double scrollSpeed = double.Parse(parameters[1]);

            bool drawOnTop = false;
            if (parameters.Count > 2)
            {
                // Only the exact word "above", in any case, draws the panorama on top. Any other
                // word in this position draws it below.
                drawOnTop = parameters[2].ToLower(PlayerSettings.CultureInfo) == "above";
            }

            bool tinted = true;
            if (parameters.Count > 3)
            {
                // Tinting defaults to on when the argument is absent. Once the argument is given,
                // any value other than "tint" turns tinting off.
                tinted = parameters[3].ToLower(PlayerSettings.CultureInfo) == "tint";
            }

            // The default color is mid grey with full alpha. It is used when no color is given or
            // when the color arguments are incomplete.
            var color = new UnityEngine.Color(0.5f, 0.5f, 0.5f, 1f);
            if (parameters.Count > 4)
            {
                // The color needs all four components, indexes 4 to 7. With five to seven
                // parameters the command logs a warning, keeps the default color and still adds
                // the panorama.
                if (parameters.Count < 8)
                {
                    Logging.LogWarning("Invalid number of parameters provided for panorama color.  Skipping color parameters.  Please see usage notes.");
                }
                else
                {
                    // Each component is divided by 255 to map the range 0 to 255 onto 0 to 1. For
                    // example, 200 becomes about 0.784 and 255 becomes 1.
                    color = new UnityEngine.Color(
                        int.Parse(parameters[4]) / 255f,
                        int.Parse(parameters[5]) / 255f,
                        int.Parse(parameters[6]) / 255f,
                        int.Parse(parameters[7]) / 255f);
                }
            }

            int layer = 0;
            // The layer is read only when a ninth argument exists, which means the full color was
            // also supplied. Otherwise the layer stays 0.
            if (parameters.Count > 8)
            {
                layer = int.Parse(parameters[8]);
            }

            GameMap.Instance.AddPanorama(panoramaName, (float)scrollSpeed, drawOnTop, color, tinted, layer);

            // Notifies the map after adding the panorama, so the add call must come first.
            GameMap.Instance.PanoramaChanged(panoramaName);

            return true;
        }

        /// <summary>
        /// Expects exactly two arguments: an action (add, remove or complete, in any case) and a
        /// numeric quest ID that must exist in the database. Every outcome, including a warning, is
        /// reported as complete.
        /// </summary>
        private bool QuestCommand(IList<string> parameters)
        {
            if (parameters.Count != 2)
            {
                Logging.LogWarning("Invalid parameters provided for quest command.");
                return true;
            }

            int questId = 0;
            if (!int.TryParse(parameters[1], out questId))
            {
                Logging.LogWarning("Invalid quest ID provided for quest command.");
                return true;
            }

            Quest quest = Database.Quests.FirstOrDefault(x => x.Id == questId);
            if (quest == null)
            {
                Logging.LogWarning("Invalid quest ID provided for quest command: " + parameters[1]);
                return true;
            }

            string action = parameters[0].ToLower(PlayerSettings.CultureInfo);

            if (action == "add")
            {
                // Adding a quest the player already has does nothing and shows no banner, so
                // repeated add commands are harmless.
                if (!MainData.PlayerData.Quests.Any(q => q.QuestId == quest.Id))
                {
                    MainData.PlayerData.AddQuest(new QuestStatus() { QuestId = quest.Id });
                    _screen.ShowBannerNotification("Quest Added:   {0}", quest.QuestParts[0].Name);
                }
            }
            else
            {
                QuestStatus playerQuest =
                    MainData.PlayerData.Quests.FirstOrDefault(x => x.QuestId == quest.Id);

                // For remove and complete, a player status is created first if the player does not
                // have one. This means completing a quest the player never received still has a
                // status to advance.
                if (playerQuest == null)
                {
                    MainData.PlayerData.AddQuest(new QuestStatus() { QuestId = quest.Id });
                    playerQuest = MainData.PlayerData.Quests.FirstOrDefault(x => x.QuestId == quest.Id);
                }

                if (action == "remove")
                {
                    // Note: Don't use playerQuest.Complete() - we don't want to accidentally gain rewards twice this way
                    MainData.PlayerData.RemoveQuest(playerQuest);
                }
                else if (action == "complete")
                {
                    // The banner is shown only when CompletePart reports a change. The text says
                    // "Completed" when this step finished the whole quest, and otherwise it names
                    // the part at the new PartNumber.
                    if (playerQuest.CompletePart(quest))
                    {
                        string messageType = playerQuest.Completed ? "Completed Quest:   {0}" : "Quest Updated:   {0}";
                        _screen.ShowBannerNotification(messageType, quest.QuestParts[playerQuest.PartNumber].Name);

                        // The achievement is checked only when this call finishes a quest. It
                        // needs every one of the seventeen listed quest IDs to be completed, and
                        // the quest that was just completed may be one of them.
                        if (playerQuest.Completed && 
                            MainData.PlayerData.IsQuestCompleted(2) &&
                            MainData.PlayerData.IsQuestCompleted(3) &&
                            MainData.PlayerData.IsQuestCompleted(10) &&
                            MainData.PlayerData.IsQuestCompleted(12) &&
                            MainData.PlayerData.IsQuestCompleted(13) &&
                            MainData.PlayerData.IsQuestCompleted(14) &&
                            MainData.PlayerData.IsQuestCompleted(16) &&
                            MainData.PlayerData.IsQuestCompleted(17) &&
                            MainData.PlayerData.IsQuestCompleted(19) &&
                            MainData.PlayerData.IsQuestCompleted(20) &&
                            MainData.PlayerData.IsQuestCompleted(21) &&
                            MainData.PlayerData.IsQuestCompleted(23) &&
                            MainData.PlayerData.IsQuestCompleted(24) &&
                            MainData.PlayerData.IsQuestCompleted(25) &&
                            MainData.PlayerData.IsQuestCompleted(26) &&
                            MainData.PlayerData.IsQuestCompleted(30) &&
                            MainData.PlayerData.IsQuestCompleted(31))
                        {
                            AchievementHandler.UnlockAchievement(Achievements.CompleteAllSideQuests);
                        }
                    }
                }
                else
                {
                    Logging.LogWarning("Invalid action provided for quest command: " + action);
                    return true;
                }
            }

            return true;
        }

        /// <summary>
        /// Teaches a crafting recipe. The single argument is compared with the recipe ID as text
        /// after its quotes are removed, so "12" and "\"12\"" both match ID 12, while "012" does
        /// not.
        /// </summary>
        private bool AddRecipeCommand(IList<string> parameters)
        {
            if (parameters.Count != 1)
            {
                Logging.LogWarning("Invalid parameters provided for Add Recipe command.");
                return true;
            }

            var recipe = Database.CraftingRecipes.FirstOrDefault(x => x.Id.ToString() == parameters[0].Replace("\"", string.Empty));

            if (recipe == null)
            {
                Logging.LogWarning($"Invalid recipe name provided for Add Recipe command: {parameters[0]}");
                return true;
            }

            // The notification shows the name of the item the recipe makes, not a name of the
            // recipe itself, so the recipe's item must exist in the database.
            var item = Database.Items.First(x => x.Id == recipe.ItemId);

            MainData.PlayerData.AddCraftingRecipe(recipe.Id);
            _screen.AddCornerNotification("Learned Recipe:  {0}", true, item.Name);

            return true;
        }

        /// <summary>
        /// Only the "noloop" action is handled, and it stops the current song from looping. Any
        /// other action is logged and still reported as complete.
        /// </summary>
        private bool MusicCommand(IList<string> parameters)
        {
            if (parameters.Count < 1)
            {
                Logging.LogWarning("Insufficient parameters provided for music command.");
                return true;
            }

            string action = parameters[0].ToLower(PlayerSettings.CultureInfo);
            if (action == "noloop")
            {
                AudioInterface.DoNotLoopCurrentSong();
            }
            else
            {
                Logging.LogWarning($"Invalid action parameter {action} provided for music command.");
            }

            return true;
        }
        
        /// <summary>
        /// Opens the crafting menu scene and finishes at once, without waiting for the menu to
        /// close.
        /// </summary>
        private bool CraftCommand()
        {
            GameScene.TransitionToScene(new CraftingMenu(), 0.4f, true);
            return true;
        }

        /// <summary>
        /// Makes the event with the numeric ID in parameters[0] glow. The sender is used only to
        /// name the calling event in the warning when that ID is not found.
        /// </summary>
        private bool AddGlowEffectToEventCommand(GameEvent sender, IList<string> parameters)
        {
            GameEvent gameEvent = GameMap.Instance.GetEvent(int.Parse(parameters[0]));
            if (gameEvent == null)
            {
                Logging.LogWarning("Could not add glow effect.  Event with ID of " + parameters[0] + " does not exist.  Calling event ID: " + sender.Id);
                return true;
            }

            gameEvent.Sprite.Glow();

            return true;
        }

        /// <summary>
        /// Removes or restores the player's whole inventory. The optional second argument is passed
        /// to PlayerData unchanged, quotes included, to describe what to leave out; when it is
        /// absent an empty string is passed.
        /// </summary>
        private bool AlterEntireInventoryCommand(IList<string> parameters)
        {
            string exceptions = parameters.Count > 1 ? parameters[1] : string.Empty;
            string action = parameters[0].ToLower(PlayerSettings.CultureInfo);
            if (action == "remove")
            {
                MainData.PlayerData.RemoveInventory(exceptions);
            }
            else if (action == "restore")
            {
                MainData.PlayerData.RestoreInventory(exceptions);
            }
            else
            {
                Logging.LogWarning("Invalid parameters provided for custom command 'inventory'.  Invalid parameter provided: " + parameters[0]);
            }

            return true;
        }

        /// <summary>
        /// Sets the map border from three 0 to 255 RGB arguments with full alpha. Each channel is
        /// divided by 255 and then halved, so 255 becomes 0.5 and 128 becomes about 0.251.
        /// </summary>
        private bool ChangeMapBorderCommand(IList<string> parameters)
        {
            if (parameters.Count < 3)
            {
                Logging.LogWarning("Invalid number of parameters provided for map border color.  Skipping command.  Please see usage notes.");
            }
            else
            {
                GameMap.Instance.BorderColor = new UnityEngine.Color(int.Parse(parameters[0]) / 255f / 2f, int.Parse(parameters[1]) / 255f / 2f, int.Parse(parameters[2]) / 255f / 2f, 1f);
            }
            return true;
        }

        /// <summary>
        /// Opens the vampire painting selection menu with the integer from parameters[0], and
        /// finishes at once.
        /// </summary>
        private bool VampireProphecyCommand(IList<string> parameters)
        {
            GameScene.TransitionToScene(new VampirePaintingSelectionMenu(int.Parse(parameters[0])), 0f, true);
            return true;
        }

        /// <summary>
        /// The first call creates a shop handler from this call's sender ID and arguments. Later
        /// calls reuse that handler and ignore their own arguments until Update returns true. The
        /// field is then cleared so that the next /vendor command starts a new shop.
        /// </summary>
        private bool VendorCommand(int senderId, IList<string> parameters)
        {
            // Handle shop selection taking more than one update loop
            if (_shopCommandHandler == null)
            {
                _shopCommandHandler = new ShopCommandHandler(senderId, parameters);
            }

            if (_shopCommandHandler.Update())
            {
                _shopCommandHandler = null;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds or removes an item. It takes an action ("add" or "remove", in any case), a numeric
        /// item ID and an optional amount that defaults to 1. Any argument that fails to parse ends
        /// the command with a warning.
        /// </summary>
        private bool ItemCommand(IList<string> parameters)
        {
            if (parameters.Count < 2)
            {
                Logging.LogWarning("Invalid number of parameters provided for item command");
                return true;
            }

            bool adding = parameters[0].ToLower(PlayerSettings.CultureInfo) == "add";
            bool removing = parameters[0].ToLower(PlayerSettings.CultureInfo) == "remove";

            if (!adding && !removing)
            {
                Logging.LogWarning("Invalid action provided for item command.  Action options are 'add' and 'remove'.");
                return true;
            }

            int itemId = 0;
            if (!int.TryParse(parameters[1], out itemId))
            {
                Logging.LogWarning("Invalid item ID provided for item command.");
                return true;
            }

            int amount = 1;
            if (parameters.Count > 2)
            {
                if (!int.TryParse(parameters[2], out amount))
                {
                    Logging.LogWarning("Invalid amount provided for item command.");
                    return true;
                }
            }

            if (adding)
            {
                // Only adding checks that the item exists in the database. Removal passes the ID
                // straight to PlayerData.
                EquippableItem item = Database.Items.FirstOrDefault(x => x.Id == itemId);
                if (item == null)
                {
                    Logging.LogWarning("Invalid item ID provided for item command.  Item does not exist!  ID: " + itemId);
                    return true;
                }

                var iconsTexture = ResourceUtility.LoadTexture("Icons", "ItemIcons");

                // The corner notification, using the item's icon rectangle from the ItemIcons
                // texture, appears only when AddItem reports success.
                if (MainData.PlayerData.AddItem(itemId, amount, true, false))
                {
                    _screen.AddCornerNotification(iconsTexture, item.SpriteRect, item.Name, amount, false);
                }
            }
            else
            {
                MainData.PlayerData.RemoveItem(itemId, amount);
            }

            // This check runs after both adding and removing, so a change to item 34 in either
            // direction shows the key notification.
            if (itemId == 34)
            {
                GameMap.Instance.ShowKeyNotification();
            }

            return true;
        }

        /// <summary>
        /// Runs the artifact upgrade through a new handler and finishes at once.
        /// </summary>
        private bool ArtifactCommand()
        {
            new ElvenArtifactUpgradeHandler().UpgradeArtifact();
            return true;
        }

        /// <summary>
        /// Works in two calls. The first queues a battle, sets _waitingForBattleToEnd and returns
        /// false. The next call finds the flag, clears it and returns true. The arguments are a
        /// troop ID, an optional true/false escape override and an optional battle map override ID.
        /// </summary>
        private bool BattleCommand(IList<string> parameters)
        {
            // Set battle state
            if (_waitingForBattleToEnd)
            {
                _waitingForBattleToEnd = false;
                return true;
            }
            _waitingForBattleToEnd = true;

            // Parse troop ID from parameters
            var troopId = 0;
            if (!int.TryParse(parameters[0], out troopId))
            {
                Logging.LogWarning("Invalid troop ID provided for battle command!  Value provided: " + parameters[0]);
                return true;
            }

            // Parse "can escape" from parameters
            var canEscape = false;
            var canEscapeSet = false;
            // If the escape argument does not parse as true or false, a warning is logged and no
            // override is sent, so the battle keeps its own escape setting.
            if (parameters.Count > 1)
            {
                if (!bool.TryParse(parameters[1].ToLower(PlayerSettings.CultureInfo), out canEscape))
                {
                    Logging.LogWarning("Invalid 'can escape' parameter provided for battle command!  Value provided: " + parameters[1]);
                }
                else
                {
                    canEscapeSet = true;
                }
            }

            // Parse battleMapId from parameters
            var battleMapId = 0;
            if (parameters.Count > 2)
            {
                // TryParse leaves 0 when parsing fails, and 0 means no map override. A bad value
                // therefore falls back to the default battle map.
                if (!int.TryParse(parameters[2], out battleMapId))
                {
                    Logging.LogWarning("Invalid battle map override ID provided for battle command!  Value provided: " + parameters[2]);
                }
            }

            // Trigger battle
            GameTemp.QueuedBattle = new QueuedBattle
            {
                BattleMapOverrideId = battleMapId == 0 ? null : (int?)battleMapId,
                TroopId = troopId,
                CanEscapeOverride = canEscapeSet ? canEscape : (bool?)null,
            };

            // The battle is only queued here. Returning false keeps the command pending until the
            // next call.
            return false;
        }

        private bool ForceFlyCommand()
        {
            MainData.GamePlayer.ForceFlyAndSkipAnimation();
            return true;
        }

        /// <summary>
        /// Replaces each party member's stat modifier list with an empty one, which removes every
        /// modifier, not only injuries.
        /// </summary>
        private bool RemoveInjuriesCommand()
        {
            for (int i = 0; i < MainData.PlayerData.Party.Length; i++)
            {
                MainData.PlayerData.Party[i].StatModifiers = new List<StatModifier>();
            }

            return true;
        }

        /// <summary>
        /// Brings the swimming state in line with the tile the player is standing on after climbing
        /// a ladder. The player starts swimming on a tile with terrain tag 5 and stops swimming on
        /// any other tile; if the state already matches the tile, nothing changes.
        /// </summary>
        private bool CheckForSwimmingChangeAfterClimbingLadderCommand()
        {
            var player = MainData.GamePlayer;
            var waterTerrainTag =
                GameMap.Instance.GetTerrainTag(player.X, player.Y) == 5;

            if (player.IsSwimming && !waterTerrainTag)
            {
                player.EndSwimming((Data.Direction)player.Direction, true);
            }

            else if (!player.IsSwimming && waterTerrainTag)
            {
                player.BeginSwimming(player.X, player.Y, (Data.Direction)player.Direction, true);
            }

            return true;
        }

        /// <summary>
        /// Uses the same two-call pattern as BattleCommand. Here the waiting flag is set only after
        /// the teleporter ID parses, so a bad ID finishes the command without leaving it pending.
        /// </summary>
        private bool TeleportMenuCommand(IList<string> parameters)
        {
            // Set state
            if (_waitingForTeleportMenuToClose)
            {
                _waitingForTeleportMenuToClose = false;
                return true;
            }

            // Parse parameters
            var teleporterId = 0;
            if (!int.TryParse(parameters[0], out teleporterId))
            {
                Logging.LogWarning("Invalid teleporter ID value provided for teleport menu command!  Value provided: " + parameters[0]);
                return true;
            }
            _waitingForTeleportMenuToClose = true;

            // Trigger teleport menu
            GameTemp.QueuedTeleportMenu = new QueuedTeleportMenu
            {
                TeleporterId = teleporterId
            };

            return false;
        }

        private bool DisableActionsCommand()
        {
            MainData.PlayerData.ActionsDisabled = true;
            return true;
        }

        private bool EnableActionsCommand()
        {
            MainData.PlayerData.ActionsDisabled = false;
            return true;
        }

        /// <summary>
        /// Any first argument that starts with "disable", after trimming and lowercasing, disables
        /// the map, for example "disabled". Any other argument, or no argument, enables it.
        /// </summary>
        private bool ToggleMapCommand(IList<string> parameters)
        {
            bool disableMap = false;

            if (parameters.Count > 0)
            {
                string action = parameters[0].Trim().ToLower(PlayerSettings.CultureInfo);

                if (action.StartsWith("disable"))
                {
                    disableMap = true;
                }
            }

            MainData.PlayerData.MapDisabled = disableMap;

            return true;
        }

        /// <summary>
        /// The opacity must parse as an integer or the command stops with a warning. A value from 0
        /// to 100 is passed on, and any value outside that range, such as -1, is passed as null.
        /// The optional tint has its quotes removed and defaults to an empty string.
        /// </summary>
        private bool ChangeShadowLayerCommand(IList<string> parameters)
        {
            // Parse layer opacity from parameters
            int layerOpacity = 0;
            if (!int.TryParse(parameters[0], out layerOpacity))
            {
                Logging.LogWarning("Invalid opacity value provided for change shadow layer command!  Value provided: " + parameters[0]);
                return true;
            }

            // Parse layer tint from parameters
            string layerTint = "";
            if (parameters.Count > 1)
            {
                layerTint = parameters[1].Replace("\"", "");
            }

            // Trigger layer change
            SceneMap.Instance.Spriteset.MapLightingLayers.SetShadowLayer(
                _screen, layerTint, layerOpacity >= 0 && layerOpacity <= 100 ? layerOpacity : (int?)null);

            return true;
        }

        /// <summary>
        /// Works like ChangeShadowLayerCommand but sets the light layer. Opacity outside 0 to 100
        /// is again passed as null.
        /// </summary>
        private bool ChangeLightLayerCommand(IList<string> parameters)
        {
            // Parse layer opacity from parameters
            int layerOpacity = 0;
            if (!int.TryParse(parameters[0], out layerOpacity))
            {
                Logging.LogWarning("Invalid opacity value provided for change light layer command!  Value provided: " + parameters[0]);
                return true;
            }

            // Parse layer tint from parameters
            string layerTint = "";
            if (parameters.Count > 1)
            {
                layerTint = parameters[1].Replace("\"", "");
            }

            // Trigger layer change
            SceneMap.Instance.Spriteset.MapLightingLayers.SetLightLayer(
                _screen, layerTint, layerOpacity >= 0 && layerOpacity <= 100 ? layerOpacity : (int?)null);

            return true;
        }

        /// <summary>
        /// The parsed integer is cast directly to the Tutorials enum and shown on the map.
        /// </summary>
        private bool ShowTutorialCommand(IList<string> parameters)
        {
            // Parse tutorial from parameters
            int tutorial = 0;
            if (!int.TryParse(parameters[0], out tutorial))
            {
                Logging.LogWarning("Invalid tutorial value provided for change show tutorial command!  Value provided: " + parameters[0]);
                return true;
            }

            GameMap.Instance.ShowTutorial((Tutorials)tutorial);

            return true;
        }

        /// <summary>
        /// While the flag is set, this returns false for as long as the spec class selection scene
        /// is current, and returns true after that scene has closed. This keeps the event paused
        /// while the player is choosing.
        /// </summary>
        private bool SpecSpecClassSelectionCommand(IList<string> parameters)
        {
            // Set state
            if (_waitingForSpecClassSelectionToClose)
            {
                if (GameScene.CurrentSceneType == GameSceneType.SpecClassSelection)
                {
                    return false;
                }

                _waitingForSpecClassSelectionToClose = false;
                return true;
            }

            // Parse character from parameters
            var characterName = parameters[0].ToLower(PlayerSettings.CultureInfo).Trim();
            var character = MainData.PlayerData.Party.FirstOrDefault(
                x => x.Name.ToLower(PlayerSettings.CultureInfo).StartsWith(characterName));
            
            if (character == null)
            {
                Logging.LogWarning("Invalid character name provided for spec class command. Value provided: " + parameters[0]);
                return true;
            }

            // Trigger menu
            GameTemp.QueuedSpecClassSelectionMenu = new QueuedSpecClassSelectionMenu { Actor = character };
            _waitingForSpecClassSelectionToClose = true;
            return false;
        }

        /// <summary>
        /// Heals player party members only during a battle scene. Outside a battle it does nothing
        /// and still finishes.
        /// </summary>
        private bool HealAllBattlePlayersToFull()
        {
            // Heal any player party members in the battle scene
            if (GameScene.CurrentSceneType == GameSceneType.Battle)
            {
                BattleScene.Instance.HealAllPlayersToFull();
            }

            return true;
        }

        private bool Autosave()
        {
            SceneMap.Instance.Autosave(null, true);
            return true;
        }

        /// <summary>
        /// If the ID does not parse, TryParse leaves 0 and event 0 is looked up. The event is
        /// searched on the battle map during a battle and on the game map otherwise, and it is
        /// hidden only if found.
        /// </summary>
        private bool HideEvent(IList<string> parameters)
        {
            var eventId = 0;
            int.TryParse(parameters[0], out eventId);

            // Find event and make invisible
            var gameEvent = GameScene.CurrentSceneType == GameSceneType.Battle
                ? BattleScene.Instance.BattleMap.GetEvent(eventId)
                : GameMap.Instance.GetEvent(eventId);

            if (gameEvent != null)
            {
                gameEvent.Visible = false;
            }

            return true;
        }

        /// <summary>
        /// Changes the battle HUD only during a battle scene. In any other scene the command does
        /// nothing.
        /// </summary>
        private bool ShowBattleHud()
        {
            if (GameScene.CurrentSceneType == GameSceneType.Battle)
            {
                BattleScene.Instance.PlayerHudHidden = false;
            }
            return true;
        }

        private bool HideBattleHud()
        {
            if (GameScene.CurrentSceneType == GameSceneType.Battle)
            {
                BattleScene.Instance.PlayerHudHidden = true;
            }
            return true;
        }

        /// <summary>
        /// Writes the unlock into the config settings and saves them right away, so it is kept
        /// outside the current save data.
        /// </summary>
        private bool UnlockEpilogue()
        {
            CustomSettings.EpilogueUnlocked = true;
            CustomSettings.SaveCurrentConfigSettings();
            return true;
        }

        /// <summary>
        /// Fades out music and sounds, then starts a transition whose callback resets the player
        /// settings. The command returns false and is never reported as complete.
        /// </summary>
        private bool ReturnToTitleScreen()
        {
            AudioInterface.FadeMusic(1500, false);
            AudioInterface.FadeSounds(1500);

            TransitionManager.Transition(
                () => PlayerSettings.Reset(true, true), 0, 0, 0.01f);

            return false;
        }

        /// <summary>
        /// Puts the player data into epilogue mode. It replaces the quest list with an empty array
        /// and turns off the map, crafting, skills, status, items, flying and wading.
        /// </summary>
        private bool DisableMenuOptionsForEpilogue()
        {
            MainData.PlayerData.Quests = new QuestStatus[0];
            MainData.PlayerData.MapDisabled = true;
            MainData.PlayerData.CraftingDisabled = true;
            MainData.PlayerData.SkillsDisabled = true;
            MainData.PlayerData.StatusDisabled = true;
            MainData.PlayerData.ItemsDisabled = true;
            MainData.PlayerData.FlyingDisabled = true;
            MainData.PlayerData.WadingDisabled = true;
            MainData.PlayerData.IsEpilogue = true;
            return true;
        }

        public bool DisableAutosave()
        {
            MainData.PlayerData.AutosaveDisabled = true;
            return true;
        }

        public bool EnableAutosave()
        {
            MainData.PlayerData.AutosaveDisabled = false;
            return true;
        }

        /// <summary>
        /// Ends the battle only when a battle scene instance exists. Otherwise the command simply
        /// finishes.
        /// </summary>
        public bool EndBattle()
        {
            if (BattleScene.Instance != null)
            {
                BattleScene.Instance.EndBattleAndReturnToMap();
            }
            
            return true;
        }

        public bool VampireTranslator()
        {
            GameScene.TransitionToScene(new VampireProphecyViewer(), 0.15f, false);

            return true;
        }

        /// <summary>
        /// Adds a cave dust particle system at the sender's position, keyed by the sender's ID. The
        /// prefab name comes from which command was used, and a null sender skips the effect.
        /// </summary>
        private bool CaveDust(GameEvent sender, IList<string> parameters, string prefabName)
        {
            if (sender == null)
            {
                return true;
            }

            _screen.AddCaveDustParticleSystem(sender.Id, sender.X, sender.Y, prefabName);

            return true;
        }

        /// <summary>
        /// Passes the first argument, with its quotes removed, to the screen as the name of the
        /// weather effect.
        /// </summary>
        private bool Weather(IList<string> parameters)
        {
            if (parameters.Count == 0)
            {
                Logging.LogWarning("No weather prefab name provided for /weather command!");
                return true;
            }

            _screen.SetWeatherEffect(parameters[0].Replace("\"", ""));

            return true;
        }

        /// <summary>
        /// The first argument names a credits page, or "clear" (case-sensitive) to fade out the
        /// current page. An optional second argument sets the duration; for example, "/credits
        /// clear 1.5" fades out over 1.5.
        /// </summary>
        private bool Credits(IList<string> parameters)
        {
            if (parameters.Count > 1)
            {
                double time = 0;
                if (double.TryParse(parameters[1], out time))
                {
                    if (parameters[0] == "clear")
                    {
                        GameMap.Instance.CreditsPageManager.FadeOutPage((float) time);
                    }
                    else
                    {
                        GameMap.Instance.CreditsPageManager.ShowCreditsPage(parameters[0], (float) time);
                    }

                    return true;
                }

                // A duration that does not parse is logged, and the command falls through to the
                // defaults below instead of stopping.
                Logging.LogWarning(
                    "Unable to parse duration for credits page display time.  Value provided: " + parameters[1]);
            }

            // Without a usable duration, clearing uses 2.75 and showing a page uses 3.
            if (parameters[0] == "clear")
            {
                GameMap.Instance.CreditsPageManager.FadeOutPage(2.75f);
            }
            else
            {
                GameMap.Instance.CreditsPageManager.ShowCreditsPage(parameters[0], 3);
            }

            return true;
        }

        /// <summary>
        /// Fades out every enemy that uses the boss death animation. ToList takes the matching
        /// enemies first, and then each is faded. Outside a battle scene there is no instance, so
        /// nothing happens.
        /// </summary>
        private bool FadeBoss(IList<string> parameters)
        {
            if (BattleScene.Instance == null)
            {
                return true;
            }

            BattleScene.Instance.Enemies
                .Where(x => x.UseBossDeathAnimation)
                .ToList()
                .ForEach(x => x.FadeOut());

            return true;
        }

        /// <summary>
        /// Locks crawling for the game player until /unlockcrawling clears the flag.
        /// </summary>
        private bool LockCrawling(IList<string> parameters)
        {
            MainData.GamePlayer.IsCrawlingLocked = true;
            return true;
        }

        private bool UnlockCrawling(IList<string> parameters)
        {
            MainData.GamePlayer.IsCrawlingLocked = false;
            return true;
        }
    }
}
