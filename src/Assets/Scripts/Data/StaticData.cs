/*
 * Serializable static game data: chipsets with per-tile terrain and passability arrays, and troops
 * listing an encounter's enemies and rewards. Each type has a container built with its own name.
 */
using Assets.Scripts.Data.Enemies;
using Assets.Scripts.Utilities;
using System;

namespace Assets.Scripts.Data
{
    [Serializable]
    public class Chipset
    {
        public int Id;
        public string Name;
        public string TextureName;
        public int[] TerrainTagData;
        public int[] LowerPassability;
        public int[] UpperPassability;
        public int AnimationType;
        public int AnimationSpeed;

        public Chipset()
        {
            TerrainTagData = new int[0];
            LowerPassability = new int[0];
            UpperPassability = new int[0];
        }

        public void Init()
        {
            // Passes each array through Resize with a target length and a second argument. Terrain
            // tags and lower passability get 162 with 1 and 15, and upper passability gets 162 -
            // 18 = 144 with 15. The first upper entry is then written as 0b11111, which needs at
            // least one element; the 144-entry resize supplies it.
            TerrainTagData = TerrainTagData.Resize(162, 1);
            LowerPassability = LowerPassability.Resize(162, 15);
            UpperPassability = UpperPassability.Resize(162 - 18, 15);
            UpperPassability[0] = 0b11111;
        }
    }

    [Serializable]
    public class ChipsetsContainer : DataContainer<ChipsetsContainer, Chipset>
    {
        public ChipsetsContainer()
            : base("chipsets")
        {
        }
    }    
    
    [Serializable]
    public class Troop
    {
        public int Id;
        public string Name;
        public bool DisallowEscape;
        public bool ReduceEnemiesBasedOnPartySize;
        public int ExpectedPartySize;
        public bool SetSwitchOnVictory;
        public int SwitchToSetOnVictory;
        public bool NoGameOverOnDefeated;
        public int MapId;

        public TroopEnemy[] Enemies;

        public int BonusGold;
        public int BonusExperience;
        public LootTableItem[] BonusLoot;

        public Troop()
        {
            // Starts BonusLoot and Enemies empty, so a troop with nothing listed has empty
            // collections rather than null.
            BonusLoot = new LootTableItem[0];
            Enemies = new TroopEnemy[0];
        }
    }

    [Serializable]
    public class TroopEnemy
    {
        /// <summary>
        /// Refers to an enemy record by id.
        /// </summary>
        public int EnemyId;
    }

    [Serializable]
    public class TroopsContainer : DataContainer<TroopsContainer, Troop>
    {
        public TroopsContainer()
            : base("troops")
        {
        }
    }
}
