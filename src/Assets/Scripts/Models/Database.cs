using System;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Enemies;
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Data.Gathering;
using Assets.Scripts.Data.Shop;
using Assets.Scripts.Testing;
using Animation = Assets.Scripts.Data.Animation;

namespace Assets.Scripts.Models
{
    [Serializable]
    public static class Database
    {
        /// <summary>
        /// Both counts are read from the core data container rather than taken from an array, and,
        /// like every field here, they can only be assigned inside the static constructor.
        /// </summary>
        public static readonly int SwitchesCount;
        public static readonly int VariablesCount;
        public static readonly Chipset[] Chipsets;
        public static readonly CommonEvent[] CommonEvents;
        public static readonly Actor[] Actors;
        public static readonly GatheringNode[] GatheringNodes;
        public static readonly BattlerAnimation[] BattlerAnimations;
        public static readonly Animation[] Animations;
        public static readonly Quest[] Quests;
        public static readonly CraftingRecipe[] CraftingRecipes;
        public static readonly EquippableItem[] Items;
        public static readonly Skill[] Skills;
        public static readonly EnemyInfo[] Enemies;
        public static readonly Troop[] Troops;
        public static readonly VendorInventory[] VendorInventories;
        public static readonly MapSettings[] MapSettings;
        public static readonly PlayerPreset[] PlayerPresets;

        /// <summary>
        /// Runs once, before any member is first used, and loads every table from disk in sequence.
        /// If any load throws, the runtime wraps the error in a TypeInitializationException and the
        /// class stays unusable for the rest of the process.
        /// </summary>
        static Database()
        {
            var coreContainer = new GameCoreDataContainer();
            // The core container is loaded in place and then read for the two counts. The other
            // containers instead chain their LoadFromDisk result straight to its Data array.
            coreContainer.LoadFromDisk();
            SwitchesCount = coreContainer.SwitchesCount;
            VariablesCount = coreContainer.VariablesCount;

            Chipsets = new ChipsetsContainer().LoadFromDisk().Data;
            CommonEvents = new CommonEventsContainer().LoadFromDisk().Data;
            Actors = new ActorsContainer().LoadFromDisk().Data;
            Skills = new SkillsContainer().LoadFromDisk().Data;
            VendorInventories = new VendorInventoriesContainer().LoadFromDisk().Data;
            MapSettings = new MapSettingsContainer().LoadFromDisk().Data;
            PlayerPresets = new PlayerPresetsContainer().LoadFromDisk().Data;
            GatheringNodes = new GatheringNodesContainer().LoadFromDisk().Data;
            BattlerAnimations = new BattlerAnimationsContainer().LoadFromDisk().Data;
            Animations = new AnimationsContainer().LoadFromDisk().Data;
            Quests = new QuestsContainer().LoadFromDisk().Data;
            CraftingRecipes = new CraftingRecipesContainer().LoadFromDisk().Data;
            Items = new ItemsContainer().LoadFromDisk().Data;
            Enemies = new EnemiesContainer().LoadFromDisk().Data;
            Troops = new TroopsContainer().LoadFromDisk().Data;
            VendorInventories = new VendorInventoriesContainer().LoadFromDisk().Data;
        }

        /// <summary>
        /// Calling this empty method is enough to trigger the static constructor. That lets all
        /// loading happen at a chosen moment instead of on first field access.
        /// </summary>
        public static void Initialize()
        {
        }
    }
}
