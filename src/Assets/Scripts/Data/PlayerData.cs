/*
 * Holds the player's saved game state (gold, inventory, known recipes, quests, the party roster,
 * relic flags and flags that turn off parts of the game) and the operations that change it. Array
 * fields are never edited in place when they grow or shrink: the result of each Add or Remove call
 * is assigned back to the field. PrepareSave turns the live actors into PartySaveData and
 * PartyMembers, and LoadFromSave rebuilds actors from them, drops item and recipe IDs the Database
 * no longer knows, and recomputes relic flags and quest switches from the loaded inventory.
 * AddItem and RemoveItem both end in UpdateQuestItems and UpdateRelics, so game switches and
 * variables follow inventory counts. RemoveInventory and RestoreInventory work as a pair through
 * TemporarilyRemovedItems and StashedEquipment.
 */
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Data.Items;
using Assets.Scripts.Data.Quests;
using Assets.Scripts.Data.Save;
using Assets.Scripts.Game;
using Assets.Scripts.Models;
using Assets.Scripts.Utilities;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Data
{
    /// <summary>
    /// PartySaveData and PartyMembers are the fields that hold party state in a save. AllActors and
    /// Party are rebuilt from them by LoadFromSave after PrepareSave has filled them.
    /// </summary>
    [Serializable]
    public class PlayerData
    {
        public ElvenArtifactStatus ElvenArtifactStatus;

        public bool ExpertModeAchievementIneligible;
        /// <summary>
        /// The cost starts at 100 and IncreaseStatResetCost triples it, giving 100, 300, 900 and so
        /// on. LoadFromSave treats a stored 0 as unset and puts it back to 100.
        /// </summary>
        private const int STARTING_STAT_RESET_COST = 100;
        public int StatResetCost;
        public int Gold;
        /// <summary>
        /// These four flags are set by AddItem for item IDs 1171 to 1174. On load, LoadFromSave
        /// uses them to add back every medicine recipe of each learned tier.
        /// </summary>
        public bool LearnedTier1Potions;
        public bool LearnedTier2Potions;
        public bool LearnedTier3Potions;
        public bool LearnedTier4Potions;
        public int DiveCount;
        public Tutorials[] TutorialsViewed;
        public InventoryItem[] Items;
        public InventoryItem[] TemporarilyRemovedItems;
        /// <summary>
        /// There is one slot per actor, at index ActorId - 1. A null slot means nothing is stashed
        /// for that actor. While any slot is non-null, CraftingDisabled is true.
        /// </summary>
        public StashedEquipment[] StashedEquipment;
        public QuestStatus[] Quests;
        /// <summary>
        /// Holds recipe IDs that match Database.CraftingRecipes Id values. AddCraftingRecipe keeps
        /// each ID at most once.
        /// </summary>
        public int[] CraftingRecipes;
        public int[] ScoutedEnemies;
        /// <summary>
        /// Item IDs are added the first time AddItem accepts them. RemoveItem never takes them out,
        /// so an item stays discovered after the player has used it up.
        /// </summary>
        public int[] DiscoveredItems;
        public string Chapter;
        /// <summary>
        /// Written by PrepareSave from AllActors, in the same order, and read back by LoadFromSave.
        /// </summary>
        public GameActorSaveData[] PartySaveData;
        /// <summary>
        /// Holds the ActorId of each party member. On load these IDs pick which rebuilt actors go
        /// back into Party.
        /// </summary>
        public int[] PartyMembers;
        public DifficultyMode DifficultyMode;
        /// <summary>
        /// Of these flags, the code here writes only CraftingDisabled, which follows the
        /// StashedEquipment slots.
        /// </summary>
        public bool MapDisabled;
        public bool CraftingDisabled;
        public bool SkillsDisabled;
        public bool StatusDisabled;
        public bool ItemsDisabled;
        public bool CrawlingDisabled;
        public bool SwimmingDisabled;
        public bool WadingDisabled;
        public bool ActionsDisabled;
        public bool FlyingDisabled;
        public bool AutosaveDisabled;
        public bool IsEpilogue;
        public double UltBarChargePercentage;

        /// <summary>
        /// Amount of experience needed for all the actors for them to use an upgrade stone to level up.
        /// </summary>
        public int ExperienceForUpgradeStone
        {
            // Takes a quarter of the experience span of the highest-level party member's current
            // level. For example, NextLevelExperience 1000 and CurrentLevelStartExperience 600
            // give (1000 - 600) * .25 = 100. With an empty party it returns 0. When several
            // members share the top level, the stable sort makes Last pick the one that comes last
            // in Party.
            get
            {
                if (Party.Length == 0)
                {
                    return 0;
                }

                var maxLevelActor = Party.OrderBy(x => x.Level).Last();
                return (int)((maxLevelActor.NextLevelExperience - maxLevelActor.CurrentLevelStartExperience) * .25f);
            }
        }

        /// <summary>
        /// List of all the character actors.
        /// </summary>
        public GameActor[] AllActors { get; set; }

        /// <summary>
        /// List of characters that are currently in the party.
        /// </summary>
        public GameActor[] Party { get; set; }

        public bool HasRelicTalon { get; set; }
        public bool HasRelicArrowhead { get; set; }
        public bool HasRelicScale { get; set; }
        public bool HasRelicScroll { get; set; }
        public bool HasRelicQuill { get; set; }
        public bool HasRelicTablet { get; set; }
        public bool HasRelicCodex { get; set; }
        public bool HasRelicCake { get; set; }
        public bool HasRelicBread { get; set; }
        public bool HasRelicCompass
        {
            // This flag has no field of its own: it reads and writes the UnlockBlueAstralGate game
            // switch. Setting the compass relic therefore changes that switch, and the switch
            // changing changes this flag.
            get { return MainData.GetSwitch((short)MainData.SwitchId.UnlockBlueAstralGate); }
            set { MainData.SetSwitch((short)MainData.SwitchId.UnlockBlueAstralGate, value); }
        }
        public bool HasRelicDoll { get; set; }
        public bool HasRelicHorn { get; set; }
        public bool HasRelicGoblet { get; set; }
        public bool HasRelicCharm { get; set; }
        public bool HasRelicNecklace { get; set; }
        public bool HasRelicPendant { get; set; }
        public bool HasRelicLocket { get; set; }
        public bool HasRelicMedallion { get; set; }
        public bool HasRelicSword { get; set; }
        public bool HasRelicBerries { get; set; }


        public bool HasEtherealApple { get; set; }


        public GameMap GameMap { get; set; }
        public GameScreen Screen { get; set; }

        /// <summary>
        /// GameScreen.Instance and GameMap.Instance must already exist. AddActor, AddItem and the
        /// inventory methods use them with no null check. LoadFromSave replaces both references
        /// later.
        /// </summary>
        public PlayerData()
        {
            Screen = GameScreen.Instance;
            GameMap = GameMap.Instance;
            Reset();
        }

        /// <summary>
        /// Reset all values to be used when starting a new game.
        /// </summary>
        public void Reset()
        {
            // Only the fields listed here are reset. DiveCount, PartyMembers, the tier flags, the
            // disable flags and the relic properties keep whatever values they had.
            Gold = 0;
            // Chapter is stored as a string, and a new game starts at "0".
            Chapter = "0";
            StatResetCost = STARTING_STAT_RESET_COST;
            ElvenArtifactStatus = ElvenArtifactStatus.None;
            Items = new InventoryItem[0];
            TemporarilyRemovedItems = new InventoryItem[0];
            Quests = new QuestStatus[0];
            CraftingRecipes = new int[0];
            PartySaveData = new GameActorSaveData[0];
            AllActors = new GameActor[0];
            ScoutedEnemies = new int[0];
            DiscoveredItems = new int[0];
            StashedEquipment = new StashedEquipment[0];
            TutorialsViewed = new Tutorials[0];
            Party = new GameActor[0];
        }

        public void PrepareSave()
        {
            // Must run before serialization. Actors that are only in AllActors and not in the
            // party are saved too, so their progress survives.
            PartySaveData = AllActors.Select(x => x.GetSaveData()).ToArray();
            PartyMembers = Party.Select(x => x.ActorId).ToArray();
        }

        public void LoadFromSave(GameScreen screen, GameMap gameMap)
        {
            // The screen and map are set before the early return, so they are updated even when
            // there is no party data.
            Screen = screen;
            GameMap = gameMap;
            // A null PartySaveData skips everything else: actors, item clean-up, recipe clean-up
            // and discovered-item backfill.
            if (PartySaveData == null)
            {
                return;
            }

            if (StatResetCost == 0)
            {
                StatResetCost = STARTING_STAT_RESET_COST;
            }
            AllActors = new GameActor[PartySaveData.Length];
            for (var i = 0; i < AllActors.Length; i++)
            {
                AllActors[i] = new GameActor(PartySaveData[i]);
            }
            // Party keeps the order of AllActors, not the order of PartyMembers.
            Party = AllActors.Where(x => PartyMembers.Contains(x.ActorId)).ToArray();

            // Unknown IDs are collected first and removed after the loop, so Items is not replaced
            // while it is being indexed.
            var itemsToRemove = new List<InventoryItem>();
            for (var i = 0; i < Items.Length; i++)
            {
                if (Items[i] == null)
                {
                    continue;
                }

                // Only item IDs that still exist in the Database are kept. Three retired IDs are
                // mapped to the items that replace them before the flags are derived.
                if (Database.Items.FirstOrDefault(x => x.Id == Items[i].ItemId) != null)
                {
                    if (Items[i].ItemId == (int)ItemIdentifier.WeatheredRuststone)
                    {
                        Items[i].ItemId = (int)ItemIdentifier.SageWhetstone;
                    }
                    else if (Items[i].ItemId == (int)ItemIdentifier.RustyHardening)
                    {
                        Items[i].ItemId = (int)ItemIdentifier.QuakeStudBracelet;
                    }
                    else if (Items[i].ItemId == (int)ItemIdentifier.Bread)
                    {
                        Items[i].ItemId = (int)ItemIdentifier.RelicBread;
                    }

                    // Relic flags and quest switches are derived again from the loaded stacks, so
                    // they match the inventory and not whatever was last set.
                    UpdateRelics(Items[i].ItemId);
                    UpdateQuestItems(Items[i].ItemId);
                }
                else
                {
                    itemsToRemove.Add(Items[i]);
                }
            }
            for (var i = 0; i < itemsToRemove.Count; i++)
            {
                Items = Items.Remove(itemsToRemove[i]);
            }

            // Recipe IDs with no Database entry are collected here. CraftingRecipes is then
            // filtered so that it keeps only IDs the Database knows.
            var recipesToRemove = new List<int>();
            for (var i = 0; i < CraftingRecipes.Length; i++)
            {
                if (Database.CraftingRecipes.FirstOrDefault(x => x.Id == CraftingRecipes[i]) == null)
                {
                    recipesToRemove.Add(CraftingRecipes[i]);
                }
            }
            for (var i = 0; i < recipesToRemove.Count; i++)
            {
                CraftingRecipes = CraftingRecipes.Where(x => !recipesToRemove.Contains(x)).ToArray();
            }

            // For each learned tier from 1 to 4, any medicine recipe of that tier that is not yet
            // known is appended. This step skips AddCraftingRecipe, so no achievement check and no
            // notifications happen.
            for (var tier = 1; tier < 5; tier++)
            {
                if ((tier == 1 && !LearnedTier1Potions) || (tier == 2 && !LearnedTier2Potions) || (tier == 3 && !LearnedTier3Potions) || (tier == 4 && !LearnedTier4Potions))
                {
                    continue;
                }

                var recipes = Database.CraftingRecipes.Where(x => x.Tier == tier && x.ItemType == ItemType.Medicine).ToList();
                for (var i = 0; i < recipes.Count; i++)
                {
                    if (!CraftingRecipes.Any(x => x == recipes[i].Id))
                    {
                        CraftingRecipes = CraftingRecipes.Add(recipes[i].Id);
                    }
                }
            }

            // Add discovered items for old save files
            if (DiscoveredItems.Length == 0)
            {
                // Only items held at load time can be marked as discovered, because earlier
                // pickups leave no record.
                for (var i = 0; i < Items.Length; i++)
                {
                    if (Items[i] != null && !DiscoveredItems.Contains(Items[i].ItemId))
                    {
                        DiscoveredItems = DiscoveredItems.Add(Items[i].ItemId);
                    }
                }
            }
        }

        public void AddScoutedEnemy(int enemyId)
        {
            // Keeps ScoutedEnemies free of duplicates, so a repeat scout does nothing.
            if (ScoutedEnemies.Contains(enemyId))
            {
                return;
            }

            ScoutedEnemies = ScoutedEnemies.Add(enemyId);
        }

        public void AddActor(int actorId)
        {
            // An actor already in AllActors is reused, so it keeps its level and equipment. Only
            // an ID that has never been seen creates a new GameActor.
            GameActor actor = AllActors.FirstOrDefault(x => x.ActorId == actorId);
            if (actor == null)
            {
                actor = new GameActor(actorId);
                AllActors = AllActors.Add(actor);
            }
            else if (Party.Contains(actor))
            {
                return;
            }

            Party = Party.Add(actor);
            // Tells the map to evaluate event conditions again, since some of them may depend on
            // who is in the party.
            GameMap.RecheckEventTriggers = true;
        }

        /// <summary>
        /// The actor leaves Party but stays in AllActors, so its data is still saved and AddActor
        /// can bring it back unchanged.
        /// </summary>
        public void RemoveActor(int actorId)
        {
            GameActor actor = AllActors.FirstOrDefault(x => x.ActorId == actorId);
            if (actor == null || !AllActors.Contains(actor))
            {
                return;
            }

            Party = Party.Remove(actor);
            GameMap.RecheckEventTriggers = true;
        }

        public bool IsActorInParty(int actorId)
        {
            for (var i = 0; i < Party.Length; i++)
            {
                if (Party[i].ActorId == actorId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Never returns null. An unknown ID creates a new actor, appends it to AllActors and
        /// returns it, without adding it to Party.
        /// </summary>
        public GameActor GetActor(int actorId)
        {
            for (var i = 0; i < AllActors.Length; i++)
            {
                if (AllActors[i].ActorId == actorId)
                {
                    return AllActors[i];
                }
            }

            AllActors = AllActors.Add(new GameActor(actorId));
            return AllActors[AllActors.Length - 1];
        }

        /// <summary>
        /// Add crafting recipe to list of recipes that can be crafted anytime during the rest of the game.
        /// </summary>
        /// <returns>Returns true if recipe was added, returns false if it was already known.</returns>
        public bool AddCraftingRecipe(int id)
        {
            // When the ID is already known, the method returns false before the enchantment count
            // runs.
            var knowsRecipe = false;
            for (var i = 0; i < CraftingRecipes.Length; i++)
            {
                if (CraftingRecipes[i] == id)
                {
                    knowsRecipe = true;
                    break;
                }
            }
            if (knowsRecipe)
            {
                return false;
            }

            CraftingRecipes = CraftingRecipes.Add(id);

            // Counts known recipes that are linked to an enchantment (an Enchantment value other
            // than 0). Each known ID is matched against the first non-null Database recipe with
            // that Id.
            var enchantmentCount = 0;
            for (var i = 0; i < CraftingRecipes.Length; i++)
            {
                for (var j = 0; j < Database.CraftingRecipes.Length; j++)
                {
                    if (Database.CraftingRecipes[j] != null && Database.CraftingRecipes[j].Id == CraftingRecipes[i])
                    {
                        if ((int)Database.CraftingRecipes[j].Enchantment != 0)
                        {
                            enchantmentCount++;
                        }
                        break;
                    }
                }
            }

            var totalNumberOfEnchantments = 33;
            // The count is checked on every new recipe. The achievement unlocks once 33 or more
            // enchantment recipes are known.
            if (enchantmentCount >= totalNumberOfEnchantments)
            {
                AchievementHandler.UnlockAchievement(Achievements.AcquireEveryEnchantment);
            }

            return true;
        }

        /// <summary>
        /// Update relic flags and achievements depending on if player has the relics or not.
        /// </summary>
        private void UpdateRelics(int itemId)
        {
            // The flag is set from the current stack count, so it becomes false again when the
            // last copy is removed. IDs that are not relics match no case and leave every flag
            // unchanged.
            var hasRelic = TotalOfItem(itemId) > 0;
            switch (itemId)
            {
                case (int)ItemIdentifier.Talon:
                    HasRelicTalon = hasRelic;
                    break;
                case (int)ItemIdentifier.Arrowhead:
                    HasRelicArrowhead = hasRelic;
                    break;
                case (int)ItemIdentifier.Scale:
                    HasRelicScale = hasRelic;
                    break;
                case (int)ItemIdentifier.Scroll:
                    HasRelicScroll = hasRelic;
                    break;
                case (int)ItemIdentifier.Quill:
                    HasRelicQuill = hasRelic;
                    break;
                case (int)ItemIdentifier.Tablet:
                    HasRelicTablet = hasRelic;
                    break;
                case (int)ItemIdentifier.Codex:
                    HasRelicCodex = hasRelic;
                    break;
                case (int)ItemIdentifier.Cake:
                    HasRelicCake = hasRelic;
                    break;
                case (int)ItemIdentifier.RelicBread:
                    HasRelicBread = hasRelic;
                    break;
                case (int)ItemIdentifier.Compass:
                    HasRelicCompass = hasRelic;
                    break;
                case (int)ItemIdentifier.Doll:
                    HasRelicDoll = hasRelic;
                    break;
                case (int)ItemIdentifier.Horn:
                    HasRelicHorn = hasRelic;
                    break;
                case (int)ItemIdentifier.Goblet:
                    HasRelicGoblet = hasRelic;
                    break;
                case (int)ItemIdentifier.Charm:
                    HasRelicCharm = hasRelic;
                    break;
                case (int)ItemIdentifier.Necklace:
                    HasRelicNecklace = hasRelic;
                    break;
                case (int)ItemIdentifier.Pendant:
                    HasRelicPendant = hasRelic;
                    break;
                case (int)ItemIdentifier.Locket:
                    HasRelicLocket = hasRelic;
                    break;
                case (int)ItemIdentifier.Medallion:
                    HasRelicMedallion = hasRelic;
                    break;
                case (int)ItemIdentifier.Sword:
                    HasRelicSword = hasRelic;
                    break;
                case (int)ItemIdentifier.Berries:
                    HasRelicBerries = hasRelic;
                    break;
                case (int)ItemIdentifier.Apple:
                    HasEtherealApple = hasRelic;
                    break;
            }

            // Checks 19 relic flags. Berries and the Ethereal Apple are not part of this
            // condition.
            if (HasRelicTalon && HasRelicArrowhead && HasRelicScale && HasRelicScroll && HasRelicQuill && HasRelicTablet && HasRelicCodex && HasRelicCake && HasRelicBread && HasRelicCompass && HasRelicDoll && HasRelicHorn && HasRelicGoblet && HasRelicCharm && HasRelicNecklace && HasRelicPendant && HasRelicLocket && HasRelicMedallion && HasRelicSword)
            {
                AchievementHandler.UnlockAchievement(Achievements.FindAllRelics);
            }

            // Runs for any call with the Sword's ID, whatever the count, so adding, removing or
            // loading that item all reach this unlock.
            if (itemId == (int)ItemIdentifier.Sword)
            {
                AchievementHandler.UnlockAchievement(Achievements.CollectAllBounties);
            }
        }

        /// <summary>
        /// Update switches based on getting quest items.
        /// </summary>
        private void UpdateQuestItems(int itemId)
        {
            // Switches store whether the item is held, and variables store the exact count. For
            // example, holding 3 seals sets ArtificerSeals to 3.
            var totalOfItem = TotalOfItem(itemId);
            if (itemId == (int)ItemIdentifier.DisentegrationAmulet)
            {
                MainData.SetSwitch((short)MainData.SwitchId.DisintegrationAmulet, totalOfItem > 0);
            }
            else if (itemId == (int)ItemIdentifier.GargoyleKey)
            {
                MainData.SetSwitch((short)MainData.SwitchId.GargoyleKey, totalOfItem > 0);
            }
            else if (itemId == (int)ItemIdentifier.Tobaccowad)
            {
                MainData.SetVariable((short)MainData.VariableId.TobaccowadCanisters, totalOfItem);
            }
            else if (itemId == (int)ItemIdentifier.Journal)
            {
                MainData.SetVariable((short)MainData.VariableId.JournalChapters, totalOfItem);
            }
            else if (itemId == (int)ItemIdentifier.Seal)
            {
                MainData.SetVariable((short)MainData.VariableId.ArtificerSeals, totalOfItem);
            }
            else if (itemId == (int)ItemIdentifier.Kanitos15)
            {
                // This switch is only ever set to true here. Removing the item does not clear it.
                MainData.SetSwitch((short)MainData.SwitchId.Kanitos15ObtainedEasterEgg, true);
            }
        }

        public void AddExperience(int amount)
        {
            // Every party member gets the full amount; it is not split between them.
            Screen.AddCornerNotification("+{0} Experience", true, amount.ToString());
            foreach (GameActor actor in Party)
            {
                actor.AddExperience(amount, false);
            }
        }

        /// <summary>
        /// Check if an upgrade stone will actually give some experience if used.
        /// </summary>
        public bool ItemIsUnneededUpgradeStone([NotNull] int itemId)
        {
            // A class stone counts as unneeded when the stones held are at least the first
            // matching party member's skills that are neither ultimate nor upgraded. For example,
            // 3 such skills and 3 stones give 3 - 3 = 0 <= 0, which is true. Without a member of
            // that class, or for any other item, it returns false.
            if (itemId == (int)ItemIdentifier.UpgradeStoneArcher)
            {
                GameActor archer = Party.FirstOrDefault(x => x.BaseClass == CharacterBaseClass.Archer);
                if (archer == null)
                {
                    return false;
                }

                // The count comes from the MainData.PlayerData instance, not from this object.
                return archer.Skills.Count(x => !x.IsUltimate && !x.Upgraded) - MainData.PlayerData.TotalOfItem(itemId) <= 0;
            }
            else if (itemId == (int)ItemIdentifier.UpgradeStoneWarrior)
            {
                GameActor warrior = Party.FirstOrDefault(x => x.BaseClass == CharacterBaseClass.Warrior);
                if (warrior == null)
                {
                    return false;
                }

                return warrior.Skills.Count(x => !x.IsUltimate && !x.Upgraded) - MainData.PlayerData.TotalOfItem(itemId) <= 0;
            }
            else if (itemId == (int)ItemIdentifier.UpgradeStoneBard)
            {
                GameActor bard = Party.FirstOrDefault(x => x.BaseClass == CharacterBaseClass.Bard);
                if (bard == null)
                {
                    return false;
                }

                return bard.Skills.Count(x => !x.IsUltimate && !x.Upgraded) - MainData.PlayerData.TotalOfItem(itemId) <= 0;
            }
            else if (itemId == (int)ItemIdentifier.UpgradeStoneMage)
            {
                GameActor mage = Party.FirstOrDefault(x => x.BaseClass == CharacterBaseClass.Mage);
                if (mage == null)
                {
                    return false;
                }

                return mage.Skills.Count(x => !x.IsUltimate && !x.Upgraded) - MainData.PlayerData.TotalOfItem(itemId) <= 0;
            }

            return false;
        }

        /// <summary>
        /// Add a item to inventory.
        /// </summary>
        public bool AddItem(int itemId, int quantity, bool addToQuantityCarriedFirst = true, bool dontShowNewRecipeNotification = false)
        {
            // Item IDs 1175 to 1208 are recipe scrolls and never go into Items. The item ID minus
            // 1174 is matched to a recipe's Enchantment value; for example, 1180 looks for
            // Enchantment 6. The method returns true whether or not the recipe was new.
            if (itemId >= 1175 && itemId <= 1208)
            {
                CraftingRecipe recipe = Database.CraftingRecipes.FirstOrDefault(x => (int)x.Enchantment == itemId - 1174);
                AddCraftingRecipe(recipe.Id);
                GameMap.ShowTutorial(Tutorials.Enchantments);
                return true;
            }

            // Item IDs 1171 to 1174 teach potion tiers: the tier is the ID minus 1170, so 1172
            // gives tier 2. These IDs do not go into the inventory either.
            if (itemId is 1171 or 1172 or 1173 or 1174)
            {
                int tier = itemId - 1170;
                if (tier == 1)
                {
                    LearnedTier1Potions = true;
                }
                else if (tier == 2)
                {
                    LearnedTier2Potions = true;
                }
                else if (tier == 3)
                {
                    LearnedTier3Potions = true;
                }
                else if (tier == 4)
                {
                    LearnedTier4Potions = true;
                }

                // Add recipes for all potions that can be crafted at that level
                List<CraftingRecipe> recipesToAdd = Database.CraftingRecipes.Where(x => x.ItemType == ItemType.Medicine && x.Tier == tier).ToList();
                for (int i = 0; i < recipesToAdd.Count; i++)
                {
                    // Check if player actually learned this recipe
                    if (AddCraftingRecipe(recipesToAdd[i].Id))
                    {
                        // The crafted item's name is looked up only for the notification, and the
                        // notification appears only for recipes that were actually new.
                        EquippableItem item = Database.Items.FirstOrDefault(x => x.Id == recipesToAdd[i].ItemId);
                        if (!dontShowNewRecipeNotification)
                        {
                            Screen.AddCornerNotification("Learned Recipe:  {0}", true, item.Name);
                        }
                    }
                }
                return true;
            }

            // The Database check comes before the quantity check. The discovery, tutorial and
            // event steps below run only for IDs that pass both checks.
            EquippableItem addedItem = Database.Items.FirstOrDefault(x => x.Id == itemId);
            if (addedItem == null)
            {
                Logging.LogWarning("Cannot add item with ID of " + itemId + " because it does not exist");
                return false;
            }
            if (quantity < 0)
            {
                Logging.LogWarning("Incorrect usage of AddItem method in PlayerData class.  Quantity parameter cannot be negative!  Use RemoveItem instead.");
                return false;
            }

            var alreadyDiscovered = false;
            for (var i = 0; i < DiscoveredItems.Length; i++)
            {
                if (DiscoveredItems[i] == itemId)
                {
                    alreadyDiscovered = true;
                    break;
                }
            }
            if (!alreadyDiscovered)
            {
                DiscoveredItems = DiscoveredItems.Add(itemId);
            }

            // The tutorial call is made on every pickup of these items. Whether it shows more than
            // once is decided inside GameMap.ShowTutorial.
            if (itemId == (int)ItemIdentifier.UpgradeStoneArcher
                || itemId == (int)ItemIdentifier.UpgradeStoneWarrior
                || itemId == (int)ItemIdentifier.UpgradeStoneBard
                || itemId == (int)ItemIdentifier.UpgradeStoneMage
                || itemId == (int)ItemIdentifier.UpgradeStoneArcane)
            {
                GameMap.ShowTutorial(Tutorials.UpgradeStones);
            }

            if (addedItem.ItemType == ItemType.Relic)
            {
                GameMap.ShowTutorial(Tutorials.Relics);
            }

            GameMap.RecheckEventTriggers = true;

            InventoryItem item2 = null;
            // Stacks are merged, so each item ID has one entry in Items when it is added through
            // this method.
            for (var i = 0; i < Items.Length; i++)
            {
                if (Items[i].ItemId == itemId)
                {
                    item2 = Items[i];
                    break;
                }
            }
            if (item2 == null)
            {
                item2 = new InventoryItem { ItemId = itemId };
                Items = Items.Add(item2);
            }

            item2.Quantity += quantity;
            // Stacks are capped at 99, and anything above the cap is lost. For example, 95 held
            // plus 10 added leaves 99.
            if (item2.Quantity > 99)
            {
                item2.Quantity = 99;
            }

            // If player gets 10 holy fragments and has not yet obtained the ethereal apple
            if (itemId == (int)ItemIdentifier.HolyFragment && item2.Quantity >= 10 && !HasEtherealApple)
            {
                // The nested call reaches UpdateRelics for the Apple, which sets HasEtherealApple.
                // Later fragment pickups therefore do not give the Apple again.
                AddItem((int)ItemIdentifier.Apple, 1);
            }

            UpdateQuestItems(itemId);
            UpdateRelics(itemId);

            return true;
        }

        /// <summary>
        /// Remove a item to inventory.
        /// </summary>
        public void RemoveItem(int itemId, int quantity)
        {
            // A negative quantity is rejected before any state changes, and event rechecks are not
            // triggered.
            if (quantity < 0)
            {
                Logging.LogWarning("Incorrect usage of RemoveItem method in PlayerData class.  Quantity parameter cannot be negative!  Use AddItem instead.");
                return;
            }

            GameMap.RecheckEventTriggers = true;
            // Only the first entry with the ID is reduced. Taking away as many as are held, or
            // more, removes the entry completely. An ID that is not held changes nothing here.
            for (var i = 0; i < Items.Length; i++)
            {
                if (Items[i].ItemId == itemId)
                {
                    Items[i].Quantity -= quantity;
                    if (Items[i].Quantity <= 0)
                    {
                        Items = Items.Remove(Items[i]);
                    }
                    break;
                }
            }

            // Switches and relic flags are updated even when the item was not held. The update
            // then writes the unchanged zero state.
            UpdateQuestItems(itemId);
            UpdateRelics(itemId);
        }

        public bool HasDiscoveredItem(int itemId)
        {
            for (var i = 0; i < DiscoveredItems.Length; i++)
            {
                if (DiscoveredItems[i] == itemId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the quantity of the first entry with the ID, or 0 when there is none. Because
        /// AddItem merges stacks, this is the full amount held.
        /// </summary>
        public int TotalOfItem(int itemId)
        {
            for (var i = 0; i < Items.Length; i++)
            {
                if (Items[i].ItemId == itemId)
                {
                    return Items[i].Quantity;
                }
            }

            return 0;
        }

        /// <summary>
        /// Counts party members, not slots. A member with the ID in two slots adds 1, and members
        /// outside the party are not counted.
        /// </summary>
        public int TotalOfItemEquipped(int itemId)
        {
            var total = 0;
            for (var i = 0; i < Party.Length; i++)
            {
                if (Party[i].Weapon != null && Party[i].Weapon.Id == itemId ||
                    Party[i].Shield != null && Party[i].Shield.Id == itemId ||
                    Party[i].Helmet != null && Party[i].Helmet.Id == itemId ||
                    Party[i].Armor != null && Party[i].Armor.Id == itemId ||
                    Party[i].Accessory != null && Party[i].Accessory.Id == itemId)
                {
                    total++;
                }
            }

            return total;
        }

        /// <summary>
        /// Removes all party members equipment and inventory items except accessories.  Use this when starting a new level.
        /// </summary>
        public void RemoveInventory(string specificActorName = "")
        {
            GameMap.RecheckEventTriggers = true;
            // Slots are created only when the array is empty. There is one slot per actor in
            // AllActors, indexed by ActorId - 1, so actor IDs are expected to run from 1 to
            // AllActors.Length.
            if (StashedEquipment == null || StashedEquipment.Length == 0)
            {
                StashedEquipment = new StashedEquipment[AllActors.Length];
            }

            // With a name, only that actor's equipment is stashed and the inventory is left alone.
            // The name must match one of four lowercase names mapped to actor IDs 4 to 1, and that
            // actor must be in the party; otherwise a warning is logged and nothing changes.
            if (!string.IsNullOrEmpty(specificActorName))
            {
                GameActor actor = null;
                specificActorName = specificActorName.ToLower(PlayerSettings.CultureInfo);
                if (specificActorName == "seri" && IsActorInParty(4))
                {
                    actor = GetActor(4);
                }
                else if (specificActorName == "doren" && IsActorInParty(3))
                {
                    actor = GetActor(3);
                }
                else if (specificActorName == "adrian" && IsActorInParty(2))
                {
                    actor = GetActor(2);
                }
                else if (specificActorName == "lita" && IsActorInParty(1))
                {
                    actor = GetActor(1);
                }
                else
                {
                    Logging.LogWarning("Unable to remove inventory items for " + specificActorName);
                    return;
                }

                StashActorEquipment(actor);
                return;
            }

            // Accessories and items that cannot be unequipped stay in Items, and everything else
            // moves to TemporarilyRemovedItems. IDs with no Database entry go into neither list,
            // so they are dropped.
            var newItems = new List<InventoryItem>();
            var newTemporarilyRemovedItems = new List<InventoryItem>();

            for (var i = 0; i < Items.Length; i++)
            {
                EquippableItem itemData = Database.Items.FirstOrDefault(x => x.Id == Items[i].ItemId);
                if (itemData == null)
                {
                    Logging.LogWarning("Could not stash item with ID " + Items[i].ItemId);
                    continue;
                }

                if (itemData.CannotBeUnequipped || itemData.ItemType == ItemType.Accessory)
                {
                    newItems.Add(Items[i]);
                }
                else
                {
                    newTemporarilyRemovedItems.Add(Items[i]);
                }
            }

            // This replaces any earlier TemporarilyRemovedItems, so calling this twice without a
            // restore loses the first set.
            TemporarilyRemovedItems = newTemporarilyRemovedItems.ToArray();
            Items = newItems.ToArray();
            // Equipment is stashed for every actor in AllActors, including actors who are not in
            // the party.
            for (var i = 0; i < AllActors.Length; i++)
            {
                if (AllActors[i] != null)
                {
                    StashActorEquipment(AllActors[i]);
                }
            }
        }

        private void StashActorEquipment(GameActor actor)
        {
            // Empty slots and slots holding items that cannot be unequipped are stored as ID 0.
            // All four slots are then set to null. The accessory slot is neither recorded nor
            // cleared.
            StashedEquipment[actor.ActorId - 1] = new StashedEquipment
            {
                ActorId = actor.ActorId,
                WeaponId = actor.Weapon == null || actor.Weapon.CannotBeUnequipped ? 0 : actor.Weapon.Id,
                ShieldId = actor.Shield == null || actor.Shield.CannotBeUnequipped ? 0 : actor.Shield.Id,
                HelmetId = actor.Helmet == null || actor.Helmet.CannotBeUnequipped ? 0 : actor.Helmet.Id,
                ArmorId = actor.Armor == null || actor.Armor.CannotBeUnequipped ? 0 : actor.Armor.Id
            };

            actor.Weapon = null;
            actor.Shield = null;
            actor.Helmet = null;
            actor.Armor = null;

            CraftingDisabled = StashedEquipment.Any(x => x != null);
        }

        private void UnstashActorEquipment(GameActor actor)
        {
            CraftingDisabled = StashedEquipment.Any(x => x != null);

            // Does nothing when the actor's ID falls outside the array or its slot is empty.
            if (actor.ActorId > StashedEquipment.Length || StashedEquipment[actor.ActorId - 1] == null)
            {
                return;
            }

            // Each slot is re-equipped from the stored ID unless the actor is wearing an item
            // there that cannot be unequipped.
            if (actor.Weapon == null || !actor.Weapon.CannotBeUnequipped)
            {
                actor.EquipItem(StashedEquipment[actor.ActorId - 1].WeaponId);
            }
            if (actor.Shield == null || !actor.Shield.CannotBeUnequipped)
            {
                actor.EquipItem(StashedEquipment[actor.ActorId - 1].ShieldId);
            }
            if (actor.Helmet == null || !actor.Helmet.CannotBeUnequipped)
            {
                actor.EquipItem(StashedEquipment[actor.ActorId - 1].HelmetId);
            }
            if (actor.Armor == null || !actor.Armor.CannotBeUnequipped)
            {
                actor.EquipItem(StashedEquipment[actor.ActorId - 1].ArmorId);
            }

            // The slot is cleared before CraftingDisabled is recomputed. Crafting turns back on
            // once the last stashed actor has been restored.
            StashedEquipment[actor.ActorId - 1] = null;

            CraftingDisabled = StashedEquipment.Any(x => x != null);
        }

        public void RestoreInventory(string specificActorName = "")
        {
            GameMap.RecheckEventTriggers = true;

            // The named path restores only that actor's equipment. TemporarilyRemovedItems stays
            // where it is until a restore call with no name.
            if (!string.IsNullOrEmpty(specificActorName))
            {
                GameActor actor = null;
                specificActorName = specificActorName.ToLower(PlayerSettings.CultureInfo);
                if (specificActorName == "seri" && IsActorInParty(4))
                {
                    actor = GetActor(4);
                }
                else if (specificActorName == "doren" && IsActorInParty(3))
                {
                    actor = GetActor(3);
                }
                else if (specificActorName == "adrian" && IsActorInParty(2))
                {
                    actor = GetActor(2);
                }
                else if (specificActorName == "lita" && IsActorInParty(1))
                {
                    actor = GetActor(1);
                }
                else
                {
                    Logging.LogWarning("Unable to restore inventory items for " + specificActorName);
                    return;
                }

                UnstashActorEquipment(actor);
                return;
            }

            if (TemporarilyRemovedItems != null)
            {
                for (var i = 0; i < TemporarilyRemovedItems.Length; i++)
                {
                    // The items go back through AddItem, so the 99 cap, discovery, tutorials,
                    // event rechecks and the relic and quest updates all apply again.
                    AddItem(TemporarilyRemovedItems[i].ItemId, TemporarilyRemovedItems[i].Quantity);
                }

                TemporarilyRemovedItems = new InventoryItem[0];
            }
            for (var i = 0; i < AllActors.Length; i++)
            {
                if (AllActors[i] != null && AllActors[i].ActorId <= StashedEquipment.Length && StashedEquipment[AllActors[i].ActorId - 1] != null)
                {
                    UnstashActorEquipment(AllActors[i]);
                }
            }

            // The array is emptied so that the next RemoveInventory creates fresh slots.
            StashedEquipment = new StashedEquipment[0];
        }

        public void AddQuest(QuestStatus quest)
        {
            // A quest whose QuestId is already present is ignored, even when it is a different
            // object.
            for (var i = 0; i < Quests.Length; i++)
            {
                if (Quests[i].QuestId == quest.QuestId)
                {
                    return;
                }
            }

            Quests = Quests.Add(quest);
        }

        /// <summary>
        /// Removal matches the given object, not its QuestId.
        /// </summary>
        public void RemoveQuest(QuestStatus quest)
        {
            Quests = Quests.Remove(quest);
        }

        /// <summary>
        /// Null entries are skipped, and an unknown quest counts as not completed.
        /// </summary>
        public bool IsQuestCompleted(int questId)
        {
            for (var i = 0; i < Quests.Length; i++)
            {
                if (Quests[i] != null && Quests[i].QuestId == questId)
                {
                    return Quests[i].Completed;
                }
            }

            return false;
        }

        public void IncreaseStatResetCost()
        {
            // Each reset triples the cost. The value is an int, so repeated tripling can overflow.
            StatResetCost *= 3;
        }
    }
}
