/*
 * Builds the battle-screen form of a map. The constructor loads the map by id, wraps each map
 * event in a GameEvent and a GameSprite, and turns events with reserved names into
 * BattleMapPosition slots for party members and enemies. The two GetPositionForBattler overloads
 * choose slots from those lists, and FreePosition clears every slot a battler holds. Update runs
 * queued autorun events, then advances tiles, lighting, background, events and sprites, and
 * recomputes HasRunningEvent. Dispose releases the tilemap, lighting, background and sprites that
 * the constructor built.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Graphics;
using Assets.Scripts.Serialization;
using Assets.Scripts.Tiles;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Battle
{
    /// <summary>
    /// Maintains data and state of a map during battle
    /// </summary>
    public class BattleMap
    {
        private GameMap _gameMap;
        private GameScreen _screen;
        private Data.Map _map;
        private Assets.Scripts.Tiles.Tilemap _tilemap;
        private Panorama _background;
        /// <summary>
        /// Events in map file order; Update iterates this list, not the ZWeight-sorted one.
        /// </summary>
        private List<GameEvent> _events;
        /// <summary>
        /// One sprite per event, in ascending ZWeight order, including the position-marker events.
        /// </summary>
        private List<GameSprite> _sprites;
        /// <summary>
        /// Slot lists filled from marker events named "enemy", "enemylarge", "boss", and the party
        /// names, in ZWeight order.
        /// </summary>
        private List<BattleMapPosition> _normalPositions;
        private List<BattleMapPosition> _largePositions;
        private List<BattleMapPosition> _bossPositions;
        private List<BattleMapPosition> _playerPositions;
        private MapLightingLayers _mapLightingLayers;
        /// <summary>
        /// Events flagged to run before the battle fade-in; the next Update runs and clears them,
        /// including the constructor's own Update(false) call.
        /// </summary>
        private List<GameEvent> _eventsToRunImmediately;
        /// <summary>
        /// Events flagged to autorun in battle; they are held until the first Update called with
        /// canRunEvents true.
        /// </summary>
        private List<GameEvent> _eventsPendingInterpreterRun;
        /// <summary>
        /// After each Update, true when at least one event has its interpreter running and is also
        /// active.
        /// </summary>
        public bool HasRunningEvent { get; private set; }

        public BattleMap(int mapId)
        {
            _screen = GameScreen.BattleScreen;
            _gameMap = GameMap.Instance;
            _eventsToRunImmediately = new List<GameEvent>();
            _eventsPendingInterpreterRun = new List<GameEvent>();
            _normalPositions = new List<BattleMapPosition>();
            _largePositions = new List<BattleMapPosition>();
            _bossPositions = new List<BattleMapPosition>();
            _playerPositions = new List<BattleMapPosition>();

            _map = MapFileReader.LoadMap(mapId);
            _tilemap = new Tilemap(_map, _screen);
            _mapLightingLayers = new MapLightingLayers(mapId, "", "");

            // An unknown map id ends construction with an exception.
            if (_map == null)
            {
                throw new Exception("Map does not exist: " + mapId);
            }

            _events = new List<GameEvent>();
            _sprites = new List<GameSprite>();

            // ZWeight is calculated as each event is created, so the sort below can use it at
            // once.
            for (var i = 0; i < _map.Events.Length; i++)
            {
                _events.Add(new GameEvent(_gameMap, _screen, _map.Id, _map.Events[i], true, immediatelyCalculateZWeight: true));
            }

            // When this is sorted, the relative ordering will prevent overlapping events.
            List<GameEvent> eventsOrdered = _events.OrderBy(x => x.ZWeight).ToList();

            // For each event in ZWeight order, this loop builds its sprite, assigns its Z, records
            // any battle slot and queues autorun events.
            for (var i = 0; i < eventsOrdered.Count; ++i)
            {
                var sprite = new GameSprite(eventsOrdered[i], _tilemap.Chipset.name, _screen);
                // Party slots sit 3 tiles left of their marker event. The enemy offsets are 0, so
                // enemy slots start on the marker tile before BattleMapPosition applies its own
                // pixel shift.
                int playerOffsetX = -3;
                int playerOffsetY = 0;
                int largeEnemyOffsetX = 0;
                int largeEnemyOffsetY = 0;

                // The name is lower-cased with the player's culture, so "Enemy" and "ENEMY" both
                // match the reserved names below.
                string eventName = eventsOrdered[i].Event.Name.ToLower(PlayerSettings.CultureInfo);
                bool isMapCharacterOrEnemy = eventName == "enemy" || eventName == "enemylarge" || eventName == "boss" ||
                                             eventName == "player" || eventName == "lita" || eventName == "adrian" ||
                                             eventName == "seri" || eventName == "doren";

                // Z height must account for second set of tiles and character position from map tiles. If we must match layering semantics,
                // we should really offset the plane instead.
                int zHeight = i + 1 + (isMapCharacterOrEnemy
                    ? 27000 + i // All map characters are on layer 2 when battle starts
                    : eventsOrdered[i].EventLayer == EventLayer.BelowCharacters ? 1251 :
                      eventsOrdered[i].EventLayer == EventLayer.SameAsCharacters ? 8252 :
                      21800); // layer 3a is 20,000 + something big
                // Worked example at sorted index 2: a character or enemy marker gets 2+1+27000+2 =
                // 27005. A BelowCharacters event gets 2+1+1251 = 1254, a SameAsCharacters event
                // gets 8255, and any other layer gets 21803. Because the index is added in every
                // tier, the ZWeight order is kept within a tier.
                eventsOrdered[i].Z = zHeight; // Set a Z above all tiles and other evens

                // Each reserved name adds one slot that keeps this event's Z. Enemy slots carry
                // class Enemy. A "player" slot carries None, so any class can fall back to it. The
                // four named markers reserve their slot for one class.
                if (eventName == "enemy")
                {
                    _normalPositions.Add(new BattleMapPosition(eventsOrdered[i].Event.TileX + largeEnemyOffsetX,
                                                               eventsOrdered[i].Event.TileY + largeEnemyOffsetY,
                                                               zHeight,
                                                               CharacterBaseClass.Enemy));
                }
                else if (eventName == "enemylarge")
                {
                    _largePositions.Add(new BattleMapPosition(eventsOrdered[i].Event.TileX + largeEnemyOffsetX,
                                                              eventsOrdered[i].Event.TileY + largeEnemyOffsetY,
                                                              zHeight,
                                                              CharacterBaseClass.Enemy));
                }
                else if (eventName == "boss")
                {
                    _bossPositions.Add(new BattleMapPosition(eventsOrdered[i].Event.TileX + largeEnemyOffsetX,
                                                             eventsOrdered[i].Event.TileY + largeEnemyOffsetY,
                                                             zHeight,
                                                             CharacterBaseClass.Enemy));
                }
                else if (eventName == "player")
                {
                    _playerPositions.Add(new BattleMapPosition(eventsOrdered[i].Event.TileX + playerOffsetX,
                                                                     eventsOrdered[i].Event.TileY + playerOffsetY,
                                                                     zHeight,
                                                                     CharacterBaseClass.None));
                }
                else if (eventName.ToLower(PlayerSettings.CultureInfo) == "lita")
                {
                    _playerPositions.Add(new BattleMapPosition(eventsOrdered[i].Event.TileX + playerOffsetX,
                                                               eventsOrdered[i].Event.TileY + playerOffsetY,
                                                               zHeight,
                                                               CharacterBaseClass.Archer));
                }
                else if (eventName == "seri")
                {
                    _playerPositions.Add(new BattleMapPosition(eventsOrdered[i].Event.TileX + playerOffsetX,
                                                               eventsOrdered[i].Event.TileY + playerOffsetY,
                                                               zHeight,
                                                               CharacterBaseClass.Mage));
                }
                else if (eventName == "adrian")
                {
                    _playerPositions.Add(new BattleMapPosition(eventsOrdered[i].Event.TileX + playerOffsetX,
                                                               eventsOrdered[i].Event.TileY + playerOffsetY,
                                                               zHeight,
                                                               CharacterBaseClass.Warrior));
                }
                else if (eventName == "doren")
                {
                    _playerPositions.Add(new BattleMapPosition(eventsOrdered[i].Event.TileX + playerOffsetX,
                                                               eventsOrdered[i].Event.TileY + playerOffsetY,
                                                               zHeight,
                                                               CharacterBaseClass.Bard));
                }

                // AutorunInBattle is checked first, so an event with both flags is only queued to
                // wait for battle.
                if (eventsOrdered[i].AutorunInBattle)
                {
                    _eventsPendingInterpreterRun.Add(eventsOrdered[i]);
                }
                else if (eventsOrdered[i].AutorunBeforeBattleFadeIn)
                {
                    _eventsToRunImmediately.Add(eventsOrdered[i]);
                }

                _sprites.Add(sprite);
            }

            // The background is the map's own texture name if set. Otherwise it is the current
            // scene map's background texture, if there is one. Otherwise the name is empty, and no
            // Panorama is created.
            string bgTextureName = !string.IsNullOrWhiteSpace(_map.BackgroundTextureName) ? _map.BackgroundTextureName :
                SceneMap.Instance != null && SceneMap.Instance.Spriteset.MapBackground != null ? SceneMap.Instance.Spriteset.MapBackground.TextureName : string.Empty;
            if (!string.IsNullOrWhiteSpace(bgTextureName))
            {
                Texture2D bgTexture = ResourceUtility.LoadTexture("Panorama", bgTextureName);

                // The flag is true for textures taller than 240 px, except the one named texture,
                // and is passed on as alignWithMapTiles.
                bool bottomTint = bgTexture.height > 240 &&
                                  bgTexture.name != "Clouds(sunset)Tall";

                // Only the magnitude of the map's horizontal speed feeds the speed calculation; a
                // speed of zero turns scrolling off.
                _background = new Panorama(_screen, bgTexture,
                    Panorama.CalculateBackgroundScrollSpeed(Mathf.Abs(_map.BackgroundHorizontalScrollSpeed)),
                    _map.BackgroundHorizontalScrollSpeed != 0, 0,
                    alignWithMapTiles: bottomTint);
            }

            // Update(false) runs the before-fade-in events now but keeps the in-battle autorun
            // events queued.
            _screen.UpdateNotifications();
            _screen.Update();
            Update(false);
        }

        /// <summary>
        /// Returns the first event with this id, or null if none matches.
        /// </summary>
        public GameEvent GetEvent(int eventId)
        {
            return _events.FirstOrDefault(x => x.Id == eventId);
        }

        /// <summary>
        /// A slot reserved for this class is returned first, even if it is occupied. Otherwise the
        /// free unreserved slots are sorted by Y descending, so the lowest on screen comes first.
        /// </summary>
        public BattleMapPosition GetPositionForBattler(CharacterBaseClass playerClass)
        {
            BattleMapPosition position = _playerPositions.FirstOrDefault(x => x.ClassRequirement == playerClass);
            if (position == null)
            {
                List<BattleMapPosition> availablePositions =
                    _playerPositions.Where(x => x.IsAvailable && x.ClassRequirement == CharacterBaseClass.None)
                                    .OrderByDescending(x => x.Y).ToList();
                if (playerClass == CharacterBaseClass.Archer)
                {
                    // The archer takes the first entry, or null if none is free, which leads to
                    // the exception below.
                    return availablePositions.FirstOrDefault(); // Slide the archer to the front position
                }
                else if (availablePositions.Count == 1)
                {
                    return availablePositions[0];
                }
                else if (availablePositions.Count == 0)
                {
                    // With no free unreserved slot, the first party slot is reused whether or not
                    // it is occupied.
                    position = _playerPositions[0];
                }
                else
                {
                    // The integer Random.Range excludes its upper bound, so this picks from index
                    // 1 to Count-1. Example: for free slots at Y 160, 144 and 128, only 144 or 128
                    // can be chosen, and the 160 slot is left for the archer.
                    position = availablePositions[UnityEngine.Random.Range(1, availablePositions.Count)];
                }
            }

            if (position == null)
            {
                throw new Exception("Battle map has insufficient player spots!");
            }

            return position;
        }

        /// <summary>
        /// Boss is checked before large. A boss or large enemy with no free slot of its kind falls
        /// back to free normal slots. A normal enemy with none free goes straight to the fallback
        /// below.
        /// </summary>
        public BattleMapPosition GetPositionForBattler(bool isBoss, bool isLarge)
        {
            List<BattleMapPosition> availablePositions;
            if (isBoss)
            {
                availablePositions = _bossPositions.Where(x => x.IsAvailable).ToList();
            }
            else if (isLarge)
            {
                availablePositions = _largePositions.Where(x => x.IsAvailable).ToList();
            }
            else
            {
                availablePositions = _normalPositions.Where(x => x.IsAvailable).ToList();
            }

            if (availablePositions.Count == 0 && (isBoss || isLarge))
            {
                availablePositions = _normalPositions.Where(x => x.IsAvailable).ToList();
            }

            if (availablePositions.Count == 0)
            {
                if (PlatformSettings.BetaEnabled)
                {
                    Logging.LogWarning("Battle map has insufficient " + (isLarge ? "large " : isBoss ? "boss " : "normal ") + "enemy spots!");
                }

                // With nothing free, the first normal slot is returned, then the first large slot,
                // then the first boss slot, even if occupied.
                if (_normalPositions.Count > 0)
                {
                    return _normalPositions[0];
                }

                if (_largePositions.Count > 0)
                {
                    return _largePositions[0];
                }

                if (_bossPositions.Count > 0)
                {
                    return _bossPositions[0];
                }

                // The last resort is tile (10,8) at Z 27000. Its class is None, so the pixel
                // position becomes X 160, Y 128 - 16 = 112.
                return new BattleMapPosition(10, 8, 27000);
            }

            // The integer Random.Range excludes its upper bound, so any free slot in the list can
            // be chosen.
            return availablePositions[UnityEngine.Random.Range(0, availablePositions.Count)];
        }

        /// <summary>
        /// Searches all four lists by reference, so every slot this battler holds is cleared; a
        /// battler with no slot changes nothing.
        /// </summary>
        public void FreePosition(Battler battler)
        {
            List<BattleMapPosition> battlersPositions = _normalPositions.Where(x => ReferenceEquals(x.Occupant, battler)).ToList();
            battlersPositions.AddRange(_largePositions.Where(x => ReferenceEquals(x.Occupant, battler)));
            battlersPositions.AddRange(_bossPositions.Where(x => ReferenceEquals(x.Occupant, battler)));
            battlersPositions.AddRange(_playerPositions.Where(x => ReferenceEquals(x.Occupant, battler)));

            foreach (BattleMapPosition mapPosition in battlersPositions)
            {
                mapPosition.Occupant = null;
            }
        }

        public void Update(bool canRunEvents = true)
        {
            // Immediate events run on every call, even when canRunEvents is false. Clearing the
            // list afterwards means each one runs only once.
            for (var i = 0; i < _eventsToRunImmediately.Count; ++i)
            {
                _eventsToRunImmediately[i].ForceRunInterpreter();
            }

            if (_eventsToRunImmediately.Count > 0)
            {
                _eventsToRunImmediately.Clear();
            }

            if (canRunEvents)
            {
                // Each pending event runs once, on the first call that allows events, and then the
                // list is cleared.
                for (var i = 0; i < _eventsPendingInterpreterRun.Count; ++i)
                {
                    _eventsPendingInterpreterRun[i].ForceRunInterpreter();
                }

                if (_eventsPendingInterpreterRun.Count > 0)
                {
                    _eventsPendingInterpreterRun.Clear();
                }
            }

            _tilemap.Update();
            _mapLightingLayers.Update(_screen);

            if (_background != null)
            {
                _background.Update(_gameMap, _screen);
            }

            // Reset before the loop so the flag reflects only this call's events.
            HasRunningEvent = false;
            for (var i = 0; i < _events.Count; i++)
            {
                _events[i].UpdateParallel(parallelUpdate: false);
                _events[i].Update();
                HasRunningEvent = HasRunningEvent || (_events[i].InterpreterRunning && _events[i].Active);
            }

            for (var i = 0; i < _sprites.Count; i++)
            {
                _sprites[i].Update();
            }

            // Clouds and borders are updated only when a GameMap instance exists.
            if (GameMap.Instance != null)
            {
                GameMap.Instance.UpdateClouds(_screen);
                GameMap.Instance.UpdateBorders(_map, _tilemap);
            }
        }

        public void Dispose()
        {
            _mapLightingLayers.Dispose();
            _tilemap.Dispose();

            // A background exists only when the constructor found a texture name.
            if (_background != null)
            {
                _background.Dispose();
            }

            _sprites.ForEach(x => x.Dispose());
        }
    }

    /// <summary>
    /// A battle slot in pixel coordinates, using 16-pixel tiles, plus a draw Z and an optional
    /// class reservation.
    /// </summary>
    public class BattleMapPosition
    {
        /// <summary>
        /// Neither GetPositionForBattler overload sets this; callers assign it, and FreePosition
        /// clears it.
        /// </summary>
        public Battler Occupant { get; set; }
        public int X { get; private set; }
        public int Y { get; private set; }
        public int Z { get; private set; }
        public CharacterBaseClass ClassRequirement { get; private set; }

        /// <summary>
        /// A slot is free when it is empty, or when it is unreserved and its occupant is dead.
        /// Class-reserved and Enemy slots held by a dead battler stay taken until FreePosition
        /// clears them.
        /// </summary>
        public bool IsAvailable => Occupant == null ||
                                   (Occupant.IsDead && ClassRequirement == CharacterBaseClass.None);

        /// <summary>
        /// Worked example: an enemy marker at tile (12,5) gives X 192 - 54 = 138 and Y 80. A party
        /// marker at tile 20 moves to tile 17 through the -3 offset, so at row 9 it gives X 272 and
        /// Y 144 - 16 = 128.
        /// </summary>
        public BattleMapPosition(int tileX, int tileY, int z, CharacterBaseClass classRequirement = CharacterBaseClass.None)
        {
            X = tileX * 16;
            Y = tileY * 16;
            Z = z;
            if (classRequirement != CharacterBaseClass.Enemy)
            {
                Y -= 16; // Characters originate 1 tile above the event, so we offset by 16px
            }
            else
            {
                X -= 54;
            }
            ClassRequirement = classRequirement;
        }
    }
}
