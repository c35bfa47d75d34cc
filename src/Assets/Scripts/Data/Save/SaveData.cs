/*
 * Serializable data containers that together make up one saved game, with SaveFile as the root
 * that holds screen, picture, player, map event, running event, gathering, vendor, panorama and
 * map layer state alongside SaveMetaData. The classes hold data only; apart from the two
 * SaveMetaData timestamp properties, the only logic is in constructors that replace some arrays
 * and nested objects with empty instances. Several classes pair a bool "Has..." field with a
 * struct value, because a Vector2, Vector3 or Color cannot be null and the flag is what marks the
 * value as set.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.Data.Classes;
using Assets.Scripts.Data.Gathering;
using Assets.Scripts.Data.Shop;
using Assets.Scripts.Events;
using Assets.Scripts.Models;
using Assets.Scripts.Text;
using System;
using UnityEngine;

namespace Assets.Scripts.Data.Save
{
    /// <summary>
    /// State of a common event that was running when the game was saved: its Id plus the event
    /// interpreters still in progress for it.
    /// </summary>
    [Serializable]
    public class CommonEventSaveData
    {
        public int Id;

        public RunningEventSaveData[] RunningEvents;

        public CommonEventSaveData()
        {
            // Starts as an empty array rather than null, so code that loops over RunningEvents
            // works on a fresh instance without a null check.
            RunningEvents = new RunningEventSaveData[0];
        }
    }

    /// <summary>
    /// Saved state of one map event, adding its Id, an Active flag and its in-progress runs to the
    /// fields inherited from GameCharacterData.
    /// </summary>
    [Serializable]
    public class EventSaveData : GameCharacterData
    {
        public int Id;
        public bool Active;

        public RunningEventSaveData[] RunningEvents;
    }

    /// <summary>
    /// Snapshot of one party member: identity, level, graphics, class and skills, battle setup,
    /// equipped item ids, and base plus bonus stats.
    /// </summary>
    [Serializable]
    public class GameActorSaveData
    {
        public int ActorId;
        public string Name;
        public int Level;
        public int MaxLevel;
        public int Experience;

        public string SpriteTextureName;
        public int SpriteIndex;
        public bool SpriteTransparent;
        public string FaceTextureName;
        public int FaceIndex;
        public int AttackAnimationId;

        //Character class
        public int BaseCharacterClassId;
        public CharacterSpecializationClass SpecializationClass;
        public CharacterSkill[] Skills;

        //Battle
        public int BattlerAnimationId;
        public int BattlePositionX;
        public int BattlePositionY;
        public StatModifier[] StatModifiers;

        //Equipment
        public int WeaponId;
        public int ShieldId;
        public int HelmetId;
        public int ArmorId;
        public int AccessoryId;

        //Paper doll stuff
        public int BaseWisdom;
        public int BaseDefense;
        public int BaseAgility;
        public int BasePower;
        public int Hp;
        public int Mp;
        public int StatPointsRemaining;
        public Enchantment Enchantment;
        public Enchantment EnchantmentTier2;
        public Enchantment EnchantmentTier3;
        public Enchantment EnchantmentTier4;
        public int BonusDefense;
        public int BonusPower;
        public int BonusWisdom;
        public int BonusAgility;
        public int BonusHp;
        public int BonusCritRate;
        public int BonusMpRegen;
        public int BonusSpeed;
        public int BonusDodgeRate;
        public int BonusBlockRate;

        /// <summary>
        /// Skills and StatModifiers start empty rather than null, so a newly constructed actor can
        /// be enumerated safely.
        /// </summary>
        public GameActorSaveData()
        {
            Skills = new CharacterSkill[0];
            StatModifiers = new StatModifier[0];
        }
    }

    [Serializable]
    public class PanoramaSaveInfo
    {
        public bool Visible;
        public Color Color;
        public float ScrollSpeed;
        public bool AffectedByScreenTint;
        public bool ScrollWithMap;
        public bool AlignWithMapTiles;
        public float RepeatDelay;
        public float StartDelayRemaining;
        /// <summary>
        /// The bool is what marks SingleRepeatedSpritePosition as meaningful; when false, the
        /// vector's default value should not be read as a real position.
        /// </summary>
        public bool HasSingleRepeatedSpritePosition;
        public Vector3 SingleRepeatedSpritePosition;
        public Vector3[] SeamlessSpritePositions;
        public int Z;
        public string TextureName;
    }

    [Serializable]
    public class PictureSaveData
    {
        public int Id;
        public string TextureName;
        public ZLayer ZLayer;
        public bool ScrollWithMap;
        public Vector2 ScreenPositionWhenCreated;
        public bool EraseOnMapChange;
        public bool AffectedByTint;
        public bool AffectedByFlash;
        public bool AffectedByScreenShake;

        public Vector2 Position;
        public Color Color;

        /// <summary>
        /// Movement or colour change still in progress for this picture, stored separately from the
        /// current Position and Color.
        /// </summary>
        public PictureTransform Transform;
    }

    [Serializable]
    public class PictureTransform
    {
        /// <summary>
        /// Each Has... flag below tells whether the following destination field applies; a false
        /// flag leaves the destination at its default value, which then carries no meaning.
        /// </summary>
        public float TransformTimeRemaining;

        public bool HasDestinationPosition;
        public Vector2 DestinationPosition;

        public bool HasDestinationColor;
        public Color DestinationColor;
    }

    [Serializable]
    public class PlayerLocationSaveData : GameCharacterData
    {
        public bool IsSwimming;
        public bool IsWading;
        public bool IsWadingInBlood;
        public bool IsFlying;
        public int FlyingRemainingAscent;
        public int FlyingRemainingDescent;
        public bool IsCrawlingLocked;
    }

    /// <summary>
    /// One in-progress event interpreter, saved as its command list together with a position in
    /// that list and the id of the owning event.
    /// </summary>
    [Serializable]
    public class RunningEventSaveData
    {
        public EventCommand[] Commands;
        public int CurrentCommandIndex;
        public int EventId;
        public bool TriggeredByActionKey;
    }

    /// <summary>
    /// Root object written for a save slot; each section of game state is one field here.
    /// </summary>
    [Serializable]
    public class SaveFile
    {
        public SaveMetaData MetaData;
        public SystemSaveData System;
        public ScreenSaveData Screen;
        public PictureSaveData[] Pictures;
        public PlayerLocationSaveData PlayerLocation;
        public EventSaveData[] MapEvents;
        public RunningEventSaveData[] RunningEvents;
        public CommonEventSaveData[] RunningCommonEvents;
        public PickedGatheringNode[] PickedGatheringNodes;
        public CachedVendorInventory[] CachedVendorInventories;
        public GlobalBuybackInventory GlobalBuybackInventory;
        public PlayerData PlayerData;
        public PanoramaSaveInfo[] Panoramas;
        public string MapBackgroundName;
        public int MapBackgroundScrollSpeed;
        public string ShadowLayerName;
        public int ShadowLayerOpacity;
        public string LightLayerName;
        public int LightLayerOpacity;

        public DateTime SaveTimestamp { get; set; }
        public float SecondsElapsed { get; set; }

        /// <summary>
        /// Most arrays and nested objects are created empty here, so a new SaveFile holds no null
        /// sections for them. GlobalBuybackInventory and MapBackgroundName are not set by this
        /// constructor.
        /// </summary>
        public SaveFile()
        {
            PlayerData = new PlayerData();
            MetaData = new SaveMetaData();
            System = new SystemSaveData();
            Screen = new ScreenSaveData();
            Pictures = new PictureSaveData[0];
            PlayerLocation = new PlayerLocationSaveData();
            MapEvents = new EventSaveData[0];
            RunningEvents = new RunningEventSaveData[0];
            RunningCommonEvents = new CommonEventSaveData[0];
            PickedGatheringNodes = new PickedGatheringNode[0];
            Panoramas = new PanoramaSaveInfo[0];
            CachedVendorInventories = new CachedVendorInventory[0];
        }
    }

    /// <summary>
    /// Summary shown for a save slot without loading the full game state: party, location, playtime
    /// and a screenshot string.
    /// </summary>
    [Serializable]
    public class SaveMetaData
    {
        public float ElapsedTime;
        public int PartyLevel;
        public int ActorCount;
        public int[] ActorIds;
        public string Screenshot;
        public string Timestamp;
        public string PlaythroughId;
        public int SaveSlot;
        public string Version;
        public string AreaName;
        public string Chapter;
        public int[] ActorLevels;

        /// <summary>
        /// Parsed from the Timestamp(string)
        /// </summary>
        public DateTime ParsedTimestamp
        {
            get
            {
                // DateTime.TryParse uses the current culture and reports failure for a null or
                // unparseable string, so a Timestamp such as "not a date" yields DateTime.MinValue
                // here.
                DateTime result = DateTime.MinValue;
                DateTime.TryParse(Timestamp, out result);

                return result;
            }
        }

        /// <summary>
        /// Formatted timestamp that follows user's localization
        /// </summary>
        public string LocalizedTimestampDisplay
        {
            get
            {
                // The display format is a localized string looked up with that key, so each
                // language can order day, month and time differently.
                string datetimeFormat = "Date Format for Save File Timestamps".Localize();

                // With no usable format the display is an empty string instead of falling back to
                // the default DateTime formatting.
                if (string.IsNullOrWhiteSpace(datetimeFormat))
                {
                    return string.Empty;
                }

                // An unparseable Timestamp still produces text here, because the DateTime.MinValue
                // from ParsedTimestamp is formatted like any other value.
                return ParsedTimestamp.ToString(datetimeFormat);
            }
        }

        public SaveMetaData()
        {
            // Only ActorIds starts as an empty array; ActorLevels stays null until it is assigned.
            ActorIds = new int[0];
        }
    }

    [Serializable]
    public class ScreenSaveData
    {
        /// <summary>
        /// A new ScreenSaveData starts with this opaque mid-grey tint rather than the all-zero
        /// default Color.
        /// </summary>
        public Color TintColor = new Color(0.5f, 0.5f, 0.5f, 1);
        public float TintTimeRemaining;

        public int FlashRed;
        public int FlashGreen;
        public int FlashBlue;
        public int FlashCurrentLevel;
        public bool IsFlashContinuous;
        public int FlashTimeRemaining;

        public int ActiveAnimationId;
        public int ActiveAnimationCharacterId;
        public int ActiveAnimationFrame;
        public bool ActiveAnimationIsScreenScope;

        public int WeatherType;
        public int WeatherStrength;

        public int ShakeMaxDistance;
        public float ShakeTimeRemaining;
        public bool ShakingContinuously;
        public bool WaitForShakeToComplete;
        public int ShakeSpeed;
        public bool StoppingShake;

        /// <summary>
        /// HasTargetPanPosition marks TargetPanPosition as valid, since a Vector2 has no null state
        /// to show that no pan target is set.
        /// </summary>
        public bool HasTargetPanPosition;
        public Vector2 TargetPanPosition;
        public Vector2 PanPosition;
        public Vector2 ScreenPosition;
        public Vector2 PanDistancePerFrame;

        public Vector2 ShakeOffset;
    }
}
