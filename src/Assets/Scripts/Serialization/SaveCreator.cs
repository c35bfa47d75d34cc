/*
 * Builds save snapshots from the live game state and attaches a camera screenshot before passing
 * them to DataFileReader. CaptureScreenshotForSave must run before GetSerializedScreenshot. That
 * method reads the render texture once and caches the base64 PNG until the next capture. Save does
 * the snapshot, screenshot and synchronous write in one call. AsyncAutosave takes a snapshot that
 * is already prepared and writes it on a background thread where the platform allows.
 */
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Serialization
{
	public class SaveCreator
	{
		/// <summary>
		/// Points to the most recently constructed instance.
		/// </summary>
		public static SaveCreator Instance;
		private RenderTexture _screenshotRenderTexture;
		private string _screenshotEncodedBytes;
		public SaveCreator()
		{
			Instance = this;
		}
		public Data.Save.SaveFile PrepGameForSave()
		{
			var actorIds = MainData.PlayerData.Party.Select(x => x.ActorId).ToArray();
			var actorLevels = MainData.PlayerData.Party.Select(x => x.Level).ToArray();
			MainData.SaveData.SaveTimestamp = DateTime.Now;
			// PartyLevel falls back to 1 for an empty party, and AreaName to an empty string when
			// there is no map or no map settings.
			MainData.SaveData.MetaData = new Data.Save.SaveMetaData
			{
				ElapsedTime = MainData.SaveData.SecondsElapsed,
				Timestamp = MainData.SaveData.SaveTimestamp.ToString("MM/dd/yyyy hh:mm:ss tt"),
				ActorIds = actorIds,
				ActorCount = actorIds.Length,
				PartyLevel = MainData.PlayerData.Party.Length > 0 ? MainData.PlayerData.Party[0].Level : 1,
				PlaythroughId = MainData.PlaythroughId,
				Version = "v1.01",
				ActorLevels = actorLevels,
				AreaName = GameMap.Instance == null || GameMap.Instance.MapSettings == null ? string.Empty : GameMap.Instance.MapSettings.AreaName,
				Chapter = MainData.PlayerData.Chapter
			};
			MainData.PrepareSave();
			GameScreen.Instance.PrepareSave();
			GameMap.Instance.PrepareSave();
			// Round-tripping through JSON gives a separate SaveFile, so later changes to
			// MainData.SaveData don't reach the returned copy.
			return JsonUtility.FromJson<Data.Save.SaveFile>(JsonUtility.ToJson(MainData.SaveData));
		}

		public string GetSerializedScreenshot()
		{
			if (!string.IsNullOrWhiteSpace(_screenshotEncodedBytes))
			{
				return _screenshotEncodedBytes;
			}
			var texture2D = new Texture2D(_screenshotRenderTexture.width, _screenshotRenderTexture.height, TextureFormat.RGB24, false);
			RenderTexture.active = _screenshotRenderTexture;
			texture2D.ReadPixels(new Rect(0f, 0f, _screenshotRenderTexture.width, _screenshotRenderTexture.height), 0, 0);
			texture2D.Apply();
			var imageBytes = texture2D.EncodeToPNG();
			_screenshotEncodedBytes = Convert.ToBase64String(imageBytes);
			RenderTexture.active = null;
			return _screenshotEncodedBytes;
		}

		public void CaptureScreenshotForSave()
		{
			_screenshotEncodedBytes = string.Empty;
			if (_screenshotRenderTexture != null)
			{
				_screenshotRenderTexture.Release();
			}
			// The camera is drawn at 213x120 onto a black clear. Its target, clear flags and
			// background color are then restored.
			_screenshotRenderTexture = new RenderTexture(213, 120, 0);
			var camera = GameObject.Find("Main Camera").GetComponent<Camera>();
			var stash = new { camera.clearFlags, Color = camera.backgroundColor };
			camera.clearFlags = CameraClearFlags.SolidColor;
			camera.backgroundColor = Color.black;
			camera.targetTexture = _screenshotRenderTexture;
			camera.Render();
			camera.targetTexture = null;
			camera.clearFlags = stash.clearFlags;
			camera.backgroundColor = stash.Color;
		}

		public void Save(string fileName)
		{
			var save = PrepGameForSave();
			// The screenshot travels as base64 in MetaData, so it ends up in the .json.meta file
			// and no separate .png is written.
			save.MetaData.Screenshot = GetSerializedScreenshot();
			new DataFileReader().Save(fileName, save, null);
		}

		public void AsyncAutosave(Data.Save.SaveFile saveData)
		{
			saveData.MetaData.Screenshot = GetSerializedScreenshot();
			new DataFileReader().SaveAsync(string.Format("Autosave - {0}", saveData.MetaData.PlaythroughId), saveData, null);
		}
		public void Update()
		{
		}
	}
}
