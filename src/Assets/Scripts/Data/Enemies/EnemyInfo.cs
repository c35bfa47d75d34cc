using Assets.Scripts.Battle;
using Assets.Scripts.Battle.Skills;
using System;
using UnityEngine;

namespace Assets.Scripts.Data.Enemies {

  /// <summary>
  /// Data for an enemy.
  /// </summary>
  [Serializable]
  public class EnemyInfo {
    #region Fields
    /// <summary>
    /// The enemy identifier.
    /// </summary>
    public int Id;
    /// <summary>
    /// Indicates whether the stats for this enemy should be dynamically scaled.
    /// The minimum and maximum levels may be set to establish the range of levels
    /// to scale this enemy across.
    /// </summary>
    public bool DynamicallyScale;
    /// <summary>
    /// The dynamic scaling minimum level.
    /// </summary>
    public int DynamicScalingMinLevel;
    /// <summary>
    /// The dynamic scaling maximum level.
    /// </summary>
    public int DynamicScalingMaxLevel;
    /// <summary>
    /// The scaling goal hits to kill this enemy.  When DynamicallyScale is true,
    /// we will auto-calculate enemy defense to meet this goal.
    /// </summary>
    public double ScalingGoalHitsToKillEnemy;
    /// <summary>
    /// The scaling goal player attack damage for damaging this enemy.
    /// </summary>
    public double ScalingGoalPlayerAttackDamage;
    /// <summary>
    /// The scaling goal hits to kill the player.
    /// </summary>
    public double ScalingGoalHitsToKillPlayer;
    /// <summary>
    /// The display name that appears in the database screen.
    /// </summary>
    public string EditorDisplayName;
    /// <summary>
    /// The name of the enemy.
    /// </summary>
    public string Name;
    /// <summary>
    /// The difficulty level of this enemy encounter.
    /// </summary>
    public int Level;
    /// <summary>
    /// The tint hue degrees.
    /// </summary>
    public int TintHueDegrees;
    /// <summary>
    /// The level for easy mode.
    /// </summary>
    public int EasyModeLevel;
    /// <summary>
    /// The level for normal mode.
    /// </summary>
    public int NormalModeLevel;
    /// <summary>
    /// The level for hard mode.
    /// </summary>
    public int HardModeLevel;
    /// <summary>
    /// Whether the enemy can be attacked without penalties when nonaggro'd....
    /// typically things the player wouldn't want to go after in the world.
    /// </summary>
    public bool Flying;
    /// <summary>
    /// Whether the enemy body and the ethereal elements should be completely transparent.
    /// </summary>
    public bool Transparent;
    /// <summary>
    /// The AI type.
    /// </summary>
    public AIType AIType;
    /// <summary>
    /// The base power for the ANTICIPATED level.
    /// </summary>
    public int BasePower;
    /// <summary>
    /// The base wisdom for the ANTICIPATED level.
    /// </summary>
    public int BaseWisdom;
    /// <summary>
    /// The base defense for the ANTICIPATED level.
    /// </summary>
    public int BaseDefense;
    /// <summary>
    /// The base agility for the ANTICIPATED level.
    /// </summary>
    public int BaseAgility;
    /// <summary>
    /// The maximum hp for the ANTICIPATED level.
    /// </summary>
    public int MaxHp;
    /// <summary>
    /// The attack per level.
    /// </summary>
    public int AttackPerLevel;
    /// <summary>
    /// The wisdom per level.
    /// </summary>
    public int WisdomPerLevel;
    /// <summary>
    /// The intelligence per level.
    /// </summary>
    public int IntelligencePerLevel;
    /// <summary>
    /// The defense per level.
    /// </summary>
    public int DefensePerLevel;
    /// <summary>
    /// The agility per level.
    /// </summary>
    public int AgilityPerLevel;
    /// <summary>
    /// The hit points per level.
    /// </summary>
    public int VitalityPerLevel;
    /// <summary>
    /// The monster icon in the turn queue (column).
    /// </summary>
    public int TurnIconColumn;
    /// <summary>
    /// The monster icon in the turn queue (row).
    /// </summary>
    public int TurnIconRow;
    /// <summary>
    /// The minimum gold dropped.
    /// </summary>
    public int GoldMin;
    /// <summary>
    /// The maximum gold dropped.
    /// </summary>
    public int GoldMax;
    /// <summary>
    /// The experience granted.
    /// </summary>
    public int Experience;
    /// <summary>
    /// The name of the animation texture.
    /// </summary>
    public string AnimationTextureName = "MonsterSheetA";
    /// <summary>
    /// The width of each exportCell in the spritesheet.
    /// </summary>
    public int AnimationCellWidth = 30;
    /// <summary>
    /// The height of each exportCell in the spritesheet.
    /// </summary>
    public int AnimationCellHeight = 30;
    /// <summary>
    /// The amount of cells in each spritesheet.
    /// </summary>
    public int AnimationNumberOfCells = 4;
    /// <summary>
    /// The amount of time in MS between each cell being displayed.
    /// </summary>
    public int AnimationMillisecondsBetweenCells = 200;

    #region Jagged Arrays
    /// <summary>
    /// The anticipated player stat table.
    /// </summary>
    public static int[][] ANTICIPATED_PLAYER_STAT_TABLE = new int[][] {
      new int[] { 1, 1, 1, 1, 1 },
      new int[] { 22, 10, 100, 10, 35 },
      new int[] { 25, 13, 103, 15, 25 },
      new int[] { 29, 17, 106, 20, 35 },
      new int[] { 32, 20, 109, 20, 35 },
      new int[] { 43, 33, 112, 20, 50 },
      new int[] { 50, 38, 115, 20, 70 },
      new int[] { 56, 42, 118, 25, 100 },
      new int[] { 62, 46, 121, 25, 145 },
      new int[] { 69, 51, 124, 25, 200 },
      new int[] { 75, 65, 127, 25, 255 },
      new int[] { 81, 73, 130, 25, 325 },
      new int[] { 88, 82, 133, 25, 430 },
      new int[] { 105, 90, 136, 30, 565 },
      new int[] { 111, 95, 139, 30, 735 },
      new int[] { 118, 101, 142, 30, 885 },
      new int[] { 124, 106, 145, 35, 1120 },
      new int[] { 130, 111, 148, 35, 1395 },
      new int[] { 142, 122, 151, 35, 1635 },
      new int[] { 150, 130, 154, 40, 2000 },
      new int[] { 158, 138, 157, 40, 2430 },
      new int[] { 167, 147, 160, 40, 2775 },
      new int[] { 185, 158, 163, 40, 3315 },
      new int[] { 192, 163, 166, 40, 3925 },
      new int[] { 198, 169, 169, 40, 3850 },
      new int[] { 203, 174, 172, 40, 4510 },
      new int[] { 208, 179, 175, 40, 5245 },
      new int[] { 214, 185, 178, 40, 6070 },
      new int[] { 219, 190, 181, 40, 6985 },
      new int[] { 224, 195, 184, 50, 8005 },
      new int[] { 230, 201, 187, 50, 8120 },
      new int[] { 235, 206, 190, 50, 9230 },
      new int[] { 240, 211, 193, 50, 10445 },
      new int[] { 246, 217, 196, 50, 11780 },
      new int[] { 252, 220, 199, 50, 13240 },
      new int[] { 258, 226, 202, 50, 14830 },
      new int[] { 267, 234, 205, 50, 16565 },
      new int[] { 275, 242, 208, 50, 18445 },
      new int[] { 288, 250, 211, 50, 20480 },
      new int[] { 302, 259, 214, 50, 22680 },
      new int[] { 315, 267, 217, 50, 22550 },
      new int[] { 323, 272, 220, 50, 24850 },
      new int[] { 332, 278, 223, 50, 27320 },
      new int[] { 340, 281, 226, 50, 29975 },
      new int[] { 348, 288, 229, 50, 32820 },
      new int[] { 357, 297, 232, 50, 35860 },
      new int[] { 365, 305, 235, 50, 39105 },
      new int[] { 378, 314, 238, 50, 42570 },
      new int[] { 382, 318, 241, 50, 46260 },
      new int[] { 385, 321, 244, 50, 50185 },
      new int[] { 388, 324, 247, 50, 54355 }
    };
    /// <summary>
    /// The skill use alignment.
    /// </summary>
    public TextAlignment SkillUseTextAlignment;
    /// <summary>
    /// The status effect alignment.
    /// </summary>
    public TextAlignment StatusEffectTextAlignment;
    /// <summary>
    /// The damage numebrs alignment.
    /// </summary>
    public TextAlignment DamageNumbersAlignment;
    /// <summary>
    /// Whether to use a unique boss-style death animation.
    /// </summary>
    public bool UseBossDeathAnimation;
    /// <summary>
    /// The loot table.
    /// </summary>
    public LootTableItem[] LootTable;
    /// <summary>
    /// The skills the monster can use during battle.
    /// </summary>
    public SkillIds[] Skills;
    /// <summary>
    /// The turn texture_id.
    /// </summary>
    public string TurnIconTexture;
    #endregion
    /// <summary>
    /// The animation first cell x.
    /// </summary>
    public int AnimationFirstCellX;
    /// <summary>
    /// The animation first cell y.
    /// </summary>
    public int AnimationFirstCellY;
    /// <summary>
    /// The skill use text x.
    /// </summary>
    public int SkillUseTextX;
    /// <summary>
    /// The skill use text y.
    /// </summary>
    public int SkillUseTextY;
    /// <summary>
    /// The add status effect text x.
    /// </summary>
    public int AddStatusEffectTextX;
    /// <summary>
    /// The add status effect text y.
    /// </summary>
    public int AddStatusEffectTextY;
    /// <summary>
    /// The remove status effect text x.
    /// </summary>
    public int RemoveStatusEffectTextX;
    /// <summary>
    /// The remove status effect text y.
    /// </summary>
    public int RemoveStatusEffectTextY;
    /// <summary>
    /// The feet animation x.
    /// </summary>
    public int FeetAnimationX;
    /// <summary>
    /// The feet animation y.
    /// </summary>
    public int FeetAnimationY;
    /// <summary>
    /// The center animation x.
    /// </summary>
    public int CenterAnimationX;
    /// <summary>
    /// The center animation y.
    /// </summary>
    public int CenterAnimationY;
    /// <summary>
    /// The head animation x.
    /// </summary>
    public int HeadAnimationX;
    /// <summary>
    /// The head animation y.
    /// </summary>
    public int HeadAnimationY;
    /// <summary>
    /// The scouted text x.
    /// </summary>
    public int ScoutedTextX;
    /// <summary>
    /// The scouted text y.
    /// </summary>
    public int ScoutedTextY;
    /// <summary>
    /// The damage number x.
    /// </summary>
    public int DamageNumberX;
    /// <summary>
    /// The damage number y.
    /// </summary>
    public int DamageNumberY;
    /// <summary>
    /// The charge bar x.
    /// </summary>
    public int ChargeBarX;
    /// <summary>
    /// The charge bar y.
    /// </summary>
    public int ChargeBarY;
    /// <summary>
    /// The target cursor x.
    /// </summary>
    public int TargetCursorX;
    /// <summary>
    /// The target cursor y.
    /// </summary>
    public int TargetCursorY;
    /// <summary>
    /// The fixed position x.
    /// </summary>
    public int FixedPositionX;
    /// <summary>
    /// The fixed position y.
    /// </summary>
    public int FixedPositionY;
    /// <summary>
    /// The fixed position z.
    /// </summary>
    public int FixedPositionZ;
    #endregion

    #region Per Target Animation Fields
    /// <summary>
    /// Whether this enemy has an animation that displays differently per target.
    /// When set to 0, this is not enabled.  When set to a positive number, that
    /// indicates the id of the animation to use.  Do this in order to play a separate
    /// animation per target.
    /// </summary>
    public int AttackPerTargetAnimationId;
    /// <summary>
    /// This field indicates on which frame payload should begin.  With attack-per-target,
    /// this determines when we advance to the next target we're dispkaying the animation
    /// onto.
    /// </summary>
    public int AttackPerTargetPayloadFrame;
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="EnemyInfo"/> class.
    /// </summary>
    public EnemyInfo() {
      // Both arrays start empty rather than null, so a new instance reports no loot and no skills
      // instead of throwing when these are iterated. The field initializers above run before this
      // body, so a fresh instance already has the default sheet "MonsterSheetA", 30x30 cells, 4
      // cells and 200 ms between cells. Any data loaded into the instance later may replace these
      // arrays.
      this.LootTable = new LootTableItem[0];
      // An enemy built with no skills listed has a zero-length Skills array here.
      this.Skills = new SkillIds[0];
    }
    #endregion
  }
}
