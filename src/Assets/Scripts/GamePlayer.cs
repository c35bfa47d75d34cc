/*
 * Drives the player character each frame: it reads input to step, crawl, swim, wade, fly over the
 * map and land on glowing circles, and it starts events on or in front of its tile. UpdateLogic is
 * the hub. After blinking it runs a playing animation, the flight ascent, the descent or a landing
 * glide, and each of these ends the frame early; only otherwise does it handle touch events,
 * directional steps, menu keys and the action button. Steps go through MakeWay, which asks CanMove
 * about tile, event and terrain-tag passability and switches swimming and wading as the ground
 * type changes. Mode changes that play an animation are completed in EndAnimation, and crawling,
 * running, blinking and epilogue state are held in MainData switches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Audio;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Save;
using Assets.Scripts.Input;
using Assets.Scripts.Player;

namespace Assets.Scripts
{
	public class GamePlayer : GameCharacter
	{
		/// <summary>
		/// Switch numbers read and written through MainData.GetSwitch and SetSwitch; the properties
		/// below wrap them, so this state lives in MainData and not in fields of this object.
		/// </summary>
		public const int CRAWLING_SWITCH_ID = 64;
		public const int FLYING_UNLOCKED_SWITCH_ID = 4988;
		public const int BLINKING_ENABLED_SWITCH_ID = 6;
		public const int RUNNING_ENABLED_SWITCH = 62;
		public const int EPILOGUE_ACTIVE_SWITCH = 4979;

		/// <summary>
		/// Set by MakeWay when a player-input step is refused and IsStuck finds no open neighbour;
		/// UpdateLogic then calls FreeFromStuckSpot, which clears it.
		/// </summary>
		private bool _isStuck;

		/// <summary>
		/// Number of upcoming player-input steps that MakeWay forces to ignore passability;
		/// FreeFromStuckSpot sets it to 1 and each forced step takes one off.
		/// </summary>
		private int _temporaryThroughTilesRemaining;
		/// <summary>
		/// Remembers the debug Through toggle so that repeated presses flip Through on and off.
		/// </summary>
		private bool _debugOverrideThrough;

		/// <summary>
		/// Follows RemainingStep during a jump; set in BeginJump and refreshed by UpdateLogic while
		/// jumping or while it is still above zero.
		/// </summary>
		public int JumpStepRemaining;

		#region Touch event variables

		/// <summary>
		/// Map id and tile of the last spot where touch events were checked; UpdateLogic compares
		/// against them so that standing still does not retrigger touch events every frame.
		/// </summary>
		private int _previousTouchEventMapId;
		private Vector2? _previousTouchEventPosition;
		/// <summary>
		/// Ascent and descent counters fall from 256 to 0 by 8 per frame, so each lasts 32 frames,
		/// and they feed ScreenY and the shadow properties.
		/// </summary>
		public int FlyingRemainingAscent;
		public int FlyingRemainingDescent;
		/// <summary>
		/// Movement mode flags that pick speed, sprite and passability handling; GetSaveData and
		/// SetupAfterLoad carry them through saves.
		/// </summary>
		public bool IsSwimming;
		public bool IsWading;
		public bool IsWadingInBlood;
		public bool IsFlying;

		#endregion Touch event variables

		#region Properties

		/// <summary>
		/// True only when there is no step, jump, pending transition, route override or pending
		/// message.
		/// </summary>
		public bool IsMovable =>
			!IsMoving
			&& !IsJumping
			&& !TransitionManager.IsTransitionPending
			&& !MoveRouteOverridden
			&& !GameMessage.MessagePending
		;

		/// <summary>
		/// Flying needs the unlock switch on and the FlyingDisabled flag off.
		/// </summary>
		public bool CanFly => MainData.GetSwitch(FLYING_UNLOCKED_SWITCH_ID) && !MainData.PlayerData.FlyingDisabled;
		public bool CanSwim => !MainData.PlayerData.SwimmingDisabled;
		public bool CanWade => !MainData.PlayerData.WadingDisabled;
		protected override int ZWeightOffset => 1;

		/// <summary>
		/// While set, Visible reads false and any write to it stores false.
		/// </summary>
		public bool ForceInvisible { get; set; }

		public override bool Visible
		{
			get
			{
				if (ForceInvisible)
				{
					return false;
				}

				return base.Visible;
			}
			set { base.Visible = !ForceInvisible && value; }
		}

		/// <summary>
		/// Swimming (16) and flying (34) replace the base stepping speed; swimming is tested first,
		/// so it wins if both flags are set.
		/// </summary>
		public override int GetSteppingSpeed()
		{
			if (IsSwimming)
			{
				return 16;
			}

			if (IsFlying)
			{
				return 34;
			}

			return base.GetSteppingSpeed();
		}

		/// <summary>
		/// Flying forces IsAnimated true whatever the base result is.
		/// </summary>
		public override bool IsAnimated => base.IsAnimated || IsFlying;

		public bool IsCrawlingLocked;
		/// <summary>
		/// The crawl toggle is refused in water, while wading, while flying, or when PlayerData
		/// disables crawling.
		/// </summary>
		bool CanCrawl => !IsSwimming && !IsWading && !IsFlying && !MainData.PlayerData.CrawlingDisabled;

		/// <summary>
		/// Seconds left in the current blink or open-eye period, counted down by UpdateBlinking
		/// with GameTime.DeltaTime.
		/// </summary>
		private float _blinkingCooldownRemaining;
		private bool _isBlinking;

		public bool BlinkingEnabled
		{
			get { return MainData.GetSwitch(BLINKING_ENABLED_SWITCH_ID); }
			set { MainData.SetSwitch(BLINKING_ENABLED_SWITCH_ID, value); }
		}

		public bool EpilogueActive
		{
			get { return MainData.GetSwitch(EPILOGUE_ACTIVE_SWITCH); }
			set { MainData.SetSwitch(EPILOGUE_ACTIVE_SWITCH, value); }
		}

		public bool IsCrawling
		{
			get { return MainData.GetSwitch(CRAWLING_SWITCH_ID); }
			set { MainData.SetSwitch(CRAWLING_SWITCH_ID, value); }
		}

		public bool IsRunning
		{
			get { return MainData.GetSwitch(RUNNING_ENABLED_SWITCH); }
			set { MainData.SetSwitch(RUNNING_ENABLED_SWITCH, value); }
		}

		/// <summary>
		/// Picks the frame index for the current mode in a fixed priority: flying, the epilogue
		/// states, crawling, wading, blood wading, swimming, running, then normal, with blinking
		/// choosing the alternate frame. For example, running outside the epilogue gives 2 with
		/// eyes open and 0 while blinking; the blinking case is paired with the "Lita3" sheet from
		/// DefaultSpriteName.
		/// </summary>
		private int DefaultSpriteIndex
		{
			get
			{
				if (IsFlying)
				{
					return 4;
				}

				if (EpilogueActive)
				{
					if (IsCrawling)
					{
						return 6;
					}

					if (IsSwimming)
					{
						return _isBlinking ? 5 : 4;
					}
					if (IsRunning)
					{
						return _isBlinking ? 1 : 0;
					}
					// Epilogue normal
					return _isBlinking ? 1 : 0;
				}

				if (IsCrawling)
				{
					return 6;
				}

				if (IsWading)
				{
					return _isBlinking ? 4 : 0;
				}

				if (IsWadingInBlood)
				{
					return _isBlinking ? 5 : 1;
				}

				if (IsSwimming)
				{
					return _isBlinking ? 1 : 0;
				}

				if (IsRunning)
				{
					return _isBlinking ? 0 : 2;
				}

				// Normal
				return _isBlinking ? 1 : 0;
			}
		}

		/// <summary>
		/// Follows the same priority as DefaultSpriteIndex, because every mode change sets both
		/// together; wading and blood wading share one sheet and differ only by index (0/4 against
		/// 1/5).
		/// </summary>
		private string DefaultSpriteName
		{
			get
			{
				if (IsFlying)
				{
					return "Lita2";
				}

				if (EpilogueActive)
				{
					if (IsCrawling)
					{
						return "Epilogue_Lita";
					}

					if (IsSwimming)
					{
						return "Epilogue_Lita";
					}

					return IsRunning ? "Epilogue_Lita2" : "Epilogue_Lita";
				}

				if (IsCrawling)
				{
					return "Lita";
				}

				if (IsWading || IsWadingInBlood)
				{
					return "LitaWading";
				}

				if (IsSwimming)
				{
					return "Lita2";
				}

				if (_isBlinking && IsRunning)
				{
					return "Lita3";
				}

				return "Lita";
			}
		}

		/// <summary>
		/// While flying, any name other than the flying default is dropped, so Refresh or event
		/// graphic changes cannot replace the flying sprite; the SpriteIndex setter below works the
		/// same way.
		/// </summary>
		public override string SpriteName
		{
			get => base.SpriteName;
			set
			{
				if (IsFlying && value != DefaultSpriteName)
				{
					return;
				}

				base.SpriteName = value;
			}
		}

		public override int SpriteIndex
		{
			get => base.SpriteIndex;
			set
			{
				if (IsFlying && value != DefaultSpriteIndex)
				{
					return;
				}

				base.SpriteIndex = value;
			}
		}

		/// <summary>
		/// Set for steps that come from directional input or FreeFromStuckSpot, and cleared by
		/// UpdateLogic once movement stops. MakeWay grants temporary Through and runs its stuck
		/// check only while this is true.
		/// </summary>
		public bool IsMovingDueToPlayerInput { get; private set; }

		/// <summary>
		/// Event triggers are blocked while flying, while Through is on, and while a player
		/// animation plays.
		/// </summary>
		public bool CanTriggerEvents
		{
			get { return !IsFlying && !Through && !AnimationActive; }
		}

		/// <summary>
		/// The ascent fades the shadow from 0.8 down to 0.4, the descent brings it back from 0.4 to
		/// 0.8, steady flight holds 0.4, and on the ground it is 0. For example,
		/// FlyingRemainingAscent 128 gives 128/256*0.4+0.4 = 0.6.
		/// </summary>
		public float AirshipShadowOpacity
		{
			get
			{
				const float maxOpacity = 0.8f;

				if (FlyingRemainingAscent > 0)
				{
					return FlyingRemainingAscent / 256f * maxOpacity / 2f + maxOpacity / 2f;
				}

				if (FlyingRemainingDescent > 0)
				{
					return (1f - FlyingRemainingDescent / 256f) * maxOpacity / 2f + maxOpacity / 2f;
				}

				if (!IsFlying)
				{
					return 0f;
				}

				return maxOpacity / 2f;
			}
		}

		/// <summary>
		/// During ascent or descent the shadow is drawn at base ScreenY minus 16, the full lift of
		/// FLYING_HEIGHT/16 pixels, while the player's own ScreenY moves; at other times it follows
		/// ScreenY.
		/// </summary>
		public int AirshipShadowY
		{
			get
			{
				if (FlyingRemainingAscent > 0 || FlyingRemainingDescent > 0)
				{
					return base.ScreenY - 16;
				}

				return ScreenY;
			}
		}

		/// <summary>
		/// Adds the flight sub-tile offsets, which UpdateAirshipMovement wraps at ±256 per tile, to
		/// the base position.
		/// </summary>
		public override int RealX => base.RealX + FlyingOffsetX;

		public override int RealY => base.RealY + FlyingOffsetY;

		/// <summary>
		/// Lifts the sprite by height/16 pixels. The ascent raises the height from 0 to 256, the
		/// descent lowers it from 256 to 0, and steady flight holds 256. For example,
		/// FlyingRemainingAscent 64 gives a height of 192 and a 12 pixel lift, and steady flight
		/// gives 16.
		/// </summary>
		public override int ScreenY
		{
			get
			{
				var height = FlyingRemainingAscent > 0
					? FLYING_HEIGHT - FlyingRemainingAscent
					: FlyingRemainingDescent > 0
						? FlyingRemainingDescent
						: IsFlying ? FLYING_HEIGHT : 0;
				height /= 16;
				return base.ScreenY - height;
			}
		}

		/// <summary>
		/// True only while a move route override holds at least one command that matches the id
		/// thresholds below; while this or IsMoving is true, UpdateLogic ignores the action button.
		/// </summary>
		public bool HasActiveMoveRoute
		{
			get
			{
				if (!MoveRouteOverridden)
				{
					return false;
				}

				for (var i = 0; i < MoveRoute.MoveCommands.Length; i++)
				{
					var command = (int)MoveRoute.MoveCommands[i].MoveRouteCommand;
					// The tests run in order and any match returns true; in effect, any command
					// whose id is 24 or below counts as active.
					if (command <= MoveForwardCommandId
						|| (command <= TurnAwayFromPlayerMoveCommandId && MoveFrequency < 8)
						|| command <= JumpMoveCommandId
						|| command <= WaitMoveCommandId)
					{
						return true;
					}
				}

				return false;
			}
		}

		#endregion Properties

		/// <summary>
		/// Starts facing down at speed 4 on the character layer with full swim resistance. The
		/// animation sprite is looked up by scene object name only while the static field is null,
		/// so all instances share it.
		/// </summary>
		public GamePlayer(GameMap gameMap, GameScreen screen)
			: base(gameMap, screen)
		{
			Direction = (int)Data.Direction.Down;
			MoveSpeed = 4;
			EventLayer = EventLayer.SameAsCharacters;

			_beginSwimmingResistanceRemaining = BEGIN_SWIMMING_RESISTANCE;

			if (_animatedSprite == null)
			{
				_animatedSprite = GameObject.Find("Player Animation Sprite");
			}
		}

		/// <summary>
		/// Every position change, including tile crossings while flying and the jumps in
		/// BeginSwimming and EndSwimming, also refreshes nearby gathering node animations.
		/// </summary>
		protected override void SetPosition(int x, int y)
		{
			base.SetPosition(x, y);

			ToggleNearbyGatheringNodeAnimations();
		}

		public override void MoveTo(int x, int y)
		{
			base.MoveTo(x, y);

			// Ensure that the screen chases onto the player after this has occurred
			GameScreen.ForceCenterOnPlayerOnNextFrame = true;
		}

		#region Pathfinding

		/// <summary>
		/// Reads one map cell into the passability and terrain data used by CanMove and
		/// IsTilePassable; a cell outside the map returns all zeros and no upper tile.
		/// </summary>
		private void GetTilePassability(int tileX, int tileY,
										out int lowerTilePassability, out int lowerTileTerrainTag,
										out int upperTilePassability,
										out bool upperTileIsCounter, out bool hasUpperTile)
		{
			if (tileX < 0 || tileY < 0 || tileX >= GameMap.Width || tileY >= GameMap.Height)
			{
				lowerTilePassability = 0x0;
				upperTilePassability = 0x0;
				lowerTileTerrainTag = 0x0;
				upperTileIsCounter = false;
				hasUpperTile = false;
				return;
			}

			// Cells are stored row by row: cell (3, 2) on a map 20 wide is index 43.
			var offset = (tileX + (tileY * GameMap.Width));
			var lowerTileId = GameMap.Map.LowerLayerTiles[offset];
			lowerTilePassability = GetLowerTilePassability(lowerTileId);

			// Maps the lower tile id to a row of the chipset terrain tag table by id range. For
			// example, 4120 gives 6 + 120/50 = 8 and 5010 gives 18 + 10 = 28; ids of 5144 and
			// above fall back to row 0.
			int terrainTagRow;
			if (lowerTileId < 3050)
			{
				terrainTagRow = lowerTileId / 1000;
			}
			else if (lowerTileId < 4000)
			{
				terrainTagRow = 4 + ((lowerTileId - 3050) / 50);
			}
			else if (lowerTileId < 5000)
			{
				terrainTagRow = 6 + ((lowerTileId - 4000) / 50);
			}
			else if (lowerTileId < 5144)
			{
				terrainTagRow = 18 + (lowerTileId - 5000);
			}
			else
			{
				terrainTagRow = 0;
			}

			lowerTileTerrainTag = GameMap.Chipset.TerrainTagData[terrainTagRow];

			var upperLayerPassages = GameMap.UpperLayerPassages;
			// Upper ids are offset by 10000; an id of exactly 10000 reads index 0 and leaves
			// hasUpperTile false.
			var upperTileId = GameMap.Map.UpperLayerTiles[offset] - 10000;
			hasUpperTile = upperTileId > 0;
			upperTilePassability = upperLayerPassages[upperTileId];
			// Filled from the 64 bit of the upper passage entry; CanMove recomputes its own
			// counter values afterwards.
			upperTileIsCounter = (upperTilePassability & CRAWLING_SWITCH_ID) != 0;
		}

		/// <summary>
		/// Folds a lower tile id into a row of the lower passage table by id range.
		/// </summary>
		private int GetLowerTilePassability(int lowerTileId)
		{
			var tilePassageTable = GameMap.LowerLayerPassages;
			var swimmingTile = false;

			if (lowerTileId >= 5000)
			{
				lowerTileId -= 5000;
				lowerTileId += 18;
			}
			else if (lowerTileId >= 4000)
			{
				// In the 4000 band each row covers 50 ids and item is the position inside the row;
				// for example, 4121 gives row 8 and item 21.
				var item = (lowerTileId - 4000) % 50;
				lowerTileId = ((lowerTileId - 4000) / 50) + 6;

				// When the row's entry has bit 32 and the item is one of the listed positions, 15
				// is returned, which sets all four direction bits, so CanMove finds no lower-layer
				// edge blocked.
				if ((tilePassageTable[lowerTileId] & 32) != 0 &&
					((item >= 20 && item <= 23) ||
									(item >= 33 && item <= 37) || item == 42 || item == 43 || item == 45 ||
									item == 46))
				{
					swimmingTile = true;
				}
			}
			else if (lowerTileId >= 3000)
			{
				lowerTileId = ((lowerTileId - 3000) / 50) + 3;
			}
			else if (lowerTileId < 3000)
			{
				lowerTileId /= 1000;
			}

			if (swimmingTile)
			{
				return 15;
			}

			return (tilePassageTable[lowerTileId]);
		}

		/// <summary>
		/// Used for tile graphics carried by events, whose TileId indexes the upper passage table
		/// directly.
		/// </summary>
		private int GetUpperLayerTilePassability(int tileId)
		{
			var tilePassageTable = GameMap.UpperLayerPassages;
			return (tilePassageTable[tileId]);
		}

		/// <summary>
		/// Decides whether one step from the given tile in the given direction is allowed, and
		/// reports through the ref flags the swimming and wading state the step leads to. A false
		/// result with blockedByMovableEvent set means a non-fixed event with a sprite is in the
		/// way. Passage bits are read per edge: 0x02 left, 0x04 right, 0x08 up, 0x01 down, and a
		/// cleared bit blocks that edge.
		/// </summary>
		private bool CanMove(int currentTileX, int currentTileY, Direction direction, bool through, bool canSwim, bool canWade, ref bool isSwimming, ref bool isWading, ref bool isWadingInBlood, ref bool blockedByMovableEvent)
		{
			// The logging below runs only when this local is true.
			var debugLogPathFinding = false;

			#region Check tiles and events

			bool swimmingException;

			int leftRightOffset;
			// Diagonals give both an x and a y offset; for example, UpLeft from (5, 5) targets (4,
			// 4).
			switch (direction)
			{
				case Data.Direction.Left:
				case Data.Direction.DownLeft:
				case Data.Direction.UpLeft:
					leftRightOffset = -1;
					break;
				case Data.Direction.Right:
				case Data.Direction.DownRight:
				case Data.Direction.UpRight:
					leftRightOffset = 1;
					break;
				default:
					leftRightOffset = 0;
					break;
			}

			var nextTileX = currentTileX + leftRightOffset;

			int upDownOffset;
			switch (direction)
			{
				case Data.Direction.Up:
				case Data.Direction.UpLeft:
				case Data.Direction.UpRight:
					upDownOffset = -1;
					break;
				case Data.Direction.Down:
				case Data.Direction.DownLeft:
				case Data.Direction.DownRight:
					upDownOffset = 1;
					break;
				default:
					upDownOffset = 0;
					break;
			}

			var nextTileY = currentTileY + upDownOffset;

			// Check area boundaries
			if (nextTileX < 0
				|| nextTileY < 0
				|| nextTileX >= GameMap.Width
				|| nextTileY >= GameMap.Height)
			{
				if (debugLogPathFinding)
				{
					Logging.LogMessage("Blocked: outside map bounds");
				}

				// An off-map target is decided entirely by CanMoveOutsideMapBounds, before Through
				// is considered.
				return CanMoveOutsideMapBounds;
			}

			// Ignore events and tile passability if moving Through
			if (through)
			{
				return true;
			}
			#endregion

			#region Determine tiles with events on them at the current location and target location
			// Keeps the TileId of the last event on each tile that is not above characters, so
			// that a tile graphic carried by an event can stand in for the map's upper tile in the
			// checks below.
			var tileWithEventOnItAtCurrentLocation = 0;
			var events = GameMap.GetEventsAtTile(currentTileX, currentTileY);
			for (var i = 0; i < events.Count; i++)
			{
				if (events[i].EventLayer != EventLayer.AboveCharacters)
				{
					tileWithEventOnItAtCurrentLocation = events[i].TileId;
				}
			}

			var tileWithEventOnItAtTargetLocation = 0;
			events = GameMap.GetEventsAtTile(nextTileX, nextTileY);
			for (var i = 0; i < events.Count; i++)
			{
				if (events[i].EventLayer != EventLayer.AboveCharacters)
				{
					tileWithEventOnItAtTargetLocation = events[i].TileId;
					if (events[i].EventLayer == EventLayer.SameAsCharacters
						&& events[i].Visible
						&& !events[i].Through)
					{
						// The blocking event is updated once before its position is checked again,
						// so the position test uses its state after that update.
						events[i].UpdateParallel(false);
						if (events[i].X == nextTileX && events[i].Y == nextTileY)
						{
							if (debugLogPathFinding)
							{
								Logging.LogMessage("Blocked: event, vis: " + events[i].Visible + " spriteName: " + events[i].SpriteName + " ID: " + events[i].Id + " x: " + nextTileX + " y: " + nextTileY);
							}

							// Only an event that has a sprite and is not fixed in place counts as
							// movable, which lets IsStuck treat it as a temporary blocker.
							blockedByMovableEvent = !string.IsNullOrEmpty(events[i].SpriteName)
								&& events[i].MoveType != MoveType.FixedSpot;

							return false;
						}
					}
				}
			}

			#endregion

			#region Get passability and terrain tags for the current tile and target tile

			int currentTileLowerPassability;
			var currentTileTerrainTag = 0;
			var currentTileUpperPassability = 0;
			var currentTileIsCounter = false;
			var currentTileHasUpperLayer = false;

			GetTilePassability(currentTileX, currentTileY,
					out currentTileLowerPassability, out currentTileTerrainTag,
					out currentTileUpperPassability, out currentTileIsCounter, out currentTileHasUpperLayer);

			// An event's tile graphic replaces the current tile's upper passability only when its
			// 0x10 bit is clear, and the tile then counts as having an upper layer.
			if (tileWithEventOnItAtCurrentLocation > 0)
			{
				var tileWithEventUpperPassability = GetUpperLayerTilePassability(tileWithEventOnItAtCurrentLocation);

				if ((tileWithEventUpperPassability & 16) == 0)
				{
					currentTileUpperPassability = tileWithEventUpperPassability;
					currentTileIsCounter = (currentTileUpperPassability & CRAWLING_SWITCH_ID) != 0;
					currentTileHasUpperLayer = true;
				}
			}

			// These flags are true only for diagonals; on the destination tile they skip the edge
			// checks on both axes of a diagonal move.
			var currentTileMovingUp = direction == Data.Direction.UpLeft || direction == Data.Direction.UpRight;
			var currentTileMovingDown = direction == Data.Direction.DownLeft || direction == Data.Direction.DownRight;
			var currentTileMovingLeft = direction == Data.Direction.DownLeft || direction == Data.Direction.UpLeft;
			var currentTileMovingRight = direction == Data.Direction.DownRight || direction == Data.Direction.UpRight;

			// True when the lower layer blocks leaving the current tile on an axis of travel; for
			// a diagonal, a block on either axis counts.
			var currentTileIsPassable =
				(leftRightOffset < 0 && (currentTileLowerPassability & 0x02) == 0)
				|| (leftRightOffset > 0 && (currentTileLowerPassability & 0x04) == 0)
				|| (upDownOffset < 0 && (currentTileLowerPassability & 0x08) == 0)
				|| (upDownOffset > 0 && (currentTileLowerPassability & 0x01) == 0);

			// Shallow water
			if (currentTileTerrainTag == 0x65 || currentTileTerrainTag == 0x66)
			{
				// Shallow water tags ignore the lower layer's edge bits when leaving the tile.
				currentTileIsPassable = false;
			}

			// True when the upper layer blocks leaving on an axis of travel, which ends the check
			// at once.
			var currentTileUpperIsPassable =
				(leftRightOffset < 0 && (currentTileUpperPassability & 0x02) == 0)
				|| (leftRightOffset > 0 && (currentTileUpperPassability & 0x04) == 0)
				|| (upDownOffset < 0 && (currentTileUpperPassability & 0x08) == 0)
				|| (upDownOffset > 0 && (currentTileUpperPassability & 0x01) == 0);

			// An upper layer with a clear 0x10 bit lets the step leave even when the lower layer
			// blocks it.
			var currentTileUpperIsPassablePart2 = (currentTileHasUpperLayer &&
										   (currentTileUpperPassability & 0x10) == 0);
			if (currentTileUpperIsPassable)
			{
				if (debugLogPathFinding)
				{
					Logging.LogMessage("Blocked: current tile upper passability");
				}
				return false;
			}

			// When swimming is allowed, a water tile's own lower bits never block leaving it.
			if (canSwim && currentTileTerrainTag == 0x05) // Watertile
			{
				currentTileIsPassable = false;
			}

			var isDestinationWaterTile = false;

			if (currentTileIsPassable)
			{
				if (!currentTileUpperIsPassablePart2)
				{
					if (debugLogPathFinding)
					{
						Logging.LogMessage("Blocked: current tile lower passability");
					}
					return false;
				}
				// Records that the step may leave only because of the upper-layer override; a
				// swimming change on such a step is refused below.
				isDestinationWaterTile = canSwim;
			}

			var nextTileTerrainTag = 0;
			// The destination's data is written into the same variables used for the current tile,
			// so from here on they describe the target.
			GetTilePassability(nextTileX, nextTileY,
					out currentTileLowerPassability, out nextTileTerrainTag,
					out currentTileUpperPassability, out currentTileIsCounter, out currentTileHasUpperLayer);

			// The same event tile override as for the current tile.
			if (tileWithEventOnItAtTargetLocation > 0 && (GetUpperLayerTilePassability(tileWithEventOnItAtTargetLocation) & 16) == 0)
			{
				currentTileUpperPassability = GetUpperLayerTilePassability(tileWithEventOnItAtTargetLocation);
				currentTileIsCounter = (currentTileUpperPassability & CRAWLING_SWITCH_ID) != 0;
				currentTileHasUpperLayer = true;
			}

			// True when the destination's lower layer blocks entry through the edge facing the
			// mover, which is the opposite side: moving Right checks the target's 0x02 bit.
			// Diagonal moves skip all four tests because the flags above cover both of their axes.
			var nextTileMovingUp = (!currentTileMovingLeft && leftRightOffset < 0 && (currentTileLowerPassability & 0x04) == 0)
				|| (!currentTileMovingRight && leftRightOffset > 0 && (currentTileLowerPassability & 0x02) == 0)
				|| (!currentTileMovingUp && upDownOffset < 0 && (currentTileLowerPassability & 0x01) == 0)
				|| (!currentTileMovingDown && upDownOffset > 0 && (currentTileLowerPassability & 0x08) == 0);

			// Shallow water
			if (nextTileTerrainTag == 0x65 || nextTileTerrainTag == 0x66)
			{
				nextTileMovingUp = false;
			}

			// The same test on the destination's upper layer; a block here ends the check.
			var nextTileMovingDown = (!currentTileMovingLeft && leftRightOffset < 0 && (currentTileUpperPassability & 0x04) == 0)
				|| (!currentTileMovingRight && leftRightOffset > 0 && (currentTileUpperPassability & 0x02) == 0)
				|| (!currentTileMovingUp && upDownOffset < 0 && (currentTileUpperPassability & 0x01) == 0)
				|| (!currentTileMovingDown && upDownOffset > 0 && (currentTileUpperPassability & 0x08) == 0);

			// True when the destination has an upper layer whose 0x10 bit is clear; such a tile
			// allows entry even where the lower layer blocks it.
			var nextTileIsCounter = (currentTileHasUpperLayer && (currentTileUpperPassability & 0x10) == 0);

			if (nextTileMovingDown)
			{
				if (debugLogPathFinding)
				{
					Logging.LogMessage("Blocked: destination tile upper passability");
				}
				return false;
			}

			// When not already swimming, a water tile under such an upper layer is treated as
			// plain ground, so walking onto it does not start a swim.
			if ((isSwimming == false) && (nextTileTerrainTag == 5) && (nextTileIsCounter))
			{
				nextTileTerrainTag = 0x0;
			}

			if (canSwim && nextTileTerrainTag == 5) // Watertile
			{
				nextTileMovingUp = false;
			}

			// A change happens when swimming is allowed and the target's water tag differs from
			// the current swim state, in either direction.
			var isSwimmingChange = false;
			if (canSwim)
			{
				if (isSwimming && nextTileTerrainTag != 5) // Watertile
				{
					isSwimmingChange = true;
				}

				else if (!isSwimming && nextTileTerrainTag == 5) // Watertile
				{
					isSwimmingChange = true;
				}
			}

			if (isSwimmingChange && isDestinationWaterTile)
			{
				if (debugLogPathFinding)
				{
					Logging.LogMessage("Blocked due to invalid swimming change (lower layer passability of current tile)");
				}
				return false;
			}

			if (isSwimmingChange && nextTileIsCounter && (nextTileMovingDown || nextTileMovingUp))
			{
				if (debugLogPathFinding)
				{
					Logging.LogMessage("Blocked due to invalid swimming change (upper layer passability of dest tile)");
				}
				return false;
			}

			// Keeps the raw change for the lower-layer test below, while water under such an upper
			// tile cancels the mode change itself.
			swimmingException = isSwimmingChange;
			if (nextTileIsCounter && nextTileTerrainTag == 5)
			{
				isSwimmingChange = false;
			}

			if (nextTileIsCounter)
			{
				if (nextTileMovingDown)
				{
					if (debugLogPathFinding)
					{
						Logging.LogMessage("Blocked: destination tile upper passability");
					}
					return false;
				}
				if (swimmingException && nextTileMovingUp)
				{
					if (debugLogPathFinding)
					{
						Logging.LogMessage("Blocked due to invalid swimming change (lower layer passability of dest tile)");
					}
					return false;
				}
			}
			else
			if (nextTileMovingUp)
			{
				if (debugLogPathFinding)
				{
					Logging.LogMessage("Blocked: destination tile lower passability");
				}
				return false;
			}

			#endregion

			#region Handle changes in swimming, wading, and wading in blood

			// With no mode change, shallow tags 101 and 102 need wading to be allowed; they then
			// set wading or blood wading unless an upper layer with a clear 0x10 bit covers the
			// tile.
			if (!isSwimmingChange)
			{
				if ((nextTileTerrainTag == 102 || nextTileTerrainTag == 101) && !canWade)
				{
					if (debugLogPathFinding)
					{
						Logging.LogMessage("Blocked: shallow water but wading is disabled");
					}

					return false;
				}

				isWadingInBlood = nextTileTerrainTag == 102 && !nextTileIsCounter;
				isWading = nextTileTerrainTag == 101 && !nextTileIsCounter;

				return true;
			}

			// Entering water flips the swim flag and clears both wading flags before the landing
			// tile is checked.
			isSwimming = !isSwimming;
			isWading = false;
			isWadingInBlood = false;

			if (isSwimming)
			{
				// A dive lands two tiles ahead: moving right from (5, 3) lands on (7, 3), which
				// matches the two-tile jump in BeginSwimming.
				var newTileX = currentTileX + (2 * (nextTileX - currentTileX));
				var newTileY = currentTileY + (2 * (nextTileY - currentTileY));
				GetTilePassability(newTileX, newTileY,
						out currentTileLowerPassability, out nextTileTerrainTag,
						out currentTileUpperPassability, out currentTileIsCounter, out currentTileHasUpperLayer);

				// If the landing tile is not water, the step turns into wading instead of
				// swimming.
				if (nextTileTerrainTag != 5) // Watertile
				{
					isSwimming = false;
					isWading = true;
				}
				else
				{
					// Take terrain tags of all neighboring tiles of the landing tile into account
					var terrainTagT = GameMap.GetTerrainTag(newTileX - 1, newTileY - 1) == 5;
					var terrainTagT2 = (GameMap.GetTerrainTag(newTileX, newTileY - 1) == 5);
					var terrainTagT3 = (GameMap.GetTerrainTag(newTileX + 1, newTileY - 1) == 5);
					var terrainTag4 = (GameMap.GetTerrainTag(newTileX - 1, newTileY) == 5);
					var terrainTag1 = (GameMap.GetTerrainTag(newTileX + 1, newTileY) == 5);
					var terrainTag6 = (GameMap.GetTerrainTag(newTileX - 1, newTileY + 1) == 5);
					var terrainTag2 = (GameMap.GetTerrainTag(newTileX, newTileY + 1) == 5);
					var terrainTag1_ = (GameMap.GetTerrainTag(newTileX + 1, newTileY + 1) == 5);

					// Only dive if the landing tile is surrounded by enough water
					if (!(((terrainTagT) && (terrainTagT2) && (terrainTag4))
						|| ((terrainTagT3) && (terrainTagT2) && (terrainTag1))
						|| ((terrainTag6) && (terrainTag4) && (terrainTag2))
						|| ((terrainTag1_) && (terrainTag1) && (terrainTag2))))
					{
						// For example, water up-left, up and left of the landing tile forms a
						// square and allows the dive, while water only above and below forms none,
						// so the step becomes wading.
						isWading = true;
						isSwimming = false;
					}
					else
					{
						// Any character-layer event on the landing tile refuses the dive.
						var eventsInFront = GameMap.GetEventsAtTile(newTileX, newTileY);
						for (var e = 0; e < eventsInFront.Count; e++)
						{
							if (eventsInFront[e].EventLayer == EventLayer.SameAsCharacters)
							{
								if (debugLogPathFinding)
								{
									Logging.LogMessage("Blocked: cannot dive and land on an event");
								}
								return false;
							}
						}
					}
				}
			}

			// The wading fallback above still needs wading to be allowed.
			if (isWading && !canWade)
			{
				if (debugLogPathFinding)
				{
					Logging.LogMessage("Blocked: cannot wade in shallow water");
				}

				return false;
			}

			#endregion

			return true;
		}

		/// <summary>
		/// Checks if the leader's location represents a 'stuck' spot,
		/// i.e.: no adjacent tile is passable.
		/// </summary>
		/// <param name="x">The X-position of the tile to check.</param>
		/// <param name="y">The Y-position of the tile to check.</param>
		/// <returns>True when all adjacent tiles are impassable.</returns>
		private bool IsStuck(int x, int y)
		{
			// The ref flags start false and not from the player's current mode, and all four
			// probes share them, so each probe sees the flags the previous one left.
			bool newTileIsSwimming = false, newTileIsWading = false, newTileIsWadingInBlood = false, blockedByMovableEvent = false;

			// A refusal caused by a movable event does not count as stuck, since that blocker may
			// move away.
			if (CanMove(x, y, Data.Direction.Left, false, CanSwim, CanWade, ref newTileIsSwimming, ref newTileIsWading, ref newTileIsWadingInBlood, ref blockedByMovableEvent) || blockedByMovableEvent) return false;
			if (CanMove(x, y, Data.Direction.Right, false, CanSwim, CanWade, ref newTileIsSwimming, ref newTileIsWading, ref newTileIsWadingInBlood, ref blockedByMovableEvent) || blockedByMovableEvent) return false;
			if (CanMove(x, y, Data.Direction.Down, false, CanSwim, CanWade, ref newTileIsSwimming, ref newTileIsWading, ref newTileIsWadingInBlood, ref blockedByMovableEvent) || blockedByMovableEvent) return false;
			if (CanMove(x, y, Data.Direction.Up, false, CanSwim, CanWade, ref newTileIsSwimming, ref newTileIsWading, ref newTileIsWadingInBlood, ref blockedByMovableEvent) || blockedByMovableEvent) return false;

			return true;
		}

		/// <summary>
		/// Counts a tile as open when any lower direction bit is set or the tag is water or shallow
		/// water, and the upper entry has any of bits 0x01 to 0x10 set. Out-of-bounds cells return
		/// zeros and so count as closed.
		/// </summary>
		private bool IsTilePassable(int x, int y, out int terrainTag)
		{
			var currentTileIsCounter = false;
			var hasUpperLayer = false;
			int currentTileLower = 0, currentTileUpper = 0;

			GetTilePassability(
				x, y,
				out currentTileLower, out terrainTag,
				out currentTileUpper, out currentTileIsCounter, out hasUpperLayer);

			var tileIsPassableLower = (currentTileLower & 0x2) != 0 || (currentTileLower & 0x4) != 0
				|| (currentTileLower & 0x1) != 0 || (currentTileLower & 0x8) != 0 || terrainTag == 0x05 // watertile
				|| terrainTag == 0x65 || terrainTag == 0x66;

			var tileIsPassableUpper = (currentTileUpper & 0x2) != 0 || (currentTileUpper & 0x4) != 0
				|| (currentTileUpper & 0x1) != 0 || (currentTileUpper & 0x8) != 0 || (currentTileUpper & 0x10) != 0;

			return tileIsPassableLower && tileIsPassableUpper;
		}

		/// <summary>
		/// Picks an escape step in the order left, right, down, up, preferring water neighbours
		/// while swimming, and grants one Through step so MakeWay lets it pass; with no candidate,
		/// the grant stays for the next input step.
		/// </summary>
		private void FreeFromStuckSpot(int x, int y)
		{
			_isStuck = false;

			int terrainTag;
			var leftIsPassable = IsTilePassable(x - 1, y, out terrainTag);
			var leftIsWater = terrainTag == 5;
			var rightIsPassable = IsTilePassable(x + 1, y, out terrainTag);
			var rightIsWater = terrainTag == 5;
			var downIsPassable = IsTilePassable(x, y + 1, out terrainTag);
			var downIsWater = terrainTag == 5;
			var upIsPassable = IsTilePassable(x, y - 1, out terrainTag);
			var upIsWater = terrainTag == 5;

			var proposedDirection = default(Direction?);

			// Swim first if we're in the water
			if (IsSwimming)
			{
				if (leftIsPassable && leftIsWater)
				{
					proposedDirection = Data.Direction.Left;
				}
				else if (rightIsPassable && rightIsWater)
				{
					proposedDirection = Data.Direction.Right;
				}
				else if (downIsPassable && downIsWater)
				{
					proposedDirection = Data.Direction.Down;
				}
				else if (upIsPassable && upIsWater)
				{
					proposedDirection = Data.Direction.Up;
				}
			}
			
			if(proposedDirection == null)
			{
				if (leftIsPassable)
				{
					proposedDirection = Data.Direction.Left;
				}
				else if (rightIsPassable)
				{
					proposedDirection = Data.Direction.Right;
				}
				else if (downIsPassable)
				{
					proposedDirection = Data.Direction.Down;
				}
				else if (upIsPassable)
				{
					proposedDirection = Data.Direction.Up;
				}
			}

			if (proposedDirection != null)
			{
				// Marks the step as player input, which MakeWay requires before it spends the
				// Through grant.
				IsMovingDueToPlayerInput = true;
				_temporaryThroughTilesRemaining = 1;
				Move(proposedDirection.Value, MoveOption.Normal);
			}
			else
			{
				// Allow the next step to pass through one tile
				_temporaryThroughTilesRemaining = 1;
			}
		}

		/// <summary>
		/// Wraps CanMove with the player's current mode flags and applies the resulting mode
		/// changes. Entering water returns false and starts the dive only after 15 refused attempts
		/// in a row (BEGIN_SWIMMING_RESISTANCE); leaving water plays the exit jump instead of a
		/// normal step. Any other call resets the resistance.
		/// </summary>
		public override bool MakeWay(int x, int y, int d, bool through)
		{
			var newTileIsSwimming = IsSwimming;
			var newTileIsWading = IsWading;
			var newTileIsWadingInBlood = IsWadingInBlood;
			var blockedByMovableEvent = false;

			// Spends one temporary Through grant, but only on a player-input step; steps from
			// routes or events do not use it.
			if (IsMovingDueToPlayerInput && _temporaryThroughTilesRemaining > 0 && through == false)
			{
				_temporaryThroughTilesRemaining--;
				through = true;
			}

			var canMove = CanMove(x, y, (Direction)d, through, CanSwim, CanWade, ref newTileIsSwimming, ref newTileIsWading, ref newTileIsWadingInBlood, ref blockedByMovableEvent);

			if (canMove)
			{
				// Returning false stops the normal step; BeginSwimming moves the player itself
				// once resistance runs out. Holding toward water makes calls 1 to 14 only count
				// down, and the 15th starts the dive.
				if (!IsSwimming && newTileIsSwimming)
				{
					_beginSwimmingResistanceRemaining--;
					if (_beginSwimmingResistanceRemaining <= 0)
					{
						BeginSwimming(x, y, (Direction)d, false);
					}
					return false;
				}
				else if (IsSwimming && !newTileIsSwimming)
				{
					EndSwimming((Direction)d);
					return false;
				}
				else if (!IsSwimming)
				{
					// Only one wading transition is applied per step, tested in this order.
					if (IsWading && !newTileIsWading)
					{
						EndWading();
					}
					else if (!IsWading && newTileIsWading)
					{
						BeginWading((Direction)d, false);
					}
					else if (IsWadingInBlood && !newTileIsWadingInBlood)
					{
						EndWading();
					}
					else if (!IsWadingInBlood && newTileIsWadingInBlood)
					{
						BeginWading((Direction)d, true);
					}
				}
			}
			else if(IsMovingDueToPlayerInput)
			{
				// Check if the leader is stuck, if so begin free itself
				_isStuck = IsStuck(X, Y);
			}

			// Reset resistance to enter water
			_beginSwimmingResistanceRemaining = BEGIN_SWIMMING_RESISTANCE;

			return canMove;
		}

		/// <summary>
		/// Both checks run before their results are combined, so an action event on the current
		/// tile and one in front can start from the same press.
		/// </summary>
		public bool CheckActionEvent()
		{
			if (!CanTriggerEvents)
			{
				return false;
			}

			// Check on event
			var actionTriggers = new[] { Trigger.ActionButton, Trigger.PlayerTouch, Trigger.EventTouch };
			var startingEventOn = CheckEventTriggersOnCurrentTile(Trigger.ActionButton, true);

			var startingEventThere = CheckEventTriggerThere(actionTriggers);

			return startingEventOn || startingEventThere;
		}

		/// <summary>
		/// Touch events are skipped while a move route overrides movement.
		/// </summary>
		public bool CheckTouchEvent()
		{
			if (!CanTriggerEvents)
			{
				return false;
			}

			if (MoveRouteOverridden)
			{
				return false;
			}

			// Only trigger player touch events
			return CheckEventTriggersOnCurrentTile(Trigger.PlayerTouch);
		}

		/// <summary>
		/// Starts event-touch events on the current tile; only events off the character layer are
		/// considered.
		/// </summary>
		public bool CheckCollisionEvent()
		{
			if (!CanTriggerEvents)
			{
				return false;
			}

			// Only trigger event touch events
			return CheckEventTriggersOnCurrentTile(Trigger.EventTouch);
		}

		/// <summary>
		/// Starts events on the current tile that are not on the character layer
		/// and can be triggered by the given trigger.
		/// </summary>
		/// <returns>True if an event was started, false otherwise.</returns>
		/// <param name="trigger">The trigger to check events against.</param>
		public bool CheckEventTriggersOnCurrentTile(Trigger trigger, bool triggered_by_decision_key = false)
		{
			if (!CanTriggerEvents)
			{
				return false;
			}

			List<GameEvent> events = GameMap.GetEventsAtTile(X, Y);

			for (int i = 0; i < events.Count; i++)
			{
				var evt = events[i];
				// Start is called on each matching event, but the loop returns only once one
				// reports Starting, so an event that does not start lets the next one try.
				if (evt.EventLayer != EventLayer.SameAsCharacters && evt.CanBeTriggeredBy(trigger))
				{
					evt.Start(trigger);
					if (evt.Starting)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Starts events on the faced tile. Every matching character-layer event is started once
		/// for each trigger it accepts, and StartTalkToHero runs first when the event has commands.
		/// </summary>
		public bool CheckEventTriggerThere(Trigger[] triggers)
		{
			if (!CanTriggerEvents)
			{
				return false;
			}

			// No new trigger starts while the map interpreter is running.
			if (GameMap.Interpreter.IsRunning)
			{
				return false;
			}

			var tileX = GameMap.XwithDirection(X, Direction);
			var tileY = GameMap.YwithDirection(Y, Direction);
			var events = GameMap.GetEventsAtTile(tileX, tileY);

			var triggeredEvent = false;
			for (var i = 0; i < events.Count; i++)
			{
				var evt = events[i];
				if (evt.EventLayer == EventLayer.SameAsCharacters)
				{
					for (var j = 0; j < triggers.Length; j++)
					{
						if (evt.CanBeTriggeredBy(triggers[j]))
						{
							if (evt.List.Count > 0)
							{
								evt.StartTalkToHero();
							}

							evt.Start(triggers[j]);
							triggeredEvent = true;
						}
					}
				}
			}

			if (triggeredEvent)
			{
				return true;
			}

			// If the tile in front is a counter tile...
			if (GameMap.IsCounter(tileX, tileY))
			{
				// Now go FURTHER along in the direction we are facing
				tileX = GameMap.XwithDirection(tileX, Direction);
				tileY = GameMap.YwithDirection(tileY, Direction);

				// Beyond a counter, only the first matching event is started, unlike the loop
				// above.
				events = GameMap.GetEventsAtTile(tileX, tileY);
				for (var i = 0; i < events.Count; i++)
				{
					var evt = events[i];
					if (evt.EventLayer == EventLayer.SameAsCharacters)
					{
						for (var j = 0; j < triggers.Length; j++)
						{
							if (evt.CanBeTriggeredBy(triggers[j]))
							{
								if (evt.List.Count > 0)
								{
									evt.StartTalkToHero();
								}

								evt.Start(triggers[j]);
								return true;
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Starts the first character-layer event on the given tile that is flagged as a touch
		/// trigger, using the EventTouch trigger.
		/// </summary>
		public override bool CheckEventTriggerTouch(int x, int y)
		{
			if (!CanTriggerEvents)
			{
				return false;
			}

			if (GameMap.Interpreter.IsRunning)
			{
				return false;
			}

			var events = GameMap.GetEventsAtTile(x, y);
			for (var i = 0; i < events.Count; i++)
			{
				var evt = events[i];
				if (evt.EventLayer == EventLayer.SameAsCharacters && evt.IsTouchTrigger == true)
				{
					if (evt.List.Count > 0)
					{
						evt.StartTalkToHero();
					}

					evt.Start(Trigger.EventTouch);
					return true;
				}
			}

			return false;
		}

		#endregion

		#region Save data
		/// <summary>
		/// Copies the leader's sprite from Party[0]; an empty party clears the sprite name. While
		/// flying, the setters drop any value other than the flying default.
		/// </summary>
		public void Refresh()
		{
			if (MainData.PlayerData.Party.Length == 0)
			{
				SpriteName = string.Empty;
				return;
			}

			var actor = MainData.PlayerData.Party[0];
			SpriteName = actor.SpriteTextureName;
			SpriteIndex = actor.SpriteIndex;
		}

		/// <summary>
		/// Restores the base state first, then the mode flags, then the leader sprite, then the
		/// mode properties in the order swimming, wading, flying, crawling, so the first flag that
		/// is set wins. The flying case runs SetFlyingProperties, which restarts the ascent at 256
		/// and flashes the screen, replacing the loaded ascent value.
		/// </summary>
		public void SetupAfterLoad()
		{
			var saveData = MainData.SaveData.PlayerLocation;
			LoadSaveData(saveData);
			IsSwimming = saveData.IsSwimming;
			IsWading = saveData.IsWading;
			IsWadingInBlood = saveData.IsWadingInBlood;
			IsFlying = saveData.IsFlying;
			FlyingRemainingAscent = saveData.FlyingRemainingAscent;
			FlyingRemainingDescent = saveData.FlyingRemainingDescent;
			IsCrawlingLocked = saveData.IsCrawlingLocked;
			Refresh();

			if (IsSwimming)
			{
				SetSwimmingProperties();
			}
			else if (IsWading || IsWadingInBlood)
			{
				SetWadingProperties(IsWadingInBlood);
			}
			else if (IsFlying)
			{
				SetFlyingProperties();
			}
			else if (IsCrawling)
			{
				BeginCrawling();
			}
			else if (Visible == false)
			{
				Visible = true;
			}

			UpdateZValue();
		}

		/// <summary>
		/// Mirrors SetupAfterLoad and also records the current map id.
		/// </summary>
		public PlayerLocationSaveData GetSaveData()
		{
			var saveData = new PlayerLocationSaveData();
			PopulateSaveData(saveData);
			saveData.IsSwimming = IsSwimming;
			saveData.IsWading = IsWading;
			saveData.IsWadingInBlood = IsWadingInBlood;
			saveData.IsFlying = IsFlying;
			saveData.FlyingRemainingAscent = FlyingRemainingAscent;
			saveData.FlyingRemainingDescent = FlyingRemainingDescent;
			saveData.MapId = GameMap.MapId;
			saveData.IsCrawlingLocked = IsCrawlingLocked;
			return saveData;
		}

		#endregion

		#region Animation for tiles and water

		/// <summary>
		/// Delegates to GameMap.IsPassable using the current facing.
		/// </summary>
		public bool CanWalk(int x, int y)
		{
			return GameMap.IsPassable(x, y, Direction, this);
		}

		public void HideAnimationSprite()
		{
			if (_animatedSprite.activeSelf)
			{
				_animatedSprite.SetActive(false);
			}
		}

		/// <summary>
		/// While true, event triggers are blocked and UpdateLogic only advances the animation each
		/// frame.
		/// </summary>
		public bool AnimationActive;
		/// <summary>
		/// Static, so every instance shares the single scene object found in the constructor.
		/// </summary>
		private static GameObject _animatedSprite;
		private PlayerAnimation _activeAnimation = PlayerAnimation.None;
		/// <summary>
		/// Counted down by 16 per frame while an animation plays; BeginSwimming sets 256 or 512 and
		/// EndSwimming sets 256, which last 16 or 32 frames.
		/// </summary>
		public int AnimationOffset;
		/// <summary>
		/// The animation anchor: the sprite's world position and the screen scroll at the start,
		/// plus a nudge chosen per animation, all used by UpdateAnimationPosition.
		/// </summary>
		private Vector2 _animStartingPosition;
		private Vector2 _animStartingScreenPosition;
		private Vector2 _animOffset;

		bool _interpreterWasRunningLastFrame;
		bool _wasMovingLastFrame;

		/// <summary>
		/// Hides the normal sprite and turns on the Animator bool named after the enum member on
		/// the shared animation sprite, drawn at the player's sorting order, so the Animator
		/// parameters must match PlayerAnimation names. The position nudge depends on the animation
		/// and facing, and EndAnimation applies the mode the animation leads to.
		/// </summary>
		public void BeginAnimation(PlayerAnimation animation)
		{
			_activeAnimation = animation;

			Visible = false;
			AnimationActive = true;

			_animatedSprite.SetActive(true);
			_animatedSprite.GetComponent<SpriteRenderer>().sortingOrder = Sprite.Z;

			_animatedSprite.GetComponent<Animator>().SetBool(Enum.GetName(typeof(PlayerAnimation), animation), true);
			_animatedSprite.GetComponent<Animator>().SetInteger("Direction", Direction);

			// UpdateAnimationPosition turns these into world units as offsetX/8 horizontally and
			// offsetY/16 vertically; for example, Harvest facing Right shifts the sprite 0.125
			// right and 0.0625 up.
			int offsetX = 0, offsetY = 0;
			if (_activeAnimation == PlayerAnimation.Dive)
			{
				offsetX = 0;
				offsetY = 0;
			}
			else if (_activeAnimation == PlayerAnimation.Harvest)
			{
				if (Direction == (int)Data.Direction.Up)
				{
					offsetX = 0;
					offsetY = 1;
				}
				else if (Direction == (int)Data.Direction.Right)
				{
					offsetX = 1;
					offsetY = 1;
				}
				else if (Direction == (int)Data.Direction.Left)
				{
					offsetX = -1;
					offsetY = 1;
				}
				else if (Direction == (int)Data.Direction.Down)
				{
					offsetX = 0;
					offsetY = 1;
				}
			}
			else if (_activeAnimation == PlayerAnimation.Mine)
			{
				if (Direction == (int)Data.Direction.Up)
				{
					offsetX = 0;
					offsetY = 1;
				}
				else if (Direction == (int)Data.Direction.Right)
				{
					offsetX = 1;
					offsetY = 1;
				}
				else if (Direction == (int)Data.Direction.Left)
				{
					offsetX = -1;
					offsetY = 1;
				}
				else if (Direction == (int)Data.Direction.Down)
				{
					offsetX = 0;
					offsetY = 1;
				}
			}
			else if (_activeAnimation == PlayerAnimation.WaterMine)
			{
				if (Direction == (int)Data.Direction.Up)
				{
					offsetX = 0;
					offsetY = 1;
				}
				else if (Direction == (int)Data.Direction.Right)
				{
					offsetX = 0;
					offsetY = -2;
				}
				else if (Direction == (int)Data.Direction.Left)
				{
					offsetX = 0;
					offsetY = 0;
				}
				else if (Direction == (int)Data.Direction.Down)
				{
					offsetX = 0;
					offsetY = 1;
				}
			}
			else if (_activeAnimation == PlayerAnimation.JumpIntoWater)
			{
				if (Direction == (int)Data.Direction.Up)
				{
					offsetX = 0;
					offsetY = -2;
				}
				else if (Direction == (int)Data.Direction.Right)
				{
					offsetX = 1;
					offsetY = -4;
				}
				else if (Direction == (int)Data.Direction.Left)
				{
					offsetX = 0;
					offsetY = -4;
				}
				else if (Direction == (int)Data.Direction.Down)
				{
					offsetX = 0;
					offsetY = -1;
				}
			}
			else if (_activeAnimation == PlayerAnimation.ExitWater)
			{
				if (Direction == (int)Data.Direction.Up)
				{
					offsetX = 0;
					offsetY = -2;
				}
				else if (Direction == (int)Data.Direction.Right)
				{
					offsetX = 1;
					offsetY = -4;
				}
				else if (Direction == (int)Data.Direction.Left)
				{
					offsetX = 0;
					offsetY = -4;
				}
				else if (Direction == (int)Data.Direction.Down)
				{
					offsetX = 0;
					offsetY = -9;
				}
			}
			else if (_activeAnimation == PlayerAnimation.FlyingTakeOff)
			{
				offsetX = 0;
				offsetY = 0;
			}
			else if (_activeAnimation == PlayerAnimation.FlyingLanding)
			{
				offsetX = 0;
				offsetY = 0;
			}

			// The anchor is captured after the offsets are chosen; UpdateLogic then calls
			// UpdateAnimationPosition each frame.
			_animStartingPosition = new Vector2(Sprite.WorldPosition.x, Sprite.WorldPosition.y);
			_animStartingScreenPosition = new Vector2(GameScreen.ScreenX, GameScreen.ScreenY);
			_animOffset = new Vector2(offsetX, offsetY);
			UpdateAnimationPosition();
		}

		/// <summary>
		/// Aborting goes through the same path as finishing, so the end-of-animation mode change
		/// still applies.
		/// </summary>
		public void AbortAnimation()
		{
			EndAnimation();
		}

		/// <summary>
		/// Turns the Animator bool off, restores the normal sprite and applies the mode each
		/// animation leads to, then resets the active animation so that a second call applies
		/// nothing.
		/// </summary>
		public void EndAnimation()
		{
			if (_activeAnimation != PlayerAnimation.None)
			{
				_animatedSprite.GetComponent<Animator>().SetBool(Enum.GetName(typeof(PlayerAnimation), _activeAnimation), false);
			}

			AnimationActive = false;
			_animatedSprite.SetActive(false);
			Visible = true;

			if (_activeAnimation == PlayerAnimation.JumpIntoWater)
			{
				SetSwimmingProperties();
			}
			else if (_activeAnimation == PlayerAnimation.FlyingTakeOff)
			{
				SetFlyingProperties();
			}
			else if (_activeAnimation == PlayerAnimation.FlyingLanding)
			{
				ClearFlyingProperties();
			}
			else if (_activeAnimation == PlayerAnimation.ExitWater)
			{
				SetEndSwimmingProperties();
			}
			
			_activeAnimation = PlayerAnimation.None;
		}

		/// <summary>
		/// Number of consecutive refused MakeWay calls before a dive starts.
		/// </summary>
		const int BEGIN_SWIMMING_RESISTANCE = 15;

		/// <summary>
		/// FLYING_HEIGHT sets the ScreenY lift; the acceleration, deceleration and top speed match
		/// the 3, 2 and 96 written out in UpdateAirshipMovement.
		/// </summary>
		private const int FLYING_ACCELERATION = 3;
		private const int FLYING_DECELERATION = 2;
		private const int FLYING_MAX_VELOCITY = 96;
		private const int FLYING_HEIGHT = 256;
		/// <summary>
		/// Move route command id thresholds used by HasActiveMoveRoute and CancelMoveRoute.
		/// </summary>
		private const int MoveForwardCommandId = 11;
		private const int TurnAwayFromPlayerMoveCommandId = 22;
		private const int JumpMoveCommandId = 24;
		private const int WaitMoveCommandId = 23;

		int _beginSwimmingResistanceRemaining;

		/// <summary>
		/// Crawling moves at speed 3, or 4 with the relic doll, and turns blinking off; EndCrawling
		/// restores speed 4 and blinking.
		/// </summary>
		private void BeginCrawling()
		{
			IsCrawling = true;
			BlinkingEnabled = false;
			SpriteName = DefaultSpriteName;
			SpriteIndex = DefaultSpriteIndex;
			MoveSpeed = MainData.PlayerData.HasRelicDoll ? 4 : 3;
		}

		private void EndCrawling()
		{
			IsCrawling = false;
			BlinkingEnabled = true;
			SpriteName = DefaultSpriteName;
			SpriteIndex = DefaultSpriteIndex;
			MoveSpeed = 4;
		}

		/// <summary>
		/// With skipAnimation the swim starts at once with a sound. Otherwise the player is placed
		/// two tiles ahead for left, right and down, or one row up when the direction's numeric
		/// value is 0, and the dive animation plays; SetSwimmingProperties runs when it ends.
		/// </summary>
		public void BeginSwimming(int x, int y, Direction direction, bool skipAnimation)
		{
			if (IsWading)
			{
				EndWading();
			}

			IsCrawling = false;
			Direction = (int)direction;
			if (skipAnimation)
			{
				AudioInterface.PlaySound("water_dive", 80, 100, 50);
				SetSwimmingProperties();
				return;
			}

			AnimationOffset = ((int)direction == 0) ? 256 : 512;

			_animStartingPosition = new Vector2(Sprite.WorldPosition.x + (0.5f / 8.0f), Sprite.WorldPosition.y + (-1.5f / 8.0f));
			_animStartingScreenPosition = new Vector2(GameScreen.ScreenX, GameScreen.ScreenY);
			_animOffset = Vector2.zero;

			SetPosition(X + (2 * ((direction == Data.Direction.Left) ? -1 : (direction == Data.Direction.Right) ? 1 : 0)),
				Y + ((direction == Data.Direction.Down) ? 2 : (int)direction == 0 ? -1 : 0));

			BeginAnimation(PlayerAnimation.JumpIntoWater);
			UpdateAnimationPosition();
		}

		/// <summary>
		/// Applies the swimming state: speed 3, animation type 1 and a full resistance counter.
		/// </summary>
		private void SetSwimmingProperties()
		{
			AnimationType = 1;
			IsSwimming = true;
			MoveSpeed = 3;
			_beginSwimmingResistanceRemaining = BEGIN_SWIMMING_RESISTANCE;
			Visible = true;
			SpriteName = DefaultSpriteName;
			SpriteIndex = DefaultSpriteIndex;
		}

		/// <summary>
		/// Unless skipped, places the player one tile ahead in the given direction and plays the
		/// exit animation; SetEndSwimmingProperties runs when it ends.
		/// </summary>
		public void EndSwimming(Direction direction, bool skipExitWaterAnimation = false)
		{
			Direction = (int)direction;

			if (skipExitWaterAnimation)
			{
				SetEndSwimmingProperties();
				return;
			}

			AnimationOffset = 256;
			_animStartingPosition = new Vector2(Sprite.WorldPosition.x, Sprite.WorldPosition.y + (-1.5f / 8.0f));
			_animStartingScreenPosition = new Vector2(GameScreen.ScreenX, GameScreen.ScreenY);
			_animOffset = Vector2.zero;

			SetPosition(X + ((Direction == (int)Data.Direction.Right) ? 1 : (Direction == (int)Data.Direction.Left) ? -1 : 0),
				Y + ((Direction == (int)Data.Direction.Down) ? 1 : (Direction == (int)Data.Direction.Up) ? -1 : 0));

			BeginAnimation(PlayerAnimation.ExitWater);
			UpdateAnimationPosition();
		}

		private void SetEndSwimmingProperties()
		{
			MoveSpeed = 4;
			AnimationType = 0;
			IsSwimming = false;
			_beginSwimmingResistanceRemaining = BEGIN_SWIMMING_RESISTANCE;
			Visible = true;
			SpriteName = DefaultSpriteName;
			SpriteIndex = DefaultSpriteIndex;
		}

		/// <summary>
		/// Going from water straight into shallows starts the exit animation and sets the wading
		/// state at once, so the wading flags are already set while the exit plays.
		/// </summary>
		private void BeginWading(Direction direction, bool isWadingInBlood)
		{
			IsCrawling = false;
			if (IsSwimming)
			{
				EndSwimming(direction, false);
			}

			SetWadingProperties(isWadingInBlood);
		}

		/// <summary>
		/// The argument sets exactly one of the two wading flags.
		/// </summary>
		private void SetWadingProperties(bool isWadingInBlood)
		{
			AnimationType = 0;
			IsWading = !isWadingInBlood;
			IsWadingInBlood = isWadingInBlood;
			MoveSpeed = 3;
			Visible = true;
			SpriteName = DefaultSpriteName;
			SpriteIndex = DefaultSpriteIndex;
		}

		private void EndWading()
		{
			MoveSpeed = 4;
			AnimationType = 0;
			IsWading = false;
			IsWadingInBlood = false;
			Visible = true;
			SpriteName = DefaultSpriteName;
			SpriteIndex = DefaultSpriteIndex;
		}

		/// <summary>
		/// Starts the take-off animation; EndAnimation applies the flying state through
		/// SetFlyingProperties.
		/// </summary>
		private void BeginFlying()
		{
			IsCrawling = false;
			BlinkingEnabled = false;

			if (IsWading)
			{
				EndWading();
			}

			_animStartingPosition = new Vector2(Sprite.WorldPosition.x, Sprite.WorldPosition.y);
			_animStartingScreenPosition = new Vector2(GameScreen.ScreenX, GameScreen.ScreenY);
			_animOffset = Vector2.zero;

			BeginAnimation(PlayerAnimation.FlyingTakeOff);
			UpdateAnimationPosition();
		}

		/// <summary>
		/// Skips the take-off animation but still starts the 256 ascent.
		/// </summary>
		public void ForceFlyAndSkipAnimation()
		{
			SetFlyingProperties();
		}

		/// <summary>
		/// Flashes the screen, moves the player above characters and starts the ascent;
		/// SetupAfterLoad also goes through here.
		/// </summary>
		private void SetFlyingProperties()
		{
			GameScreen.FlashOnce(31, 31, 31, 31, 5);

			BlinkingEnabled = false;
			IsCrawling = false;
			IsFlying = true;
			RemainingStep = 0;
			MoveSpeed = 4;
			EventLayer = EventLayer.AboveCharacters;
			
			FlyingRemainingAscent = 256;

			Visible = true;
			SpriteName = DefaultSpriteName;
			SpriteIndex = DefaultSpriteIndex;
			AnimationType = 1;
			UpdateMovingStatus();
		}

		private void FlyingLandingAnimation()
		{
			_animStartingPosition = new Vector2(Sprite.WorldPosition.x, Sprite.WorldPosition.y);
			_animStartingScreenPosition = new Vector2(GameScreen.ScreenX, GameScreen.ScreenY);
			_animOffset = Vector2.zero;

			BeginAnimation(PlayerAnimation.FlyingLanding);
			UpdateAnimationPosition();
		}

		/// <summary>
		/// Starts the descent; UpdateLogic counts it down and plays the landing animation, whose
		/// end runs ClearFlyingProperties.
		/// </summary>
		private void EndFlying()
		{
			BlinkingEnabled = true;
			FlyingRemainingDescent = 256;
		}

		/// <summary>
		/// Resets all flight state, returns the player to the character layer and faces left.
		/// </summary>
		private void ClearFlyingProperties()
		{
			MoveSpeed = 4;
			FlyingOffsetX = 0;
			FlyingOffsetY = 0;
			_flyingVerticalVelocity = 0;
			_flyingHorizontalVelocity = 0;
			AnimationType = 0;
			EventLayer = EventLayer.SameAsCharacters;
			IsFlying = false;
			BlinkingEnabled = true;
			_flyingLandingPosition = null;
			Direction = (int)Data.Direction.Left;
			SpriteDirection = Direction;
			Visible = true;
			SpriteName = DefaultSpriteName;
			SpriteIndex = DefaultSpriteIndex;
		}

		public void ToggleNearbyGatheringNodeAnimations()
		{
			GameMap.ToggleGatheringNodeAnimationsNearPlayer(X, Y);
		}

		/// <summary>
		/// If the route's current command, clamped to the last command, has an id of 11 or below,
		/// touch and collision checks run before the base cancel; an empty route skips them.
		/// </summary>
		public override void CancelMoveRoute()
		{
			if (!MoveRouteOverridden)
			{
				return;
			}

			var moveRoute = MoveRoute;
			var moveIndex = MoveRouteIndex;

			if (moveRoute.MoveCommands.Length > 0)
			{
				var length = moveRoute.MoveCommands.Length;
				if (moveIndex >= length)
				{
					moveIndex = length - 1;
				}

				if ((int)(moveRoute.MoveCommands[moveIndex].MoveRouteCommand) <= MoveForwardCommandId)
				{
					CheckTouchEvent();
					CheckCollisionEvent();
				}
			}

			base.CancelMoveRoute();
		}

		public bool IsBoardingOrUnboarding()
		{
			return false;
		}

		#endregion

		/// <summary>
		/// Sub-tile flight position in 1/256 tile units, carried over into X and Y by
		/// UpdateAirshipMovement.
		/// </summary>
		public int FlyingOffsetX;
		public int FlyingOffsetY;
		private int _flyingHorizontalVelocity;
		private int _flyingVerticalVelocity;

		/// <summary>
		/// Set while gliding to a landing circle. Input is ignored while it has a value, and
		/// ClearFlyingProperties clears it.
		/// </summary>
		Vector2? _flyingLandingPosition;

		/// <summary>
		/// Sets constant velocities that reach the circle in about distance/24 frames on the longer
		/// axis. For example, from tile (10, 5) with no offset to (13, 5), the horizontal distance
		/// is 768, which gives 32 frames, a velocity of 24 to the right and 0 vertically.
		/// </summary>
		private void LandOnCircle(FlyingCircle target)
		{
			_flyingLandingPosition = new Vector2(target.X, target.Y);

			var horizontalDistance = Mathf.Abs((X * 256 + FlyingOffsetX) - (_flyingLandingPosition.Value.x * 256.0f));
			var verticalDistance = Mathf.Abs((Y * 256 + FlyingOffsetY) - (_flyingLandingPosition.Value.y * 256.0f));
			var horizontalDirection = (X * 256 + FlyingOffsetX) < (_flyingLandingPosition.Value.x * 256.0f) ? 1 : -1;
			var verticalDirection = (Y * 256 + FlyingOffsetY) < (_flyingLandingPosition.Value.y * 256.0f) ? 1 : -1;

			const float landingSpeed = 24.0f;
			var frames = Mathf.Max(horizontalDistance / landingSpeed, verticalDistance / landingSpeed);

			if (frames < 1.0f)
			{
				frames = 1.0f;
			}

			_flyingHorizontalVelocity = (int)(horizontalDistance / frames) * horizontalDirection;
			_flyingVerticalVelocity = (int)(verticalDistance / frames) * verticalDirection;

			if (horizontalDistance != 0.0f && _flyingHorizontalVelocity == 0)
			{
				_flyingHorizontalVelocity = horizontalDistance < 0.0f ? 1 : -1;
			}

			if (verticalDistance != 0.0f && _flyingVerticalVelocity == 0)
			{
				_flyingVerticalVelocity = verticalDistance < 0.0f ? 1 : -1;
			}
		}

		/// <summary>
		/// Keeps a copy of the jump's step count for UpdateLogic.
		/// </summary>
		protected override void BeginJump(MoveRoute current_route, ref int current_index)
		{
			base.BeginJump(current_route, ref current_index);

			JumpStepRemaining = RemainingStep;
		}

		/// <summary>
		/// Keeps the animation sprite fixed to the map while the screen scrolls: the scroll since
		/// the start is divided by 256, and the nudge adds offset.x/8 horizontally and offset.y/16
		/// vertically.
		/// </summary>
		void UpdateAnimationPosition()
		{
			var skidX = _animStartingScreenPosition.x - GameScreen.ScreenX + (_animOffset.x * 16.0f);
			var skidY = GameScreen.ScreenY - _animStartingScreenPosition.y;

			_animatedSprite.transform.position =
				new Vector3(_animStartingPosition.x + (skidX / 256.0f) + (_animOffset.x / 16.0f),
					_animStartingPosition.y + (skidY / 256.0f) + (_animOffset.y / 16.0f));
		}

		/// <summary>
		/// Steers flight. Held input adds 3 per frame on its axis, no input brakes by 2 toward zero
		/// without overshooting, and speed is capped at 96. Holding right from rest reaches 96
		/// after 32 frames, which crosses a tile about every 2.7 frames. During a landing glide the
		/// velocities from LandOnCircle are used unchanged.
		/// </summary>
		private void UpdateAirshipMovement()
		{
			// Advances the animation counter on every flight frame.
			AnimeCount++;

			if (!_flyingLandingPosition.HasValue)
			{
				var horizontal = GameInput.Instance.IsPressed(GameButton.Right)
					? 1
					: (GameInput.Instance.IsPressed(GameButton.Left) ? -1 : 0);
				var vertical = GameInput.Instance.IsPressed(GameButton.Down)
					? 1
					: (GameInput.Instance.IsPressed(GameButton.Up) ? -1 : 0);

				if (horizontal == 0 && _flyingHorizontalVelocity != 0)
				{
					var dir = (_flyingHorizontalVelocity < 0 ? 1 : -1) * 2;
					_flyingHorizontalVelocity += dir;

					if ((dir < 0 && _flyingHorizontalVelocity < 0) ||
						(dir > 0 && _flyingHorizontalVelocity > 0))
					{
						_flyingHorizontalVelocity = 0;
					}
				}
				else if (horizontal != 0)
				{
					_flyingHorizontalVelocity += (3 * horizontal);
				}

				if (vertical == 0 && _flyingVerticalVelocity != 0)
				{
					var dir = (_flyingVerticalVelocity < 0 ? 1 : -1) * 2;
					_flyingVerticalVelocity += dir;
					if ((dir < 0 && _flyingVerticalVelocity < 0) ||
						(dir > 0 && _flyingVerticalVelocity > 0))
					{
						_flyingVerticalVelocity = 0;
					}
				}
				else if (vertical != 0)
				{
					_flyingVerticalVelocity += (3 * vertical);
				}

				_flyingHorizontalVelocity = Mathf.Clamp(_flyingHorizontalVelocity, -96, 96);
				_flyingVerticalVelocity = Mathf.Clamp(_flyingVerticalVelocity, -96, 96);
			}
			
			FlyingOffsetX += _flyingHorizontalVelocity;
			FlyingOffsetY += _flyingVerticalVelocity;

			// Whole tiles move into X and Y once the offset passes ±256, through SetPosition, so
			// gathering nodes are refreshed as well.
			if (FlyingOffsetX <= -256)
			{
				FlyingOffsetX += 256;
				SetPosition(X - 1, Y);
			}
			else if (FlyingOffsetX >= 256)
			{
				FlyingOffsetX -= 256;
				SetPosition(X + 1, Y);
			}

			if (FlyingOffsetY <= -256)
			{
				FlyingOffsetY += 256;
				SetPosition(X, Y - 1);
			}
			else if (FlyingOffsetY >= 256)
			{
				FlyingOffsetY -= 256;
				SetPosition(X, Y + 1);
			}

			// At a map edge the velocity is reversed and the offset is set to it, which bounces
			// the player back.
			if ((X <= 0 && FlyingOffsetX < 0) || (X + 1 >= GameMap.Width && FlyingOffsetX > 0))
			{
				_flyingHorizontalVelocity = -_flyingHorizontalVelocity;
				FlyingOffsetX = _flyingHorizontalVelocity;
			}

			if ((Y <= 1 && FlyingOffsetY < 0) || (Y >= GameMap.Height && FlyingOffsetY > 0))
			{
				_flyingVerticalVelocity = -_flyingVerticalVelocity;
				FlyingOffsetY = _flyingVerticalVelocity;
			}
		}

		/// <summary>
		/// Alternates open eyes for 0.1 to 7 seconds with blinks of 0.1 to 0.3 seconds and
		/// refreshes the sprite at each switch; it pauses while flying or while the blinking switch
		/// is off.
		/// </summary>
		private void UpdateBlinking()
		{
			if (!BlinkingEnabled || IsFlying)
			{
				return;
			}
			
			_blinkingCooldownRemaining -= GameTime.DeltaTime;

			if (_blinkingCooldownRemaining <= 0.0f)
			{
				if (_isBlinking)
				{
					_blinkingCooldownRemaining = UnityEngine.Random.Range(0.1f, 7.0f);
					_isBlinking = false;
				}
				else
				{
					_blinkingCooldownRemaining = UnityEngine.Random.Range(0.1f, 0.3f);
					_isBlinking = true;
				}

				SpriteName = DefaultSpriteName;
				SpriteIndex = DefaultSpriteIndex;
			}
		}

		public void UpdateZWeight()
		{
			UpdateZValue();
		}

		/// <summary>
		/// One frame of player logic. The stages run in order, and each of the first four ends the
		/// frame: a playing animation, the ascent, the descent, and a landing glide. Only after
		/// none of these applies are touch events, input steps, menu keys and the action button
		/// handled.
		/// </summary>
		protected override void UpdateLogic()
		{
			base.UpdateLogic();

			UpdateBlinking();

			if (AnimationActive)
			{
				// Counts the animation offset down by 16 to a floor of 0; for example, 512 reaches
				// 0 after 32 frames.
				if (AnimationOffset > 0)
				{
					AnimationOffset -= 16;

					if (AnimationOffset < 0)
					{
						AnimationOffset = 0;
					}
				}

				UpdateAnimationPosition();
				return;
			}

			// The ascent and descent drop by 8 per frame, so each takes 32 frames from 256; the
			// landing animation starts on the frame the descent reaches 0.
			if (FlyingRemainingAscent > 0)
			{
				FlyingRemainingAscent -= 8;
				return;
			}
			else if (FlyingRemainingDescent > 0)
			{
				FlyingRemainingDescent -= 8;

				if (FlyingRemainingDescent <= 0)
				{
					FlyingLandingAnimation();
				}
				return;
			}
			else if (_flyingLandingPosition.HasValue)
			{
				UpdateAirshipMovement();

				// Signed distances from the circle in 1/256 tile units. Once a distance has the
				// same sign as its velocity, the glide has passed the circle, so that axis snaps
				// to it and stops. With the 24-per-frame example, the snap happens on the frame
				// after the distance reaches exactly 0. When both axes have stopped, the descent
				// starts.
				var horizontalDistance = (X * 256 + FlyingOffsetX) - (_flyingLandingPosition.Value.x * 256.0f);
				var verticalDistance = (Y * 256 + FlyingOffsetY) - (_flyingLandingPosition.Value.y * 256.0f);

				if ((horizontalDistance < 0.0f && _flyingHorizontalVelocity < 0) ||
					(horizontalDistance > 0.0f && _flyingHorizontalVelocity > 0))
				{
					FlyingOffsetX = 0;
					SetPosition((int)_flyingLandingPosition.Value.x, Y);
					_flyingHorizontalVelocity = 0;
				}

				if ((verticalDistance < 0.0f && _flyingVerticalVelocity < 0) ||
					(verticalDistance > 0.0f && _flyingVerticalVelocity > 0))
				{
					FlyingOffsetY = 0;
					SetPosition(X, (int)_flyingLandingPosition.Value.y);
					_flyingVerticalVelocity = 0;
				}

				if (_flyingHorizontalVelocity == 0 && _flyingVerticalVelocity == 0)
				{
					EndFlying();
				}
				return;
			}
			else
			{
				#region Touch Events

				// If the position we're standing on has changed since last time, then trigger touch events...
				if (
					// If we weren't tracking touch events...
					(_previousTouchEventMapId != GameMap.MapId || _previousTouchEventPosition == null || _previousTouchEventPosition.Value.x != X || _previousTouchEventPosition.Value.y != Y)
					// And no event is currently running...
					&& !GameMap.Interpreter.IsRunning && !IsMoving && !IsJumping && !AnimationActive && !IsFlying
				)
				{
					// Track the position we last reacted to, to prevent constant re-triggering.
					_previousTouchEventMapId = GameMap.MapId;
					_previousTouchEventPosition = new Vector2(X, Y);

					// If a touch event starts, the frame ends before any input is read.
					if (CheckTouchEvent() || CheckCollisionEvent())
					{
						return;
					}
				}

				#endregion

				// Player-input status lasts only while the step it started is still moving.
				IsMovingDueToPlayerInput = IsMovingDueToPlayerInput && IsMoving;

				// JumpStepRemaining keeps following RemainingStep until it reaches zero after a
				// jump.
				if (IsJumping || JumpStepRemaining > 0)
				{
					JumpStepRemaining = RemainingStep;
				}

				// Input is read only while no event is running or starting and there is no jump,
				// transition, route override or pending message.
				if (!GameMap.Interpreter.IsRunning && !GameMap.IsAnyEventStarting)
				{
					if (!IsJumping && !TransitionManager.IsTransitionPending && !MoveRouteOverridden && !GameMessage.MessagePending)
					{
						if (!IsMoving)
						{
							if (IsFlying)
							{
								UpdateAirshipMovement();
							}
							else
							{
								Direction? proposedMovementDirection = null;

								// CardinalDirection values 2, 4, 6 and 8 map to down, left, right
								// and up; any other value leaves the player where it is.
								switch (GameInput.Instance.CardinalDirection)
								{
									case 2:
										{
											proposedMovementDirection = Data.Direction.Down;
											break;
										}
									case 4:
										{
											proposedMovementDirection = Data.Direction.Left;
											break;
										}
									case 6:
										{
											proposedMovementDirection = Data.Direction.Right;
											break;
										}
									case 8:
										{
											proposedMovementDirection = Data.Direction.Up;
											break;
										}
									default:
										{
											break;
										}
								}

								if (proposedMovementDirection != null)
								{
									IsMovingDueToPlayerInput = true;
									Move(proposedMovementDirection.Value, MoveOption.Normal);
									// _isStuck is set by MakeWay's stuck check on a refused
									// player-input step; the escape step then gets one Through
									// grant.
									if (_isStuck)
									{
										FreeFromStuckSpot(X, Y);
									}
								}
							}
						}

						// On the listed map ids, the menu, map, debug Through, crawl and
						// message-reset inputs are all skipped.
						if (!(MapId == 218 || MapId == 286 || MapId == 295 || MapId == 294 || MapId == 287 || MapId == 289 || MapId == 288 || MapId == 293 || MapId == 297 || MapId == 337))
						{
							if (GameInput.Instance.IsTriggered(GameButton.Menu))
							{
								GameTemp.QueuedPartyMenu = true;
							}
							else if (GameInput.Instance.IsTriggered(GameButton.Map) && !MainData.PlayerData.MapDisabled)
							{
								GameTemp.QueuedMap = true;
							}

							// Each press also turns ThroughButtonEnabled off, so another toggle
							// needs that setting turned on again.
							if (GameInput.Instance.IsTriggered(GameButton.DebugThrough) && PlayerSettings.ThroughButtonEnabled)
							{
								PlayerSettings.ThroughButtonEnabled = false;
								_debugOverrideThrough = !_debugOverrideThrough;
								Through = _debugOverrideThrough;
							}

							// The crawl toggle needs actions enabled, a mode that allows crawling
							// and no crawl lock.
							if (!MainData.PlayerData.ActionsDisabled && GameInput.Instance.IsTriggered(GameButton.Crawl) && CanCrawl && !IsCrawlingLocked)
							{
								if (IsCrawling)
								{
									EndCrawling();
								}
								else
								{
									BeginCrawling();
								}
							}

							if (GameMessage.HasCustomSettingsSet)
							{
								GameMessage.ClearCustomSettings();
							}
						}
					}
				}

				// UpdateSprite runs only in this branch, after input has been handled.
				UpdateSprite();
			}

			// The action button is ignored while moving or while the route still holds active
			// commands.
			if (IsMoving || HasActiveMoveRoute)
			{
				return;
			}


			if (!GameMap.Interpreter.IsRunning && !GameMap.IsAnyEventStarting && !GameMessage.Visible)
			{
				// The action button handles flight first. While flying it lands on the first
				// glowing circle, and on the ground with flight unlocked it takes off from a
				// circle on the player's tile. Either case ends the frame; otherwise action events
				// are checked, and CanTriggerEvents refuses those while flying.
				if (GameInput.Instance.IsTriggered(GameButton.Action))
				{
					List<FlyingCircle> circles = SceneMap.Instance.Spriteset.FlyingCircles;

					if (IsFlying)
					{
						for (int i = 0; i < circles.Count; i++)
						{
							if (circles[i].IsGlowing)
							{
								LandOnCircle(circles[i]);
								return;
							}
						}
					}
					else if (CanFly)
					{
						for (int i = 0; i < circles.Count; i++)
						{
							if (circles[i].X == X && circles[i].Y == Y)
							{
								BeginFlying();
								return;
							}
						}
					}

					// On action button events
					CheckActionEvent();
				}
			}
		}
	}
}
