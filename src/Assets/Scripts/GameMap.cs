/*
 * Holds the state of the loaded map and drives it each frame: chipset passage data, map events,
 * common events, panoramas, animations, border bars and key displays. Setup builds fresh events
 * for a newly entered map. SetupFromSave rebuilds them and restores the interpreter, common-event,
 * gathering-node and panorama state that PrepareSave writes into MainData.SaveData. Update runs in
 * a fixed order: trigger rechecks, animations, then parallel updates; unless the call is
 * parallel-only, it continues with the timer, event triggers, the main interpreter, the player,
 * the events, the screen and the autorun common events, and ends with a z re-sort. MakeWay,
 * IsPassable and IsLandable answer movement questions by combining event positions and layers with
 * per-direction passage bits from the chipset tables.
 */
using Assets.Scripts.Battle;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Gathering;
using Assets.Scripts.Data.Save;
using Assets.Scripts.DataManagers;
using Assets.Scripts.Game;
using Assets.Scripts.Graphics;
using Assets.Scripts.Models;
using Assets.Scripts.Tiles;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Audio;
using Assets.Scripts.UI;

namespace Assets.Scripts
{
	// The class handling the main game map
	public class GameMap
	{
		public GameEvent[] Events;
		public List<GameCommonEvent> CommonEvents { get; private set; }
		public Map Map { get; private set; }
		public GameInterpreter Interpreter { get { return _interpreter; } }
		public CreditsPageManager CreditsPageManager { get; private set; }
		public List<Panorama> Panoramas { get; private set; }
		/// <summary>
		/// True while any event added through RegisterEventStarting has not yet been removed, or
		/// while an autorun common event's interpreter was running at the end of the last full
		/// Update.
		/// </summary>
		public bool IsAnyEventStarting { get { return _startingEvents.Count > 0 || _anyAutorunCommonEventsRunning; } }
		/// <summary>
		/// SetChipset fills both tables from the chipset. In each entry, the bits 1, 2, 4 and 8
		/// allow movement down, left, right and up (see DirToMask). A clear 0x10 bit on an upper
		/// entry settles passability without looking at the lower layer. The 0x20 bit on a lower
		/// entry enables the sub-tile exception in IsPassableTile.
		/// </summary>
		public int[] LowerLayerPassages;
		public int[] UpperLayerPassages;
		public Chipset Chipset { get; private set; }
		public bool RecheckCommonEventTriggers { get; set; }
		public bool RecheckEventTriggers { get; set; }
		public const int DUNGEON_KEY_ITEM_ID = 34;
		public const int DUNGEON_GOLD_KEY_ITEM_ID = 35;

		// Terrain tag Indexes
		public const int TERRAIN_TAG_WATER = 5;
		public const int TERRAIN_TAG_SHALLOW_WATER = 101;
		public const int TERRAIN_TAG_BLOOD = 102;

		private Game.GameManager _gameManager;

		/// <summary>
		/// Last colour and saturation applied to the border bars; UpdateBorders compares against
		/// them so SetSpriteColor runs only when one of them changes.
		/// </summary>
		private float _previousBorderTintSaturation = 0;
		private Color? _previousBorderColor = null;
		/// <summary>
		/// Returns the raw lower-layer tile ids of the loaded map, or null before any map is set;
		/// GetMapDataUp does the same for the upper layer.
		/// </summary>
		public int[] GetMapDataDown()
		{
			return Map != null ? Map.LowerLayerTiles : null;

		}
		public int[] GetMapDataUp()
		{
			return Map != null ? Map.UpperLayerTiles : null;

		}

		/// <summary>
		/// Recomputed near the end of each full Update from the autorun common events' interpreters
		/// and read by IsAnyEventStarting; a parallel-only Update returns before it is touched.
		/// </summary>
		private bool _anyAutorunCommonEventsRunning;

        /// <summary>
        /// Alias for the texture name that SetChipset copies from the chipset record; assigning it
        /// changes only the name, not the passage tables.
        /// </summary>
        public string ChipsetName
		{
			get { return ChipsetTextureName; }
			set { ChipsetTextureName = value; }
		}

        public const int TERRAIN_TAG_FLYING_CIRCLE = 7; // Used to auto-detect the trigger for the flying circle.
        /// <summary>
        /// IsPassableTile and GetTerrainTag choose a table index from the band between these
        /// thresholds that a lower-layer tile value falls in; upper-layer tile values are stored
        /// offset by BLOCK_F.
        /// </summary>
        public const int BLOCK_C = 3000;
		public const int BLOCK_D = 4000;
		public const int BLOCK_E = 5000;
		public const int BLOCK_F = 10000;
		private string ChipsetTextureName;
		private string battleback_name;

		private List<BattleAnimation> _activeAnimations;
		/// <summary>
		/// Events that registered themselves as starting; counted by IsAnyEventStarting and emptied
		/// by every map setup.
		/// </summary>
		private List<GameCharacter> _startingEvents;
		/// <summary>
		/// Common events currently registered as running; only these get a parallel update each
		/// frame and are written out by PrepareSave.
		/// </summary>
		private List<GameCommonEvent> _runningCommonEvents;
		private bool _disposed;
		private List<KeyDisplay> _keyDisplays;
		#region Autorun common events
		/// <summary>
		/// Subset of CommonEvents whose trigger is Autorun; it holds the same objects, so state
		/// changed through this list is visible through CommonEvents.
		/// </summary>
		private List<GameCommonEvent> _autorunCommonEvents;
		#endregion Autorun common events
		
		private GameInterpreter _interpreter;

		/// <summary>
		/// Every map event plus the player, re-sorted by _zWeightComparer each time
		/// UpdateEventZValues runs.
		/// </summary>
		private List<GameCharacter> _zSortingList;
		private List<GameCharacter> _zEventsToResort;
		private ZWeightComparer _zWeightComparer;
		private TutorialManager _tutorialManager;
		private int _previousMapId;
		/// <summary>
		/// Characters with an overridden move route; IsAnyMovePending inspects them and
		/// RemoveAllPendingMoves cancels them.
		/// </summary>
		private List<GameCharacter> _pendingMoveRoutes;
		/// <summary>
		/// Refers to the most recently constructed GameMap.
		/// </summary>
		public static GameMap Instance;
		public int MapId;
		private GameTimer _timer;

		public GameMap(GameScreen screen)
		{
			Instance = this;
			_screen = screen;
			// Requires a scene object named GameManager carrying a GameManager component, because
			// the result of GameObject.Find is used without a check.
			_gameManager = GameObject.Find("GameManager").GetComponent<Game.GameManager>();
			_startingEvents = new List<GameCharacter>();
			_timer = new GameTimer();
			_keyDisplays = new List<KeyDisplay>();
			_panoramaCloudManager = new PanoramaCloudManager();
			_tileCloudManager = new TileCloudManager();
			Panoramas = new List<Panorama>();
			_activeAnimations = new List<BattleAnimation>();
			CreditsPageManager = new CreditsPageManager();
			_pendingMoveRoutes = new List<GameCharacter>();
			_interpreter = new GameInterpreter(_screen, 0, true);
			_runningCommonEvents = new List<GameCommonEvent>();
			_autorunCommonEvents = new List<GameCommonEvent>();
			CommonEvents = new List<GameCommonEvent>();

			// Only database common events that exist and have at least one command become
			// GameCommonEvent objects, so positions in CommonEvents need not match positions in
			// Database.CommonEvents; autorun ones are also recorded in _autorunCommonEvents.
			for (int i = 0; i < Database.CommonEvents.Length; i++)
			{
				if (Database.CommonEvents[i] != null && Database.CommonEvents[i].EventCommands.Length != 0)
				{
					CommonEvents.Add(new GameCommonEvent(Database.CommonEvents[i]));

					if (Database.CommonEvents[i].Trigger == Trigger.Autorun)
					{
						_autorunCommonEvents.Add(CommonEvents[CommonEvents.Count - 1]);
					}
				}
			}

			_previousMapId = -1;

			// Both border bars are stretched one-pixel sprites that start hidden; UpdateBorders
			// later shows, places and tints them.
			Texture2D pixelTexture = ResourceUtility.LoadTexture("Splash", "Pixel");
			_borderBarWidth = 240f;
			_leftBlackBar = SpriteUtility.CreateSprite(0, 0, 20702, pixelTexture, 240f, null, "");
			_rightBlackBar = SpriteUtility.CreateSprite(0, 0, 20702, pixelTexture, 240f, null, "");
			_leftBlackBarRenderer = _leftBlackBar.GetComponent<SpriteRenderer>();
			_rightBlackBarRenderer = _rightBlackBar.GetComponent<SpriteRenderer>();
			_leftBlackBarRendererMaterialBlock = new MaterialPropertyBlock();
			_rightBlackBarRendererMaterialBlock = new MaterialPropertyBlock();
			_leftBlackBarRenderer.material = _screen.AlphaBlendMaterial;
			_rightBlackBarRenderer.material = _screen.AlphaBlendMaterial;
			_leftBlackBar.SetActive(false);
			_rightBlackBar.SetActive(false);

			_zWeightComparer = new ZWeightComparer();
			_zEventsToResort = new List<GameCharacter>();
			_zSortingList = new List<GameCharacter>();
			_tutorialManager = new TutorialManager();
		}

		public bool ShowTutorial(Tutorials tutorial)
		{
			return _tutorialManager.ShowTutorial(tutorial);
		}

		/// <summary>
		/// Setup creates this lazily and SetupFromSave always replaces it; the pass-throughs below,
		/// except ToggleGatheringNodeAnimationsNearPlayer, expect it to exist already.
		/// </summary>
		private GatheringNodeManager _gatheringNodeManager;

        public void HideFishyGatheringNode()
        {
            _gatheringNodeManager.HideFishyGatheringNode();
        }

        public void FinishPickingGatheringNode()
		{
			_gatheringNodeManager.FinishPickingGatheringNode();
		}

		public void ToggleGatheringNodeAnimationsNearPlayer(int tileX, int tileY)
		{
			if (_gatheringNodeManager == null)
			{
				return;
			}

			_gatheringNodeManager.ToggleGatheringNodeAnimationsNearPlayer(tileX, tileY);
		}

		public void PickGatheringNode(GameEvent nodeEvent, GatheringNode nodeData)
		{
			// The current Map.Id is passed so the manager can record the pick against this map.
			_gatheringNodeManager.PickGatheringNode(Map.Id, nodeEvent, nodeData);
		}

		public bool CannotPickNode(GameEvent nodeEvent, GatheringNode nodeData)
		{
			return _gatheringNodeManager.CannotPickNode(Map.Id, nodeEvent, nodeData);
		}

		public void Setup(Map newMap)
		{
			// SetupCommon resets shared state and loads MapSettings, whose shadow and light layers
			// then overwrite the saved ones. The chipset must be set before events are built,
			// because the water check below calls GetTerrainTag, which reads
			// Chipset.TerrainTagData.
			SetupCommon(newMap, false);

			if (MapSettings != null)
			{
				MainData.SaveData.ShadowLayerName = MapSettings.ShadowFileName;
				MainData.SaveData.ShadowLayerOpacity = MapSettings.ShadowLayerOpacity;
				MainData.SaveData.LightLayerName = MapSettings.LightFileName;
				MainData.SaveData.LightLayerOpacity = MapSettings.LightLayerOpacity;
			}

			SetChipset(Map.ChipsetId);

			if (_gatheringNodeManager == null)
			{
				_gatheringNodeManager = new GatheringNodeManager(_screen);
			}

			if (_gameManager.StreamingPollManager != null)
			{
				_gameManager.StreamingPollManager.ActivatePolling();
			}

			// Events keeps the order of Map.Events; each source event is first converted in place
			// if it is a gathering node, then wrapped in a GameEvent.
			Events = new GameEvent[Map.Events.Length];

			for (int i = 0; i < Events.Length; i++)
			{
				if (_gatheringNodeManager != null && _gatheringNodeManager.IsEventGatheringNode(Map.Events[i]))
				{
					_gatheringNodeManager.ConvertEventToGatheringNode(Map.Id, Map.Events[i]);
				}

				// When all five conditions hold, the pages are replaced on the Map data itself by
				// a single page with no commands and a default condition, before the GameEvent is
				// built from it.
				if (Map.Events[i].EventPages[0].SpriteName == "Water and Keys"
					&& Map.Events[i].EventPages[0].SpriteIndex == 3
					&& Map.Events[i].EventPages[0].SpritePattern == 0
					&& Map.Events[i].EventPages[0].SpriteDirection == 1
					&& GetTerrainTag(Map.Events[i].TileX, Map.Events[i].TileY) == TERRAIN_TAG_WATER)
				{
					// Hardcoded check for one specific event:
					//		Water and Keys
					//		Index: 3
					//		Pattern: 0
					//		Direction: right
					//		On a water tile
					Map.Events[i].EventPages = new EventPage[] { new EventPage() { EventCommands = new EventCommand[0], PageConditions = new EventPageCondition() } };
				}

				Events[i] = new GameEvent(this, _screen, MapId, Map.Events[i]);
			}

			// The player's z weight is refreshed before it joins the list, so the sort in
			// UpdateEventZValues sees current weights; RecheckTriggers then refreshes everything
			// because SetupCommon set both recheck flags.
			_zSortingList.Clear();
			_zSortingList.AddRange(Events);
			MainData.GamePlayer.UpdateZWeight();
			_zSortingList.Add(MainData.GamePlayer);

			RecheckTriggers();

			UpdateEventZValues();
		}

		/// <summary>
		/// Sets up the game map from the save file data.
		/// </summary>
		/// <param name="newMap"></param>
		public void SetupFromSave(Map newMap)
		{
			// Unlike Setup, the chipset is loaded before SetupCommon, and the saved shadow and
			// light layers are kept unless their names are blank.
			SetChipset(newMap.ChipsetId);
			SetupCommon(newMap, true);

			// A new manager is created even if one exists, and it is loaded with the saved picked
			// nodes before any event is checked for conversion.
			_gatheringNodeManager = new GatheringNodeManager(_screen);

			if (_gameManager.StreamingPollManager != null)
			{
				_gameManager.StreamingPollManager.ActivatePolling();
			}

			_interpreter.SetupFromSave(MainData.SaveData.RunningEvents, newMap.Id, 0);
			_gatheringNodeManager.LoadFromSave(MainData.SaveData.PickedGatheringNodes);

			Events = new GameEvent[Map.Events.Length];

			for (int i = 0; i < Map.Events.Length; i++)
			{
				if (_gatheringNodeManager.IsEventGatheringNode(Map.Events[i]))
				{
					_gatheringNodeManager.ConvertEventToGatheringNode(Map.Id, Map.Events[i]);
				}

				EventSaveData eventSaveData = null;
				// Saved event state is matched by Id with a linear scan that skips null entries
				// and takes the first match; an event with no saved entry is built fresh.
				for (int j = 0; j < MainData.SaveData.MapEvents.Length; j++)
				{
					if (MainData.SaveData.MapEvents[j] != null && MainData.SaveData.MapEvents[j].Id == Map.Events[i].Id)
					{
						eventSaveData = MainData.SaveData.MapEvents[j];
						break;
					}
				}
				
				if(eventSaveData != null)
				{
					Events[i] = new GameEvent(this, _screen, MapId, Map.Events[i], eventSaveData);
				}
				else
				{
					Events[i] = new GameEvent(this, _screen, MapId, Map.Events[i]);
				}

				// Events restored with an overridden move route are queued so IsAnyMovePending
				// reports them.
				if (Events[i].MoveRouteOverridden)
				{
					_pendingMoveRoutes.Add(Events[i]);
				}
			}

			// Each common event whose Id appears in the saved running list gets its saved
			// interpreter state back; the others keep their current state.
			for (int i = 0; i < CommonEvents.Count; i++)
			{
				CommonEventSaveData commonEventSaveData = null;
				for (int j = 0; j < MainData.SaveData.RunningCommonEvents.Length; j++)
				{
					if (MainData.SaveData.RunningCommonEvents[j].Id == CommonEvents[i].Id)
					{
						commonEventSaveData = MainData.SaveData.RunningCommonEvents[j];
						break;
					}
				}

				if (commonEventSaveData != null)
				{
					CommonEvents[i].SetSaveData(commonEventSaveData.RunningEvents);
				}
			}

			// Saved panoramas are recreated and appended to Panoramas.
			for (int i = 0; i < MainData.SaveData.Panoramas.Length; i++)
			{
				Panoramas.Add(new Panorama(_screen, MainData.SaveData.Panoramas[i]));
			}

			Map.BackgroundTextureName = MainData.SaveData.MapBackgroundName;
			Map.BackgroundHorizontalScrollSpeed = MainData.SaveData.MapBackgroundScrollSpeed;

			if (MapSettings != null && string.IsNullOrWhiteSpace(MainData.SaveData.ShadowLayerName))
			{
				MainData.SaveData.ShadowLayerName = MapSettings.ShadowFileName;
				MainData.SaveData.ShadowLayerOpacity = MapSettings.ShadowLayerOpacity;
			}

			if (MapSettings != null && string.IsNullOrWhiteSpace(MainData.SaveData.LightLayerName))
			{
				MainData.SaveData.LightLayerName = MapSettings.LightFileName;
				MainData.SaveData.LightLayerOpacity = MapSettings.LightLayerOpacity;
			}

			_zSortingList.Clear();
			_zSortingList.AddRange(Events);

			// The player is moved to its saved tile and finished loading before it joins the z
			// list, so the first sort uses the restored position.
			MainData.GamePlayer.MoveTo(MainData.SaveData.PlayerLocation.TileX, MainData.SaveData.PlayerLocation.TileY);
			MainData.GamePlayer.SetupAfterLoad();

			_zSortingList.Add(MainData.GamePlayer);

			RecheckTriggers();

			UpdateEventZValues();
		}

		#region Setup

		private void SetupCommon(Map newMap, bool fromSave)
		{
			// Computed before _previousMapId is overwritten: re-entering the same map id (for
			// example 3 to 3) or any load from save leaves the music alone.
			bool playBgm = _previousMapId != newMap.Id && !fromSave;
			MapId = newMap.Id;
			_previousMapId = MapId;
			_visible = true;
			// These lists refer to the previous map's objects. The player's overridden route is
			// queued again just below, because the player carries over between maps.
			_runningCommonEvents.Clear();
			_startingEvents.Clear();
			_pendingMoveRoutes.Clear();

			_screen.ClearPan();
			_screen.ClearShake();
			// Each colour channel is 0.01 * 250 / 255, about 0.0098, with alpha 1.
			BorderColor = new Color(0.01f * 250 / 255.0f, 0.01f * 250 / 255.0f, 0.01f * 250 / 255.0f, 1f);
			Map = newMap;
			RecheckEventTriggers = true;
			RecheckCommonEventTriggers = true;

			if (MainData.GamePlayer.MoveRouteOverridden)
			{
				_pendingMoveRoutes.Add(MainData.GamePlayer);
			}

			// When SceneMap.Instance does not exist yet, the tilemap passed is null, and
			// UpdateBorders then hides the bars.
			UpdateBorders(Map, SceneMap.Instance == null ? null : SceneMap.Instance.Spriteset.Tilemap);

			// If no settings match the map id, the error is logged and the key displays, music and
			// screen update are skipped. MapSettings then stays null, which Setup, SetupFromSave
			// and PlayBgm each check.
			MapSettings = Database.MapSettings.FirstOrDefault(x => x.Id == newMap.Id);
				
			if (MapSettings == null)
			{
				Logging.LogError("Map settings are missing for map ID: " + newMap.Id);
				return;
			}

			if (MapSettings.AreaType == MapType.Dungeon)
			{
				// Note: the x offset is temporarily 50 greater since the test to see what chests have been opened
				// checks for keys in the same position and the test fails since the key enters this position from
				// off screen.  This won't always work for various screen resolutions.
				_keyDisplays.ForEach(x => { x.Dispose(); });
				_keyDisplays.Clear();
				_keyDisplays.Add(new KeyDisplay(GameScreen.MaxScreenX - 52, 8, 28900, DUNGEON_KEY_ITEM_ID));
			}
			else
			{
				_keyDisplays.ForEach(x => { x.Dispose(); });
				_keyDisplays.Clear();
			}

			if (playBgm)
			{
				PlayBgm();
				AudioInterface.FadeAmbient(1000);
			}
            _screen.Update();
		}

		public void ShowKeyNotification()
		{
			for (int i = 0; i < _keyDisplays.Count; i++)
			{
				_keyDisplays[i].Show();
			}
		}

		#endregion

		public bool IsAnyMovePending()
		{
			// A repeating route on its own does not count as pending; the method returns true at
			// the first route that is not repeated.
			for (int i = 0; i < _pendingMoveRoutes.Count; i++)
			{
				if (!_pendingMoveRoutes[i].MoveRouteRepeated)
				{
					return true;
				}
			}

			return false;
		}

		public void AddPendingMove(GameCharacter character)
		{
			_pendingMoveRoutes.Add(character);
		}

		public void RemovePendingMove(GameCharacter character)
		{
			_pendingMoveRoutes.Remove(character);
		}

		public void RemoveAllPendingMoves()
		{
			// Each route is cancelled on its character before the list is emptied.
			for (int i = 0; i < _pendingMoveRoutes.Count; i++)
			{
				_pendingMoveRoutes[i].CancelMoveRoute();
			}

			_pendingMoveRoutes.Clear();
		}

		public Color BorderColor { get; set; }
		public MapSettings MapSettings { get; private set; }

		private GameObject _leftBlackBar;
		private SpriteRenderer _leftBlackBarRenderer;
		private MaterialPropertyBlock _leftBlackBarRendererMaterialBlock;

		private GameObject _rightBlackBar;
		private SpriteRenderer _rightBlackBarRenderer;
		private MaterialPropertyBlock _rightBlackBarRendererMaterialBlock;

		private float _borderBarWidth;

		public void UpdateBorders(Map map, Tilemap tilemap)
		{
			// With no map or tilemap, both bars are hidden; they are only toggled when their
			// active state needs to change.
			if (map == null || tilemap == null)
			{
				if (_leftBlackBar.activeSelf)
				{
					_leftBlackBar.SetActive(false);
					_rightBlackBar.SetActive(false);
				}

				return;
			}

			if ((map != null) && (tilemap != null))
			{
				if (!_leftBlackBar.activeSelf)
				{
					_leftBlackBar.SetActive(true);
					_rightBlackBar.SetActive(true);
				}
			}

			if (map == null || tilemap == null)
			{
				return;
			}

			// Compares the map's pixel width to the screen, e.g. a 10-tile map is 160 pixels. A
			// narrower map is placed from _screen.ScreenX divided by 256 and adjusted by the 8/256
			// snap step. A wider one is placed relative to the tilemap's current position. In both
			// cases the left bar is shifted left by its width / 16 and the right bar starts after
			// the map width.
			if ((float)(map.Width * 16) < GameScreen.Width)
			{
				float thePixelX = (_screen.ScreenX / 256f);
				float snapAmount = 1f / 256f * 8f;
				thePixelX = thePixelX + thePixelX % snapAmount; // This is the map image's top left x position.

				_leftBlackBar.transform.position = new Vector3(-thePixelX + (1f / 32f) - _borderBarWidth * (1f / 16f), 0);
				_rightBlackBar.transform.position = new Vector3(-thePixelX + Width, 0);
			}
			else
			{
				Vector2 pixel = tilemap.CurrentPosition;
				_leftBlackBar.transform.localPosition = new Vector3(pixel.x - _borderBarWidth * (1 / 16f), 0, 1);
				_rightBlackBar.transform.localPosition = new Vector3(pixel.x + map.Width, 0, 1);
			}

				// Bar colour is screen tint times 2 times BorderColor per channel, so a tint of
				// 0.5 reproduces BorderColor exactly; alpha stays 1.
				Color blackBarColor = new Color(_screen.TintColor.r * 2 * BorderColor.r, _screen.TintColor.g * 2 * BorderColor.g, _screen.TintColor.b * 2 * BorderColor.b, 1f);

				// Skips the two material updates when neither the colour nor the tint saturation
				// changed since the last call.
				if (_previousBorderColor != null && _previousBorderColor.Value == blackBarColor && _previousBorderTintSaturation == _screen.TintSaturation)
				{
					return;
				}
				_previousBorderColor = blackBarColor;
				_previousBorderTintSaturation = _screen.TintSaturation;
				
				SpriteUtility.SetSpriteColor(_leftBlackBarRenderer, _leftBlackBarRendererMaterialBlock, blackBarColor.r, blackBarColor.g, blackBarColor.b, blackBarColor.a, _screen.TintSaturation);
				SpriteUtility.SetSpriteColor(_rightBlackBarRenderer, _rightBlackBarRendererMaterialBlock, blackBarColor.r, blackBarColor.g, blackBarColor.b, blackBarColor.a, _screen.TintSaturation);
		}

		public void PrepareSave()
		{
			// Writes what SetupFromSave reads back: player location, interpreter state, every
			// event, the running common events, picked nodes and panoramas. Each array is
			// allocated fresh on every call.
			MainData.SaveData.PlayerLocation = MainData.GamePlayer.GetSaveData();
			MainData.SaveData.RunningEvents = _interpreter.GetSaveData();

			MainData.SaveData.MapEvents = new EventSaveData[Events.Length];
			for (int i = 0; i < Events.Length; i++)
			{
				MainData.SaveData.MapEvents[i] = Events[i].GetSaveData();
			}

			MainData.SaveData.RunningCommonEvents = new CommonEventSaveData[_runningCommonEvents.Count];
			for (int i = 0; i < _runningCommonEvents.Count; i++)
			{
				MainData.SaveData.RunningCommonEvents[i] = new CommonEventSaveData
				{
					Id = _runningCommonEvents[i].Id,
					RunningEvents = _runningCommonEvents[i].GetSaveData()
				};
			}

			MainData.SaveData.PickedGatheringNodes = _gatheringNodeManager.GetPickedGatheringNodesForSave();

			MainData.SaveData.Panoramas = new PanoramaSaveInfo[Panoramas.Count];

			for (int i = 0; i < Panoramas.Count; i++)
			{
				MainData.SaveData.Panoramas[i] = Panoramas[i].GetSaveData();
			}
		}

		public void PlayBgm()
		{
			// Does nothing without settings or a named track. Otherwise the track is stored as
			// CurrentMusic, even when its name is "(OFF)", in which case music is stopped instead
			// of played.
			if (MapSettings == null || MapSettings.BackgroundMusic == null || MapSettings.BackgroundMusic.name == string.Empty)
			{
				return;
			}

			MainData.SaveData.System.CurrentMusic = MapSettings.BackgroundMusic;

			if (MapSettings.BackgroundMusic.name == "(OFF)")
			{
				AudioInterface.StopMusic();
			}
			else
			{
				AudioInterface.PlayMusic(MapSettings.BackgroundMusic);
			}
		}

		public List<GameEvent> GetEventsAtTile(int x, int y)
		{
			// Returns an empty list when Events is not set; null and inactive entries are skipped,
			// and positions are compared directly on X and Y.
			List<GameEvent> events = new List<GameEvent>();
			if (Events == null) return events;
			for (int i = 0; i < Events.Length; i++)
			{
				if (Events[i] == null || !Events[i].Active) continue;
				if (Events[i].X == x && Events[i].Y == y)
					events.Add(Events[i]);
			}
			return events;
		}

		#region API

		public int Width
		{
			get
			{
				// A missing map gives width 0, which makes IsValid reject every tile.
				if (Map != null)
				{
					return Map.Width;
				}

				return 0;
			}
		}

		public int Height
		{
			get
			{
				if (Map != null)
				{
					return Map.Height;
				}

				return 0;
			}
		}

		public void RecheckTriggers()
		{
			// Does nothing while MapId is 0 or negative. Each flag causes one refresh pass and is
			// then cleared, so later calls do nothing until something sets a flag again; Update
			// calls this at both its start and its end.
			if (MapId <= 0) return;

			if (RecheckEventTriggers)
			{
				for (int i = 0; i < Events.Length; i++)
				{
					if (Events[i] != null)
					{
						Events[i].Refresh(false);
					}
				}

				RecheckEventTriggers = false;
			}

			if (RecheckCommonEventTriggers)
			{
				for (int i = 0; i < CommonEvents.Count; i++)
				{
					CommonEvents[i].Refresh();
				}

				RecheckCommonEventTriggers = false;
			}
		}

		public void AddPanorama(string pictureName, float scrollSpeed, bool aboveTiles, Color color, bool affectedByTint, int zOffset)
		{
			Texture2D texture = ResourceUtility.LoadTexture("Panorama", pictureName);
			// Above tiles the base z is 28849, otherwise 4; zOffset is then added, e.g. below
			// tiles with offset 2 gives 6.
			int z = aboveTiles ? 28800 + 49 : 4;
			z += zOffset;
			Panoramas.Add(new Panorama(_screen, texture, scrollSpeed, true, z, color, affectedByTint));
		}

		private PanoramaCloudManager _panoramaCloudManager;
		private TileCloudManager _tileCloudManager;

		public void PanoramaChanged(string newPanoramaName)
		{
			_panoramaCloudManager.PanoramaChanged(newPanoramaName);
			_tileCloudManager.PanoramaChanged(newPanoramaName);
		}
		
		/// <summary>
		/// Both cloud managers receive this map and the screen passed in, not the stored _screen.
		/// </summary>
		public void UpdateClouds(GameScreen screen)
		{
			_panoramaCloudManager.Update(this, screen);
			_tileCloudManager.Update(this, screen);
		}

		public void UpdatePanoramas()
		{
			for (int i = 0; i < Panoramas.Count; i++)
			{
				Panoramas[i].Update(this, _screen);
			}
		}

		#region Timer

		public void SetTimer(int seconds)
		{
			_timer.SetTime(seconds);
		}

		public void StartTimer()
		{
			_timer.Start();
		}

		public void StopTimer()
		{
			_timer.Stop();
		}

		#endregion

		public void AddScreenX(ref int screenX, ref int inc)
		{
			// Positions use 16 units per pixel and 16 pixels per tile, so a map's full width is
			// Width * 256. The result is clamped so the view stays inside the map, shifted by
			// MinScreenX. A map narrower than the screen is pinned instead: a 10-tile map on a
			// 20-tile screen gives (10 - 20) * 16 = -160, then rounded by the WorldPixelSize
			// remainder. A map less than 17/16 of the screen width is fixed at |MinScreenX * 16|.
			// inc is never changed.
			int max_x = Width * 16 * 16;
			int newScreenX = Mathf.Clamp(screenX + inc, -1 * GameScreen.MinScreenX * 16, max_x - GameScreen.Width * 16 - GameScreen.MinScreenX * 16);
			screenX = newScreenX;
			if (Width < GameScreen.Width / 16)
			{
				float narrowScreenX = (Width - GameScreen.Width / 16f) * 16f;
				narrowScreenX = narrowScreenX - narrowScreenX % PlayerSettings.WorldPixelSize;
				screenX = (int)narrowScreenX;
			}
			else if (max_x < GameScreen.Width * 17)
			{
				screenX = Mathf.Abs(GameScreen.MinScreenX * 16);
			}
		}

		public void AddScreenY(ref int screen_y, ref int inc)
		{
			// Clamps between 0 and the map height minus the screen, e.g. Height 20 with
			// GameScreen.Height 240 gives 5120 - 3840 = 1280. A map shorter than the screen stays
			// at 0.
			int min_y = 0;
			int max_y = Height * 16 * 16;
			int newScreenY = Mathf.Clamp(screen_y + inc, min_y, max_y - GameScreen.Height*16 + min_y);
			screen_y = newScreenY;
			if (max_y < GameScreen.Height * 16)
			{
				screen_y = min_y;
			}
		}

		public bool IsValid(int x, int y)
		{
			return x >= 0 && x < Width && y >= 0 && y < Height;
		}

		/// <summary>
		/// Per XwithDirection and YwithDirection, direction 0 is up, 1 right, 2 down and 3 left,
		/// mapped to passage bits 8, 4, 1 and 2. Any other value gives 0, which fails every passage
		/// test.
		/// </summary>
		private int DirToMask(int d)
		{
			switch (d)
			{
				case 2: return 1;
				case 0: return 8;
				case 3: return 2;
				case 1: return 4;
				default: return 0;
			}
		}

		/// <summary>
		/// Considers only an active, non-through event other than self that lies on the source or
		/// target row and column. A non-player mover is blocked when either side forbids overlap on
		/// the target tile, and any mover is blocked by a same-layer event on the target.
		/// </summary>
		private CollisionResult TestCollisionDuringMove(int x, int y, int new_x, int new_y, int d, GameCharacter self, GameEvent other)
		{
			if (other != null && other.Active && self != other && !other.Through &&
					(other.X == x || other.X == new_x) &&
					(other.Y == y || other.Y == new_y))
			{
				if (self != MainData.GamePlayer)
				{
					if ((other.X == new_x) && (other.Y == new_y))
					{
						if (self.IsOverlapForbidden || other.IsOverlapForbidden)
						{
							return CollisionResult.Collision;
						}
					}
				}

				if ((other.X == new_x) && (other.Y == new_y))
				{
					if (self.EventLayer == other.EventLayer)
					{
						return CollisionResult.Collision;
					}
				}

				// An upper-layer event whose tile has 0x10 clear lets the mover leave its tile if
				// the tile allows direction d. It lets the mover enter the event's tile if the
				// tile allows the reverse direction. In every other case it blocks.
				if (other.EventLayer == EventLayer.UpperLayer)
				{
					int tile_id = other.TileId;
					if ((UpperLayerPassages[tile_id] & 0x10) == 0)
					{
						if (other.IsInPosition(x, y) && (UpperLayerPassages[tile_id] & DirToMask(d)) != 0)
						{
							return CollisionResult.CanStepOffCurrentTile;
						}
						else if (other.IsInPosition(new_x, new_y) && (UpperLayerPassages[tile_id] & DirToMask((int)self.ReverseDirection((Direction)d))) != 0)
						{
							return CollisionResult.CanStepOntoNewTile;
						}
						else
						{
							return CollisionResult.Collision;
						}
					}
				}
			}

			return CollisionResult.NoCollision;
		}

		/// <summary>
		/// Used when a char wants to move 1 square in a direction.  Tests
		/// if it's possible.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="d"></param>
		/// <param name="self"></param>
		/// <returns></returns>
		public bool MakeWay(int x, int y, int d, GameCharacter self, bool through)
		{
			// A target outside the map is answered only by CanMoveOutsideMapBounds; through skips
			// every remaining check.
			int new_x = XwithDirection(x, d);
			int new_y = YwithDirection(y, d);

			if (!IsValid(new_x, new_y))
			{
				return self.CanMoveOutsideMapBounds;
			}

			if (through)
			{
				return true;
			}

			bool canStepOffCurrentTile = false;
			bool canStepOntoNewTile = false;

			for (int i = 0; i < Events.Length; i++)
			{
				CollisionResult eventCollision = TestCollisionDuringMove(x, y, new_x, new_y, d, self, Events[i]);
				if (eventCollision == CollisionResult.Collision)
				{
					// A blocking event gets one parallel update and is tested again, so an event
					// that moves away this frame no longer blocks.
					Events[i].UpdateParallel(false);
					if (TestCollisionDuringMove(x, y, new_x, new_y, d, self, Events[i]) == CollisionResult.Collision)
					{
						return false;
					}
				}
				else if (eventCollision == CollisionResult.CanStepOffCurrentTile)
				{
					canStepOffCurrentTile = true;
				}
				else if (eventCollision == CollisionResult.CanStepOntoNewTile)
				{
					canStepOntoNewTile = true;
				}
			}

			if (MainData.GamePlayer.X == new_x && MainData.GamePlayer.Y == new_y && !MainData.GamePlayer.Through)
			{
				// The player blocks only movers on the character layer; the player is updated
				// first and blocks only if still on the target afterwards.
				if (self.EventLayer == EventLayer.SameAsCharacters)
				{
					// Move player first, maybe causing us to detect a collision after the move.
					MainData.GamePlayer.Update();

					if (MainData.GamePlayer.X == new_x && MainData.GamePlayer.Y == new_y)
					{
						return false;
					}
				}
			}

			// The current tile must allow leaving in direction d, and the target tile must allow
			// entering from the reverse side; upper-layer event results can override either.
			// Moving right from (2,3) on a 20-wide map checks index 62 with bit 4 and index 63
			// with bit 2.
			bool currentTileIsPassable = (IsPassableTile(DirToMask(d), x + y * Width));
			bool targetTileIsPassable = (IsPassableTile(DirToMask((int)self.ReverseDirection((Direction)d)), new_x + new_y * Width));

			return (canStepOffCurrentTile || currentTileIsPassable) && (canStepOntoNewTile || targetTileIsPassable);
		}

		public bool IsPassable(int x, int y, int d, GameCharacter self_event)
		{
			// Tests one tile for direction d. An event on that tile can reject outright or set
			// eventBlocking. eventBlocking makes the method return true without the tile check:
			// this happens for a same-layer event when the caller already stands there, or for an
			// upper-layer event whose passage has the direction bit.
			if (!IsValid(x, y))
			{
				return false;
			}

			int bit = DirToMask(d);
			if (self_event != null)
			{
				bool eventBlocking = false;
				for (int i = 0; i < Events.Length; i++)
				{
					if (Events[i].X == x && Events[i].Y == y)
					{
						if (Events[i].Active && self_event != Events[i] && !Events[i].Through)
						{
							if (self_event != MainData.GamePlayer)
							{
								if (self_event.IsOverlapForbidden || Events[i].IsOverlapForbidden)
								{
									return false;
								}
							}

							if (Events[i].EventLayer == self_event.EventLayer)
							{
								if (self_event.IsInPosition(x, y))
								{
									eventBlocking = true;
								}
								else
								{
									return false;
								}
							}
							else if (Events[i].EventLayer == EventLayer.UpperLayer)
							{
								int tile_id = Events[i].TileId;
								if ((UpperLayerPassages[tile_id] & 0x10) == 0)
								{
									if ((UpperLayerPassages[tile_id] & bit) != 0)
									{
										eventBlocking = true;
									}
									else
									{
										return false;
									}
								}
							}
						}
					}
				}

				if (eventBlocking)
				{
					return true;
				}
			}

			return IsPassableTile(bit, x + y * Width);
		}

		public bool IsLandable(int x, int y, GameCharacter self_event)
		{
			if (!IsValid(x, y))
			{
				return false;
			}

			// The mask 0x0f passes if any direction bit is set. The first non-through event on the
			// tile decides: a character-layer event rejects, and an upper-layer event with a tile
			// answers from its passage entry. Otherwise the tile itself is checked.
			int bit = 0x0f;
			if (self_event != null)
			{
				for (int i = 0; i < Events.Length; i++)
				{
					if (Events[i] != self_event &&
													Events[i].IsInPosition(x, y) &&
													!Events[i].Through)
					{
						if (Events[i].EventLayer == EventLayer.SameAsCharacters)
						{
							return false;
						}

						if (Events[i].TileId >= 0 &&
														Events[i].EventLayer == EventLayer.UpperLayer)
						{
							int tile_id = Events[i].TileId;
							return (UpperLayerPassages[tile_id] & bit) != 0;
						}
					}
				}
			}
			return IsPassableTile(bit, x + y * Width);
		}

		public bool IsPassableTile(int bit, int tile_index)
		{
			// The upper layer is checked first, using its stored value minus BLOCK_F, e.g. 10005
			// reads entry 5. A missing direction bit rejects, and a clear 0x10 accepts. Otherwise
			// the lower value picks an entry: 5000 and above gives value - 5000 + 18; 4000 to 4999
			// gives (value - 4000) / 50 + 6; 3000 to 3999 gives (value - 3000) / 50 + 3; lower
			// values give value / 1000.
			if (tile_index < 0 || tile_index > Map.UpperLayerTiles.Length)
			{
				return false;
			}

			if (tile_index < Map.UpperLayerTiles.Length)
			{
				int tile_id = Map.UpperLayerTiles[tile_index] - BLOCK_F;
				int data = UpperLayerPassages[tile_id];
				if ((data & bit) == 0)
				{
					return false;
				}

				if ((data & 0x10) == 0)
				{
					return true;
				}

				data = Map.LowerLayerTiles[tile_index];
				if (data >= BLOCK_E)
				{
					tile_id = data - BLOCK_E + 18;
				}
				else if (data >= BLOCK_D)
				{
					// Example: 4120 gives entry 8 and sub-index 20; if entry 8 has 0x20, the tile
					// is passable because 20 is one of the listed sub-indexes.
					tile_id = (data - BLOCK_D) / 50 + 6;
					int index = (data - BLOCK_D) % 50;
					if ((LowerLayerPassages[tile_id] & 0x20) != 0 &&
						 ((index >= 20 && index <= 23) || (index >= 33 && index <= 37) || index == 42 || index == 43 || index == 45 || index == 46))
					{
						return true;
					}
				}
				else if (data >= BLOCK_C)
				{
					tile_id = (data - BLOCK_C) / 50 + 3;
				}
				else if (Map.LowerLayerTiles[tile_index] < BLOCK_C)
				{
					tile_id = data / 1000;
				}

				data = LowerLayerPassages[tile_id];

				return (data & bit) != 0;
			}
			else
			{
				return false;
			}
		}

		public bool IsCounter(int x, int y)
		{
			if (!IsValid(x, y)) return false;
			return false;
		}

		public int GetTerrainTag(int x, int y)
		{
			// Off-map positions return 9. The index bands differ from IsPassableTile: 2500 gives
			// 2, 3100 gives 4 + 50 / 50 = 5, 4120 gives 8, 5010 gives 28, and 5144 or more gives
			// 0.
			if (!IsValid(x, y))
			{
				return 9;
			}

			int data = Map.LowerLayerTiles[x + y * Width];
			int terrainTagIndex = (data < 3050) ? data / 1000 :
					  (data < 4000) ? 4 + (data - 3050) / 50 :
					  (data < 5000) ? 6 + (data - 4000) / 50 :
					  (data < 5144) ? 18 + (data - 5000) : 0;

			return Chipset.TerrainTagData[terrainTagIndex];
		}

		public int XwithDirection(int x, int direction)
		{
			// Direction 3 moves one column left and 1 one column right; YwithDirection moves down
			// for 2 and up for 0.
			return x + (direction == 3 ? -1 : direction == 1 ? 1 : 0);
		}

		public int YwithDirection(int y, int direction)
		{
			return y + (direction == 2 ? 1 : direction == 0 ? -1 : 0);
		}

		public int CheckEvent(int x, int y)
		{
			// Returns the Id of the first event in array order whose IsInPosition matches, whether
			// or not it is active, or 0 if none does.
			for (int i = 0; i < Events.Length; i++)
			{
				if (Events[i].IsInPosition(x, y))
				{
					return Events[i].Id;
				}
			}

			return 0;
		}

		public GameCharacter GetCharacter(int eventId)
		{
			// Ids above BLOCK_F are checked against CharacterEventIds: the player resolves to
			// GamePlayer, and vehicles and ThisEvent give null. Any other id, including unmatched
			// ones above BLOCK_F, falls through to GetEvent.
			if (eventId > BLOCK_F)
			{
				switch (eventId)
				{
					case (int)CharacterEventIds.Player: return MainData.GamePlayer;
					case (int)CharacterEventIds.Boat: return null;
					case (int)CharacterEventIds.Ship: return null;
					case (int)CharacterEventIds.Airship: return null;
					case (int)CharacterEventIds.ThisEvent: Logging.LogWarning("Cannot get character for 'This Event' when event ID is > 10000.  Pass the actual event ID into the GetCharacter method."); return null;
				}
			}
			return GetEvent(eventId);
		}

		public void ShowAnimation(int animationId, CharacterEventIds characterId)
		{
			ShowAnimation(animationId, (int)characterId, false);
		}

		public void ShowAnimation(int animationId, int characterId, bool screenScope)
		{
			// The save data is updated before the character is resolved, so the ids are stored
			// even when no character is found and nothing is shown.
			MainData.SaveData.Screen.ActiveAnimationId = animationId;
			MainData.SaveData.Screen.ActiveAnimationCharacterId = characterId;
			MainData.SaveData.Screen.ActiveAnimationIsScreenScope = screenScope;

			Data.Animation animation = Database.Animations.FirstOrDefault(x => x.Id == animationId);

			GameCharacter character = GetCharacter(characterId);
			if (character == null)
			{
				return;
			}

			// Screen-scope animations play at the fixed position 160,120; the others follow the
			// character. Both stay in _activeAnimations until Update removes them once done.
			if (screenScope)
			{
				_activeAnimations.Add(new BattleAnimation(_screen, animation, 160, 120, 27700));
			}
			else
			{
				_activeAnimations.Add(new MapBattleAnimation(_screen, animation, character));
			}
		}

		public bool IsBattleAnimationWaiting()
		{
			return _activeAnimations.Count > 0;
		}

		public GameEvent GetEvent(int eventId)
		{
			// Linear search returning the first event with a matching Id, or null.
			for (int i = 0; i < Events.Length; i++)
			{
				if (Events[i].Id == eventId)
				{
					return Events[i];
				}
			}

			return null;
		}

		public int GetMapIndex(MapSettings[] maps, int id)
		{
			for (int i = 0; i < maps.Length; i++)
			{
				if (maps[i].Id == id)
				{
					return i;
				}
			}

			return -1;
		}

		public void SetChipset(int id)
		{
			// The texture name and both passage tables are taken from the chipset found by id.
			Chipset = Database.Chipsets.FirstOrDefault(x => x.Id == id);

			ChipsetTextureName = Chipset.TextureName;
			LowerLayerPassages = Chipset.LowerPassability;
			UpperLayerPassages = Chipset.UpperPassability;
		}

		public void RegisterEventStarting(GameEvent ev)
		{
			// Registrations feed IsAnyEventStarting; SetupCommon empties the list on every map
			// change.
			_startingEvents.Add(ev);
		}

		public void UnregisterEventStarting(GameEvent ev)
		{
			_startingEvents.Remove(ev);
		}

		public void RegisterCommonEventRunning(GameCommonEvent ev)
		{
			_runningCommonEvents.Add(ev);
		}

		public void UnregisterCommonEventRunning(GameCommonEvent ev)
		{
			_runningCommonEvents.Remove(ev);
		}
		#endregion

		public void ClearPanoramas()
		{
			// Each panorama is disposed before the list is emptied.
			Panoramas.ForEach(x =>
			{
				x.Dispose();
			});

			Panoramas.Clear();
		}

		public void UpdateEventZValues()
		{
			// The index runs across the whole sorted list, so z values stay distinct even between
			// layers. The third entry (i = 2) on the character layer gets 8254; upper-layer
			// entries start from 1251 and the rest from 21800.
			_zSortingList.Sort(_zWeightComparer);

			for (int i = 0; i < _zSortingList.Count; i++)
			{
				int zStart = _zSortingList[i].EventLayer == EventLayer.UpperLayer ? 1251 : 
					_zSortingList[i].EventLayer == EventLayer.SameAsCharacters ? 8252 :
					21800;
				_zSortingList[i].Z = i + zStart;
			}
		}

		public void Update(bool parallelUpdate = false)
		{
			CreditsPageManager.Update();
			// Regardless of whether the map is transitioning, we should update the panorama and tint variables so these are synced up with current game state since transitions might use them.
			if (TransitionManager.IsTransitioning)
			{
				_screen.Update();
				return;
			}
			
			RecheckTriggers();

			for (int i = 0; i < _keyDisplays.Count; i++)
			{
				_keyDisplays[i].Update();
			}

			// Finished animations are disposed inside the loop but removed afterwards, so the list
			// is not changed while it is being iterated.
			List<BattleAnimation> animationsToRemove = null;
			for (int i = 0; i < _activeAnimations.Count; i++)
			{
				_activeAnimations[i].Update();

				if (_activeAnimations[i].IsDone)
				{
					if (animationsToRemove == null)
					{
						animationsToRemove = new List<BattleAnimation>();
					}

					animationsToRemove.Add(_activeAnimations[i]);
					_activeAnimations[i].Dispose();
				}
			}

			if (animationsToRemove != null)
			{
				_activeAnimations.RemoveAll(x => { return animationsToRemove.Contains(x); });
			}

			for (int i = 0; i < _runningCommonEvents.Count; i++)
			{
				// Sometimes common events become null during this update call.  I think it's related to the startup, so the missing common event reference still works fine.
				if (_runningCommonEvents[i] != null)
				{
					_runningCommonEvents[i].UpdateParallel();
				}
			}

			for (int i = 0; i < Events.Length; i++)
			{
				// Entries in Events can become null during this update call.
				if (Events[i] != null)
				{
					Events[i].UpdateParallel(parallelUpdate);
				}
			}

			// A parallel-only update stops after the parallel passes and the z re-sort.
			if (parallelUpdate) // Then we're done.
			{
				UpdateEventZValues();
				return;
			}

			if (_gameManager.StreamingPollManager != null)
			{
				_gameManager.StreamingPollManager.Update();
			}

			_timer.Update();

			for (int i = 0; i < Events.Length; i++)
			{
				if (Events[i] != null)
				{
					Events[i].CheckEventTriggers();
				}
			}

			// Captured before Interpreter.Update so MainEventDoneExecuting fires only on the frame
			// in which an interpreter that was running finishes.
			bool wasRunningInterpreterPreEvents = Interpreter.IsRunning;
			Interpreter.Update();

			if (wasRunningInterpreterPreEvents && Interpreter.DoneExecuting)
			{
				SceneMap.Instance.MainEventDoneExecuting();
			}

			MainData.GamePlayer.Update();

			for (int i = 0; i < Events.Length; i++)
			{
				if (Events[i] != null)
				{
					Events[i].Update();
				}
			}

			_screen.Update();
			// Reset each full update, then set again by any autorun common event whose interpreter
			// is still running.
			_anyAutorunCommonEventsRunning = false;
			#region Autorun common events

			for (int i = 0; i < _autorunCommonEvents.Count; i++)
			{
				if (_autorunCommonEvents[i] != null)
				{
					_autorunCommonEvents[i].Update();

					if (_autorunCommonEvents[i].InterpreterRunning)
					{
						_anyAutorunCommonEventsRunning = true;
					}
				}
			}
			#endregion Autorun common events
			// The second recheck picks up flags set during this frame's updates before the final z
			// re-sort.
			RecheckTriggers();

			UpdateEventZValues();
		}

		public void Dispose()
		{
			// Repeated calls return at once. The timer, border bars, panoramas, animations, key
			// displays, cloud managers and credits manager are released.
			if (_disposed)
			{
				return;
			}

			_disposed = true;
			_timer.Dispose();

			if (_leftBlackBar != null)
			{
				GameObject.Destroy(_leftBlackBar);
			}

			if (_rightBlackBar != null)
			{
				GameObject.Destroy(_rightBlackBar);
			}
			
			ClearPanoramas();

			foreach (BattleAnimation animation in _activeAnimations)
			{
				animation.Dispose();
			}

			_keyDisplays.ForEach(x => { x.Dispose(); });
			_panoramaCloudManager.Dispose();
			_tileCloudManager.Dispose();
			CreditsPageManager.Dispose();
		}

		GameScreen _screen;

		private bool _visible;
		/// <summary>
		/// Setting the property also updates the timer and every key display; SetupCommon writes
		/// the backing field directly.
		/// </summary>
		public bool Visible { get { return _visible; } set 
			{
				_visible = value;
				_timer.Visible = value;
				for (int i = 0; i < _keyDisplays.Count; i++)
				{
					_keyDisplays[i].Visible = value;
				}
			} 
		}

		/// <summary>
		/// Builds a new list from Events on each call, in array order. Besides the command pattern,
		/// an event must be active, have exactly one page with at least two commands, and be
		/// touch-triggered.
		/// </summary>
		public List<GameEvent> AllEnemyEvents
		{
			get
			{
				// All random monster fights have the same pattern.  The event's page has two command codes.  One is "Change Opacity" (or "Fade Out"), the other is "Start Battle".
				// We'll just hardcode this test since accessing the enemy events is specific to battle and therefore obfuscating this to the logic required here would just make everything less maintainable.
				return Events.Where(x => x.Active && x.Event != null && x.Event.EventPages != null
						 && x.Event.EventPages.Length == 1 && x.Event.EventPages[0].EventCommands != null
						 && x.Event.EventPages[0].EventCommands.Length >= 2
						 && (x.Event.EventPages[0].EventCommands[0].CommandCode == (int)EventCommandCodeEnum.ChangeOpacity
								|| x.Event.EventPages[0].EventCommands[0].CommandCode == (int)EventCommandCodeEnum.FadeOut)
						 && x.Event.EventPages[0].EventCommands[1].CommandCode == (int)EventCommandCodeEnum.StartBattle
						 && x.IsTouchTrigger).ToList();
			}
		}
	}
}
