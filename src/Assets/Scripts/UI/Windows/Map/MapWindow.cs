/*
 * Shows a scrollable, zoomable world map made of two sprites, green and snow, both placed under
 * one parent object whose position scrolls them. The constructor builds both sprites and the
 * teleport locations, then adds icons for visible locations and a player marker. It shows the map
 * the player is on, then zooms and centres. Every move goes through KeepMapWithinScreenBounds and
 * then UpdateMapPosition, which saves the parent position for the current map and places that
 * map's icons again for the shared scale. Texture pixels become world units by multiplying by
 * 0.0625. TeleportWindow adds a list of unlocked locations; choosing one switches maps, centres on
 * it, and Action teleports the player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Audio;
using Assets.Scripts.Data;
using Assets.Scripts.Graphics;
using Assets.Scripts.Input;
using Assets.Scripts.Models;
using Assets.Scripts.UI.Controls;
using Assets.Scripts.UI.ViewModels.Map;
using UnityEngine;

namespace Assets.Scripts.UI.Windows.Map
{
	/// <summary>
	/// Base window whose constructor also sets things up for TeleportWindow, which overrides Update
	/// and Dispose.
	/// </summary>
	public class MapWindow
	{
        /// <summary>
        /// Created empty in the constructor and disposed item by item in Dispose.
        /// </summary>
        private List<TextMapObject> _textMapObjects;

		/// <summary>
		/// ScrollMap multiplies its input by DEFAULT_MAP_SCROLL_SPEED and divides by
		/// MAX_MAP_SCROLL_SPEED. So one unit of input moves the map 7/16 = 0.4375 world units.
		/// </summary>
		public const float MIN_MAP_SCROLL_SPEED = 6, MAX_MAP_SCROLL_SPEED = 16, DEFAULT_MAP_SCROLL_SPEED = 7;

		protected int Z { get; private set; }

		public bool Disposed { get; private set; }

		protected MapObject PlayerIcon { get; private set; }

		/// <summary>
		/// The player's spot in map-texture pixels, computed in the constructor. It stays 0 when no
		/// map settings match the current map id, and Action centres on it.
		/// </summary>
		protected int PlayerWorldMapPositionX { get; private set; }
		protected int PlayerWorldMapPositionY { get; private set; }

		protected GameObject MapParent { get; private set; } // To contain the map, the player icon, and other icons, labels, etc.

		protected GameObject GreenMap { get; private set; }
		protected GameObject SnowMap { get; private set; }
		protected GameObject CurrentMap { get; private set; }

		/// <summary>
		/// Zoom factor shared by the active map's localScale, every icon position and the scroll
		/// bounds.
		/// </summary>
		private float _currentScale;
		/// <summary>
		/// Lowest zoom per map, so the map is never narrower than the widest screen. For example, a
		/// screen width of 320 over a 1280-wide sprite gives 0.25.
		/// </summary>
		private float _minimumGreenMapZoom, _minimumSnowMapZoom;
		private float _currentMapWidth, _currentMapHeight;

		/// <summary>
		/// Parent position saved for each map by UpdateMapPosition and restored by SwitchMap, so
		/// each map keeps its own scroll.
		/// </summary>
		private Vector2 _greenMapPosition, _snowMapPosition;

		public MapWindow()
		{
			// Passed to both map sprites; the icons and the player marker are created with 32506.
			Z = 32501;

			// Both defaults are .45, so the starting scale is 0.45 in either scene type.
			_currentScale = GameScene.CurrentSceneType == GameSceneType.Teleport ? DEFAULT_TELEPORT_MAP_ZOOM : DEFAULT_MAP_ZOOM;

			GameObject mapParent = new GameObject();
			mapParent.name = "Map Parent";
			MapParent = mapParent;

			// Load the texture
			Texture2D greenTexture = ResourceUtility.LoadTexture("Menus", "MapGreen");

			// Then the sprite.
			GreenMap = SpriteUtility.CreateSprite(0, 0, greenTexture, new Rect(0, 0, greenTexture.width, greenTexture.height), Z, "Map - Green", 1, null);
			GreenMap.transform.SetParent(MapParent.transform);
			GreenMap.transform.position = new Vector3(0, 0);

			Texture2D snowTexture = ResourceUtility.LoadTexture("Menus", "MapSnow");

			// Then the sprite.
			SnowMap = SpriteUtility.CreateSprite(0, 0, snowTexture, new Rect(0, 0, snowTexture.width, snowTexture.height), Z, "Map - Snow", 1, null);
			SnowMap.transform.SetParent(MapParent.transform);
			SnowMap.transform.position = new Vector3(0, 0);

			_greenMapObjects = new List<MapObject>();
            _snowMapObjects = new List<MapObject>();

			// Must be filled before AddAraFellMapObjects, which reads both location lists. Each
			// entry's boolean argument comes from comparing a MainData variable with 9.
			GreenMapLocations = new List<MapTeleportLocation>(new[]
			{
				new MapTeleportLocation(1, 483, 1360, "Aloria", "Map - TeleportIcon", MainData.GetVariable(322) == 9, 9, 4, 6),
				new MapTeleportLocation(2, 849, 904, "Castle Atana", "Map - TeleportIcon", MainData.GetVariable(323) == 9, 37, 53, 18),
				new MapTeleportLocation(3, 326, 931, "Blood Forest", "Map - TeleportIcon", MainData.GetVariable(324) == 9, 243, 11, 37), 
				new MapTeleportLocation(4, 922, 290, "Holy Land", "Map - TeleportIcon", MainData.GetVariable(325) == 9, 94, 19, 17),
				new MapTeleportLocation(5, 675, 40, "Eldrinor", "Map - TeleportIcon", MainData.GetVariable(326) == 9, 190, 12, 14),
				new MapTeleportLocation(6, 256, 1069, "Orchards", "Map - TeleportIcon", MainData.GetVariable(327) == 9, 15, 9, 8), 
				new MapTeleportLocation(7, 570, 987, "Quarry", "Map - TeleportIcon", MainData.GetVariable(329) == 9, 25, 14, 95),
				new MapTeleportLocation(8, 1267, 1186, "Seramai Plains", "Map - TeleportIcon", MainData.GetVariable(330) == 9, 101, 9, 8),
				new MapTeleportLocation(9, 174, 143, "Silvara", "Map - TeleportIcon", MainData.GetVariable(331) == 9, 107, 13, 8),
				new MapTeleportLocation(10, 815, 1069, "Springs", "Map - TeleportIcon", MainData.GetVariable(332) == 9, 22, 7, 5),
				new MapTeleportLocation(11, 261, 614, "Talani's Shop", "Map - TeleportIcon", MainData.GetVariable(333) == 9, 51, 15, 67) 
			});

			// Only one snow location. IsSnowMap makes TeleportWindow sort it after the green ones
			// and switch to the snow map when it is selected.
			SnowMapLocations = new List<MapTeleportLocation>(new[]
			{
				new MapTeleportLocation(12, 526, 796, "Orlian", "Map - TeleportIcon", MainData.GetVariable(328) == 9, 79, 52, 21) { IsSnowMap = true }
			});

			// Runs after both sprites and both object lists exist, because AddVisibleMapIcons
			// reads the sprite sizes and adds to the lists.
			AddAraFellMapObjects();

			// Add the player's icon
			GamePlayer player = MainData.GamePlayer;

			// Max(1, …) keeps the divisor used for the player position at least 1, even when no
			// map is loaded.
			int mapWidth = Mathf.Max(1, GameMap.Instance.Map == null ? 0 : GameMap.Instance.Map.Width);
			int mapHeight = Mathf.Max(1, GameMap.Instance.Map == null ? 0 : GameMap.Instance.Map.Height);

			// A null result means no player marker, and the green map is shown.
			var mapSettings = Database.MapSettings.FirstOrDefault(m => m.Id == GameMap.Instance.MapId);
			bool isInSnowLands = mapSettings != null && mapSettings.IsSnowMap;

            // Get the map since we're about to use it's bounds
            float mapRectWidth = isInSnowLands
                ? SnowMap.GetComponent<SpriteRenderer>().sprite.rect.width
                : GreenMap.GetComponent<SpriteRenderer>().sprite.rect.width;
            float mapRectHeight = isInSnowLands
                ? SnowMap.GetComponent<SpriteRenderer>().sprite.rect.height
                : GreenMap.GetComponent<SpriteRenderer>().sprite.rect.height;

            if (mapSettings != null)
			{
				Texture2D playerIconTexture = ResourceUtility.LoadTexture("Menus", "MapPlayerIcon");

				// Scales the tile position linearly into the map's pixel range. For example, X 25
				// on a 100-wide map with MapStartX 200 and MapEndX 600 gives 200 + 0.25 × 400 =
				// 300.
				PlayerWorldMapPositionX = mapSettings.MapStartX + (int)((player.X / (double)mapWidth) * (mapSettings.MapEndX - mapSettings.MapStartX));
				PlayerWorldMapPositionY = mapSettings.MapStartY + (int)((player.Y / (double)mapHeight) * (mapSettings.MapEndY - mapSettings.MapStartY));

				// Create a sprite for the player
				var playerIcon = SpriteUtility.CreateSprite(0, 0, 32506, playerIconTexture, 1, MapParent, "Player Marker");

				// Shift the icon left by four texture widths
				var extraWidth = -4*playerIconTexture.width;

				// Joins the object list of its own map, so SwitchMap shows or hides it and
				// UpdateMapPosition moves it.
				PlayerIcon = new MapObject(playerIcon, PlayerWorldMapPositionX + extraWidth, PlayerWorldMapPositionY)
                {
                    TextureWidth = playerIconTexture.width,
                    TextureHeight = playerIconTexture.height,
                    MapTextureWidth = (int)mapRectWidth,
                    MapTextureHeight = (int)mapRectHeight
                };

                if (mapSettings.IsSnowMap)
					_snowMapObjects.Add(PlayerIcon);
				else
					_greenMapObjects.Add(PlayerIcon);
			}

            _textMapObjects = new List<TextMapObject>();

            _greenMapObjects.AddRange(_textMapObjects);

			// Show the map the player is currently on.
			SwitchMap(isInSnowLands ? SnowMap : GreenMap);
			// Scrolls by zero, which clamps the restored position and places the icons without
			// moving the map.
			ScrollMap(0, 0);

			// Computed only after SwitchMap. The ZoomMap call inside SwitchMap saw both minimums
			// still at 0, so the zoom floor first applies in the next ZoomMap.
			_minimumGreenMapZoom = GameScreen.MaxPossibleWidth / (float)GreenMap.GetComponent<SpriteRenderer>().sprite.rect.width;
			_minimumSnowMapZoom = GameScreen.MaxPossibleWidth / (float)SnowMap.GetComponent<SpriteRenderer>().sprite.rect.width;

			ZoomMap(_currentScale); // To re-adjust coordinates, etc. relevant to the zoom level

            // Centres only when a marker was made.
            if (PlayerIcon != null)
                CenterOnPosition(PlayerWorldMapPositionX, PlayerWorldMapPositionY);
		}

		/// <summary>
		/// Casting the location lists requires each MapTeleportLocation to be a
		/// MapObjectPlacementInfo.
		/// </summary>
		private void AddAraFellMapObjects()
		{
			AddVisibleMapIcons(GreenMapLocations.Cast<MapObjectPlacementInfo>(), false);
			AddVisibleMapIcons(SnowMapLocations.Cast<MapObjectPlacementInfo>(), true);
		}


		/// <summary>
		/// Creates a sprite only for entries whose Visible is true, loading each texture from
		/// "Picture" by its PictureName. It copies the icon and map sizes so RepositionMapObject
		/// can work out offsets.
		/// </summary>
		private void AddVisibleMapIcons(IEnumerable<MapObjectPlacementInfo> icons, bool isSnowMap)
		{
			var objectList = isSnowMap ? _snowMapObjects : _greenMapObjects;

			float mapRectWidth = isSnowMap
                ? SnowMap.GetComponent<SpriteRenderer>().sprite.rect.width
                : GreenMap.GetComponent<SpriteRenderer>().sprite.rect.width;
			float mapRectHeight = isSnowMap
                ? SnowMap.GetComponent<SpriteRenderer>().sprite.rect.height
                : GreenMap.GetComponent<SpriteRenderer>().sprite.rect.height;

			foreach (var place in icons)
			{
				if (place.Visible)
				{
					var iconTexture = ResourceUtility.LoadTexture("Picture", place.PictureName);
					var icon = new MapObject(SpriteUtility.CreateSprite(0, 0, 32506, iconTexture, MapParent, ""), place.MapPositionX, place.MapPositionY)
					{
						TextureWidth = iconTexture.width,
						TextureHeight = iconTexture.height,
						MapTextureWidth = (int) mapRectWidth,
						MapTextureHeight = (int) mapRectHeight
					};
					objectList.Add(icon);
					RepositionMapObject(icon);
				}
			}
		}

		/// <summary>
		/// Turns an icon's pixel position into a world position at the current scale. For a 32×32
		/// icon at X 483 with scale 0.45: (483 − 16) × 0.45 × 0.0625 = 13.134, then +0.9 gives
		/// 14.034.
		/// </summary>
		private void RepositionMapObject(MapObject mapObject)
		{
			float newXPosition = ((mapObject.OriginalPositionX - mapObject.TextureHeight / 2) * _currentScale) * 0.0625f;
			float newYPosition = ((mapObject.OriginalPositionY - mapObject.TextureHeight / 2) * -0.0625f + 15f) * _currentScale;

	        // Get the offset based on which direction the sprite is meant to render.
            // (The 1/2) texture width/height offsets makes it so the sprite is rendered southwest,
            // whereas below adjusts so it's rendered northeast.
            newXPosition += mapObject.TextureWidth * 0.0625f * _currentScale;
	        newYPosition -= (mapObject.TextureHeight * 0.0625f) * _currentScale;

            // Then move the map icon up by the map's height so it lands in the correct spot on the minimap.
			float backupOffsetAmount = mapObject.MapTextureHeight * _currentScale * 0.0625f;
			// The 15 × scale added earlier cancels here. The net Y is scale × 0.0625 ×
			// (MapTextureHeight − OriginalPositionY − TextureHeight/2), where the halving is
			// integer division.
			backupOffsetAmount -= 15f * _currentScale;
	        
            mapObject.SetPosition(newXPosition, newYPosition + backupOffsetAmount);
		}

        /// <summary>
        /// Does nothing when the map is already current. The first call hides both sprites. It then
        /// records the new map's size, shows only that map's icons, restores its saved position and
        /// applies the zoom again so the new map's floor applies.
        /// </summary>
        protected virtual void SwitchMap(GameObject newMap)
        {
			if (CurrentMap == newMap)
				return;

	        if (CurrentMap != null)
				CurrentMap.SetActive(false);
			else
			{
				GreenMap.SetActive(false);
				SnowMap.SetActive(false);
			}
            

            CurrentMap = newMap;
            newMap.SetActive(true);


			_currentMapWidth = CurrentMap.GetComponent<SpriteRenderer>().sprite.rect.width;
			_currentMapHeight = CurrentMap.GetComponent<SpriteRenderer>().sprite.rect.height;

			_greenMapObjects.ForEach(x => x.GameObject.SetActive(CurrentMap == GreenMap));
			_snowMapObjects.ForEach(x => x.GameObject.SetActive(CurrentMap == SnowMap));

			// A map that has never been moved returns to the default zero position.
			MapParent.transform.position = newMap == GreenMap ? _greenMapPosition : _snowMapPosition;

			ZoomMap(_currentScale);
        }

		/// <summary>
		/// The only place the per-map positions are saved. Only the current map's icons are placed
		/// again.
		/// </summary>
		private void UpdateMapPosition(float x, float y)
		{
			MapParent.transform.position = new Vector3(x, y);

			if (CurrentMap == SnowMap)
			{
				_snowMapPosition = MapParent.transform.position;
				for (int i = 0; i < _snowMapObjects.Count; i++)
					RepositionMapObject(_snowMapObjects[i]);
			}
			else
			{
				_greenMapPosition = MapParent.transform.position;
				for (int i = 0; i < _greenMapObjects.Count; i++)
					RepositionMapObject(_greenMapObjects[i]);
			}
		}

		/// <summary>
		/// For example, one frame with Down held adds 1 × 7 / 16 = 0.4375 to Y before clamping.
		/// </summary>
		private void ScrollMap(float xAmount, float yAmount)
		{
			xAmount *= DEFAULT_MAP_SCROLL_SPEED;
			yAmount *= DEFAULT_MAP_SCROLL_SPEED;

			// Move the map in the correct direction based off the speed it's meant to go at.
			var mapPosition = MapParent.transform.position;
			float newX = mapPosition.x + xAmount / MAX_MAP_SCROLL_SPEED;
			float newY = mapPosition.y + yAmount / MAX_MAP_SCROLL_SPEED;

			// Make sure the map can't scroll outside the screen; reposition if so
			KeepMapWithinScreenBounds(ref newX, ref newY);

			// Then actually reposition it.
			UpdateMapPosition(newX, newY);
		}

		/// <summary>
		/// Scale change for each frame a zoom button is held.
		/// </summary>
		private const float ZOOM_INTERVAL = 0.007f;
        private const float MIN_SCALE = .1f, MAX_SCALE = 1.5f;
		private const float DEFAULT_TELEPORT_MAP_ZOOM = .45f;
		private const float DEFAULT_MAP_ZOOM = .45f;

		/// <summary>
		/// Clamps to MIN_SCALE..MAX_SCALE, then raises the value to the current map's floor. It
		/// then passes the old scale minus the new one on, so the value is positive when zooming
		/// out.
		/// </summary>
		private void ZoomMap(float newScale)
		{
			float lastScale = _currentScale;
			
            if (newScale < MIN_SCALE)
                _currentScale = MIN_SCALE;
            else if (newScale > MAX_SCALE)
                _currentScale = MAX_SCALE;
            else
                _currentScale = newScale;

			// Can't scale the map down too much since we don't want any white space around the map.
			// So if the minimum scale would put white space around the map, prevent it.
			if (CurrentMap == GreenMap && _currentScale < _minimumGreenMapZoom)
				_currentScale = _minimumGreenMapZoom;
			else if (CurrentMap == SnowMap && _currentScale < _minimumSnowMapZoom)
				_currentScale = _minimumSnowMapZoom;

			var differenceInScale = lastScale - _currentScale;

			UpdateMapZoom(CurrentMap, differenceInScale);
		}

		/// <summary>
		/// Only the map sprite is rescaled; icons follow through UpdateMapPosition. For example,
		/// going from 0.45 to 0.457 on a 1280-wide map moves X by −0.007 × 1280 × 0.0625 × 0.5 =
		/// −0.28.
		/// </summary>
		private void UpdateMapZoom(GameObject map, float deltaScale)
		{
			map.transform.localScale = new Vector3(_currentScale, _currentScale, _currentScale);

			// --- Changing a map object's scale anchors it by the top left corner. ---
			// So, we get the new size of the map, and move it to the left/up by half of it's size so the new size is
			// all related around the center
			var amountToMoveMapX = deltaScale * _currentMapWidth * 0.0625f * 0.5f;
			var amountToMoveMapY = deltaScale * _currentMapHeight * 0.0625f * 0.5f;

			float newPositionX = map.transform.position.x + amountToMoveMapX;
			float newPositionY = map.transform.position.y + amountToMoveMapY;

			// Make sure the map can't scroll outside the screen; reposition if so
			KeepMapWithinScreenBounds(ref newPositionX, ref newPositionY);

			UpdateMapPosition(newPositionX, newPositionY);
		}

		/// <summary>
		/// Centers around a map coordinate/point.
		/// </summary>
		/// <param name="x">The point's X-Coordinate on the scaled map</param>
		/// <param name="y">The point's Y-Coordinate on the scaled map</param>
		protected void CenterOnPosition(int x, int y)
		{
			// When dealing with positioning objects on the map, they are anchored by their top left corner, not middle.
			// So we have to account for this when centering around a point by offsetting the scaled values by half the 
			// map's bounding box width/height
			float newCenteredWidthPosition = 10f;
			// X result is 10 − x × 0.0625 × scale. For x 483 at scale 0.45 this gives 10 − 13.584
			// = −3.584, before clamping.
			float scaledWidthCoord = x * 0.0625f * _currentScale;
			newCenteredWidthPosition -= scaledWidthCoord; // Zero it out

			// Y result is 7.5 + y × 0.0625 × scale − the scaled map height, so the map's bottom
			// edge is taken into account.
			float scaledHeightDivisor = _currentMapHeight * _currentScale * 0.0625f;
			float newCenteredHeightPosition = 7.5f;
			float scaledHeightCoord = y * 0.0625f * _currentScale;
			newCenteredHeightPosition += scaledHeightCoord;
			newCenteredHeightPosition -= scaledHeightDivisor;

			KeepMapWithinScreenBounds(ref newCenteredWidthPosition, ref newCenteredHeightPosition);

			// Reposition the map
			UpdateMapPosition(newCenteredWidthPosition, newCenteredHeightPosition);
		}

		/// <summary>
		/// Limits X to [right screen edge − scaled map width, left screen edge] and Y to [15 −
		/// scaled map height, 0]. For example, a 1440-high map at 0.45 is 40.5 units tall, so Y is
		/// kept within [−25.5, 0].
		/// </summary>
		protected virtual void KeepMapWithinScreenBounds(ref float x, ref float y)
		{
			// Get how much the current map is shifted.
			float currentMapXShift = _currentMapWidth * _currentScale * 0.0625f;
			float currentMapYShift = _currentMapHeight * _currentScale * 0.0625f;

			// Set up boundaries of movement for the map.
			float minimumX = ((GameScreen.MaxScreenX * 0.0625f) - currentMapXShift);
			float maximumX = (GameScreen.MinScreenX * 0.0625f);
			x = Mathf.Clamp(x, minimumX, maximumX);

			// Map can't go down any further
			float maximumY = (15f - currentMapYShift);
			// Map can't go up any further
			float minimumY = 0;

			y = Mathf.Clamp(y, maximumY, minimumY);
		}

		/// <summary>
		/// Held directions scroll every frame, and opposite keys cancel. PageLeft zooms in and
		/// PageRight zooms out, but only one of them applies per frame. Action centres on the
		/// player's position, or on (0,0) when there is no marker, and returns, so Map is not read
		/// in that frame.
		/// </summary>
		public virtual void Update()
        {
            if (Disposed)
                return;

			if (GameInput.Instance.IsPressed(GameButton.Down))
				ScrollMap(0, 1);
			if (GameInput.Instance.IsPressed(GameButton.Up))
				ScrollMap(0, -1);
			if (GameInput.Instance.IsPressed(GameButton.Left))
				ScrollMap(1, 0);
			if (GameInput.Instance.IsPressed(GameButton.Right))
				ScrollMap(-1, 0);

			if (GameInput.Instance.IsPressed(GameButton.PageLeft))
				ZoomMap(_currentScale + ZOOM_INTERVAL);
			else if (GameInput.Instance.IsPressed(GameButton.PageRight))
				ZoomMap(_currentScale - ZOOM_INTERVAL);

            if (GameInput.Instance.IsTriggered(GameButton.Action))
            {
                CenterOnPosition(PlayerWorldMapPositionX, PlayerWorldMapPositionY);
                return;
            }

			if (GameInput.Instance.IsTriggered(GameButton.Map))
			{
				SoundEffects.PlayDecision();
				SwitchMap(CurrentMap == GreenMap ? SnowMap : GreenMap);
			}
        }

		/// <summary>
		/// Set in the base constructor, which runs before TeleportWindow's constructor body reads
		/// them.
		/// </summary>
		protected List<MapTeleportLocation> GreenMapLocations { get; private set; }
		protected List<MapTeleportLocation> SnowMapLocations { get; private set; }
		private List<MapObject> _greenMapObjects;
		private List<MapObject> _snowMapObjects;

        /// <summary>
        /// Sets Disposed first so the base Update stops, then destroys both map sprites and the
        /// parent object.
        /// </summary>
        public virtual void Dispose()
        {
            Disposed = true;

            _textMapObjects.ForEach(x => x.Dispose());

            UnityEngine.Object.Destroy(GreenMap);
            UnityEngine.Object.Destroy(SnowMap);
            UnityEngine.Object.Destroy(MapParent);
        }
    }

	public class TeleportWindow : MapWindow
	{
		/// <summary>
		/// The base constructor has already built both maps, the locations and the icons when this
		/// body runs.
		/// </summary>
		public TeleportWindow(int teleporterId)
		{
            int mapBackgroundX = GameScreen.MinScreenX + 1;
            int mapBackgroundY = 0;
		    int mapBackgroundZ = 60;
            _teleportLocationListBackground = new Window("Teleport Location List", mapBackgroundZ,
                WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled);
			_teleportLocationListBackground.UpdatePositionAndBounds(mapBackgroundX, mapBackgroundY, 80, 154);
		    _teleportLocationListBackground.ShowFrameAndBackground = true;

            List<MapTeleportLocation> locations = new List<MapTeleportLocation>();
            locations.AddRange(GreenMapLocations);
            locations.AddRange(SnowMapLocations);

            // Only show unlocked ones, green map locations first
            locations = locations.Where(o => o.Unlocked).OrderBy(o => o.IsSnowMap).ToList();

			// List window placed 8 units right of the background's left edge and one Z step above
			// it.
			_teleportLocationList = new OptionListWindow<MapTeleportLocation>("Teleport locations", 1, mapBackgroundX + 8, 8, 80, 240, mapBackgroundZ + 1, 12,
				WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled, WindowCorner.Bejeweled);
			_teleportLocationList.SetOptions(locations.Select(o => new UsableOption<MapTeleportLocation>(o, SystemColor.ColorDefault, o.Name)).ToList());

			// Selects the location of the teleporter used. When no Id matches, the list's default
			// selection stays.
			for (int i = 0; i < locations.Count; i++)
			{
				if (locations[i].Id == teleporterId)
				{
					_teleportLocationList.SetSelectedIndex(i);
					break;
				}
			}

			// The list is already filtered to unlocked entries, so this is true exactly when it is
			// not empty.
			_hasSelectableTeleportLocations = locations.Any(o => o.Unlocked);

            // Centres on the selection without switching maps here.
            if (_teleportLocationList.SelectedValue != null)
			    CenterOnPosition(_teleportLocationList.SelectedValue.MapPositionX, _teleportLocationList.SelectedValue.MapPositionY);

			_teleportLocationList.Active = true;
		}

		private OptionListWindow<MapTeleportLocation> _teleportLocationList;
		private Window _teleportLocationListBackground;
		private bool _hasSelectableTeleportLocations;

		/// <summary>
		/// Does not call the base Update, so arrow scrolling, zooming and the Disposed check do not
		/// run here.
		/// </summary>
		public override void Update()
		{
			// When the list is inactive, Up or Down turns it back on and ends the frame.
			if (!_teleportLocationList.Active && _hasSelectableTeleportLocations)
			{
				if (GameInput.Instance.IsTriggered(GameButton.Up) || GameInput.Instance.IsTriggered(GameButton.Down))
				{
					_teleportLocationList.Active = true;
					return;
				}
			}

			// Compares the selection before and after the list's update to find a change. On a
			// change, it switches to the location's map if needed, then centres on the location.
			var oldValue = _teleportLocationList.SelectedValue;
			_teleportLocationList.Update();
			if (_teleportLocationList.SelectedValue != oldValue && _teleportLocationList.SelectedValue != null)
			{
				if ((_teleportLocationList.SelectedValue.IsSnowMap && CurrentMap != SnowMap) ||
				    (!_teleportLocationList.SelectedValue.IsSnowMap && CurrentMap != GreenMap))
				{
					SwitchMap(CurrentMap == SnowMap ? GreenMap : SnowMap);
				}
				CenterOnPosition(_teleportLocationList.SelectedValue.MapPositionX, _teleportLocationList.SelectedValue.MapPositionY);
			}

			// Map switches maps. Otherwise Action teleports, but only when the list has a
			// selection.
			if (GameInput.Instance.IsTriggered(GameButton.Map))
			{
				SoundEffects.PlayDecision();
				SwitchMap(CurrentMap == GreenMap ? SnowMap : GreenMap);
			}
			else if (GameInput.Instance.IsTriggered(GameButton.Action) && _hasSelectableTeleportLocations && _teleportLocationList.SelectedValue != null)
			{
				TeleportPlayer(_teleportLocationList.SelectedValue.TeleportDestinationMapId, _teleportLocationList.SelectedValue.TeleportDestinationMapX,
				_teleportLocationList.SelectedValue.TeleportDestinationMapY);
			}
		}

		/// <summary>
		/// Plays the sound at once. The steps inside the transition run in order: stop the weather,
		/// remove the current scene, then move the player while keeping their facing direction.
		/// </summary>
		private void TeleportPlayer(int mapId, int tileX, int tileY)
		{
			Assets.Scripts.Audio.AudioInterface.PlaySound("Recovery5", 80, 100, 50);

            TransitionManager.Transition(() =>
            {
                // Stop playing weather
                GameScreen.Instance.StopWeather();

                // Get rid of the side-menu scene object and window
                GameScene.RemoveCurrentScene();

                // Teleport the player to the given map coordinates.
                SceneMap.Instance.TeleportPlayer(mapId, tileX, tileY, (Direction)MainData.GamePlayer.Direction);
            }, 0.65f, 0.65f, 0.01f);
		}

		/// <summary>
		/// Runs the base cleanup first, then disposes the list window and its background.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			_teleportLocationList.Dispose();
			_teleportLocationListBackground.Dispose();
		}
	}
}
