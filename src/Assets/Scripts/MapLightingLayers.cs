/*
 * Creates, positions and removes a map's light, shadow and blackout sprites. The constructor reads
 * the map's settings and prefers override texture names, which take their opacities from save
 * data, over the map's own file names and opacities. SetShadowLayer and SetLightLayer replace a
 * layer at runtime and store its name and opacity in save data. Update has to be called as the
 * screen scrolls to keep the layers aligned, Visible toggles every layer object that exists, and
 * Dispose destroys them.
 */
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Models;
using UnityEngine;

namespace Assets.Scripts
{
	public class MapLightingLayers
	{
		GameObject _lightLayer;
		GameObject _shadowLayer;
		GameObject _blackout;

		float _lightLayerWidth;
		float _lightLayerHeight;
		float _shadowLayerWidth;
		float _shadowLayerHeight;

		bool _visible;
		public bool Visible
		{
			get { return _visible; }
			set
			{
				// Repeating the current value is ignored, so objects are toggled only on a change.
				if (_visible == value)
					return;
				_visible = value;
				if (_lightLayer != null)
					_lightLayer.SetActive(value);
				if (_shadowLayer != null)
					_shadowLayer.SetActive(value);
				if (_blackout != null)
					_blackout.SetActive(value);
			}
		}

		public MapLightingLayers(int mapId, string shadowLayerOverride = "", string lightLayerOverride = "")
		{
			_visible = true;
			var map = Database.MapSettings.FirstOrDefault(x => x.Id == mapId);
			if (map != null)
			{
				if (!string.IsNullOrWhiteSpace(lightLayerOverride)) {
					CreateLightLayer(lightLayerOverride, MainData.SaveData.LightLayerOpacity);
				} else if (!string.IsNullOrWhiteSpace(map.LightFileName)) {
					CreateLightLayer(map.LightFileName, map.LightLayerOpacity);
				}

				if (!string.IsNullOrWhiteSpace(shadowLayerOverride)) {
					CreateShadowLayer(shadowLayerOverride, MainData.SaveData.ShadowLayerOpacity);
				} else if (!string.IsNullOrWhiteSpace(map.ShadowFileName)) {
					CreateShadowLayer(map.ShadowFileName, map.ShadowLayerOpacity);
				}

				// Blackout and lantern sprites share the _blackout field at Z 27798, the shadow
				// layer's depth.
				if (map.UseBlackout)
					_blackout = SpriteUtility.CreateSprite(GameScreen.MinPossibleScreenX, 0, 27798, ResourceUtility.LoadTexture("Picture", "blackout_shadow"), null, "Blackout Layer");

				if (map.UseLantern)
					_blackout = SpriteUtility.CreateSprite(GameScreen.MinPossibleScreenX, -32, 27798, ResourceUtility.LoadTexture("Picture", "lamplight-pitchback"), null, "Lamplight Blackout Layer");
			}
		}

		public void SetShadowLayer(GameScreen screen, string textureName, int? opacity)
		{
			// Without an explicit opacity, the value is 0 when no map instance exists, otherwise
			// the current map's configured shadow opacity.
			int op = opacity.HasValue ? opacity.Value : (GameMap.Instance == null ? 0 : Database.MapSettings.FirstOrDefault(x => x.Id == GameMap.Instance.MapId).ShadowLayerOpacity);

			// Save data is written before the texture loads, so a failed load still changes the
			// stored name and opacity.
			MainData.SaveData.ShadowLayerName = textureName;
			MainData.SaveData.ShadowLayerOpacity = op;

			CreateShadowLayer(textureName, op);
			if (_shadowLayer == null)
				return;
			// Opacity is a percentage mapped to alpha: 60 gives 0.6.
			_shadowLayer.GetComponent<SpriteRenderer>().color = new UnityEngine.Color(1, 1, 1, op / 100f);
			Update(screen);
		}

		public void SetLightLayer(GameScreen screen, string textureName, int? opacity)
		{
			int op = opacity.HasValue ? opacity.Value : (GameMap.Instance == null ? 0 : Database.MapSettings.FirstOrDefault(x => x.Id == GameMap.Instance.MapId).LightLayerOpacity);

			MainData.SaveData.LightLayerName = textureName;
			MainData.SaveData.LightLayerOpacity = op;

			CreateLightLayer(textureName, op);
			if (_lightLayer == null)
				return;
			_lightLayer.GetComponent<SpriteRenderer>().color = new UnityEngine.Color(1, 1, 1, op / 100f);
			Update(screen);
		}

		void CreateLightLayer(string textureName, int opacity)
		{
			if (string.IsNullOrWhiteSpace(textureName))
				return;

			// Any previous layer is destroyed before loading, even if the new texture then fails
			// to load.
			if (_lightLayer != null)
				UnityEngine.Object.Destroy(_lightLayer);
			
			Sprite mapSprite = Resources.Load<Sprite>("Sprites/Picture/" + textureName);
			if (mapSprite == null) {
				Logging.LogError("Failed to load light image: " + textureName);
				return;
			}

			// The light layer sits at Z 28896, above the shadow layer's 27798.
			_lightLayer = SpriteUtility.CreateSprite(mapSprite.texture.width / 2, -mapSprite.texture.height / 2, 28896, mapSprite, "Light Layer");
			_lightLayer.GetComponent<SpriteRenderer>().color = new UnityEngine.Color(1, 1, 1, opacity / 100f);

			_lightLayerWidth = mapSprite.texture.width;
			_lightLayerHeight = mapSprite.texture.height;
		}

		void CreateShadowLayer(string textureName, int opacity)
		{
			if (string.IsNullOrWhiteSpace(textureName))
				return;

			if (_shadowLayer != null)
				UnityEngine.Object.Destroy(_shadowLayer);
			
			Sprite mapSprite = Resources.Load<Sprite>("Sprites/Picture/" + textureName);
			if (mapSprite == null) {
				Logging.LogError("Failed to load shadow image: " + textureName);
				return;
			}

			_shadowLayer = SpriteUtility.CreateSprite(mapSprite.texture.width / 2, -mapSprite.texture.height / 2, 27798, mapSprite, "Shadow Layer");
			_shadowLayer.GetComponent<SpriteRenderer>().color = new UnityEngine.Color(1, 1, 1, opacity / 100f);

			_shadowLayerWidth = mapSprite.texture.width;
			_shadowLayerHeight = mapSprite.texture.height;
		}

		public void Update(GameScreen screen)
		{
			if (_lightLayer != null)
			{
				// The screen offset is scaled by 1/16, shifted by half the layer size and scaled
				// by 1/16 again; y adds 15.
				float x = (screen.ScreenX / 16f - (_lightLayerWidth / 2)) * 0.0625f;
				float y = (screen.ScreenY / 16f - (_lightLayerHeight / 2)) * 0.0625f + 15;

				float snap = 0.03125f;
				// x gains its remainder modulo 1/32 while y loses its own: y = 1.05 becomes
				// 1.03125, and x = 1.05 becomes 1.06875.
				x += x % snap;
				y -= y % snap;

				// x is negated so the layer moves opposite to the screen's scroll.
				_lightLayer.transform.localPosition = new Vector3(-x, y, 1);
			}
			if (_shadowLayer != null)
			{
				float x = (screen.ScreenX / 16f - (_shadowLayerWidth / 2)) * 0.0625f;
				float y = (screen.ScreenY / 16f - (_shadowLayerHeight / 2)) * 0.0625f + 15;

				float snap = 0.03125f;
				x += x % snap;
				y -= y % snap;

				_shadowLayer.transform.localPosition = new Vector3(-x, y, 1);
			}
		}

		/// <summary>
		/// Only destroys the objects; the fields still hold their references afterward.
		/// </summary>
		public void Dispose()
		{
			if (_lightLayer != null)
				UnityEngine.Object.Destroy(_lightLayer);
			if (_shadowLayer != null)
				UnityEngine.Object.Destroy(_shadowLayer);
			if (_blackout != null)
				UnityEngine.Object.Destroy(_blackout);
		}
	}
}
