/*
 * Writes and reads save files as JSON under a save folder, and loads bundled JSON data from
 * Resources. Each save produces a .json.meta file with just the metadata and a .json file with the
 * full save. All file access goes through IOWrapper, with saves and loads bracketed by
 * BeginOperation and EndOperation.
 */
using System.Threading;
using Assets.Scripts.Audio;
using Assets.Scripts.Data.Save;
using UnityEngine;

namespace Assets.Scripts.Serialization
{
	public class DataFileReader
	{
		private readonly string _dataPath;
		private readonly string _saveFolderPath;

		public DataFileReader(string saveFolderPath = "")
		{
			_dataPath = Application.dataPath;
			// An empty or omitted folder falls back to IOWrapper's save path.
			_saveFolderPath = string.IsNullOrEmpty(saveFolderPath) ? IOWrapper.GetSaveFilePath() : saveFolderPath;
		}

		public void SaveAsync(string filename, SaveFile data, byte[] screenshot)
		{
			// When the platform can't save on a background thread, the write runs synchronously on
			// the caller's thread instead.
			if (PlatformSettings.CanSaveAsync)
			{
				new Thread(() =>
				{
					// Locking on data keeps other code that locks the same SaveFile from touching
					// it mid-write.
					lock (data)
					{
						WriteSaveFile(filename, data, screenshot);
					}
				}).Start();
				return;
			}
			WriteSaveFile(filename, data, screenshot);
		}
		public void Save(string filename, SaveFile data, byte[] screenshot)
		{
			WriteSaveFile(filename, data, screenshot);
		}
		private void WriteSaveFile(string filename, SaveFile data, byte[] screenshot)
		{
			IOWrapper.BeginOperation();
			filename = IOWrapper.CombinePaths(_saveFolderPath, filename);
			string contents = JsonUtility.ToJson(data.MetaData, false);
			// Metadata is written first, while its Screenshot field is still set, so the .meta
			// file carries the screenshot. The field is then blanked on the passed object, so the
			// full .json does not repeat it.
			IOWrapper.WriteFileContents(filename + ".json.meta", contents, false);
			if (screenshot != null)
			{
				IOWrapper.WriteImage(filename + ".png", screenshot, false);
			}
			data.MetaData.Screenshot = string.Empty;
			contents = JsonUtility.ToJson(data);
			IOWrapper.WriteFileContents(filename + ".json", contents, false);
			IOWrapper.EndOperation();
		}
		public SaveFile Load(string filename)
		{
			IOWrapper.BeginOperation();
			SaveFile result = null;
			filename = IOWrapper.CombinePaths(_saveFolderPath, filename);
			if (IOWrapper.FileExists(filename + ".json"))
			{
				result = JsonUtility.FromJson<SaveFile>(IOWrapper.GetFileContents(filename + ".json"));
			}
			IOWrapper.EndOperation();
			return result;
		}
		public SaveMetaData LoadSaveMetaData(string filename)
		{
			SaveMetaData result = null;
			filename = IOWrapper.CombinePaths(_saveFolderPath, filename) + ".json";
			// Falls back to parsing the full save for its MetaData when no .meta exists, and
			// returns null if neither file is there.
			if (IOWrapper.FileExists(filename + ".meta"))
			{
				result = JsonUtility.FromJson<SaveMetaData>(IOWrapper.GetFileContents(filename + ".meta"));
			}
			else if (IOWrapper.FileExists(filename))
			{
				SaveFile saveFile = JsonUtility.FromJson<SaveFile>(IOWrapper.GetFileContents(filename));
				result = saveFile.MetaData;
			}
			return result;
		}
		public T LoadData<T>(string fileName) where T : class
		{
			// Reads Resources/Data/<fileName>; a missing asset yields null instead of an
			// exception.
			TextAsset textAsset = Resources.Load<TextAsset>(string.Format("Data/{0}", fileName));
			if (textAsset == null)
			{
				return null;
			}
			return JsonUtility.FromJson<T>(textAsset.text);
		}
	}
}
