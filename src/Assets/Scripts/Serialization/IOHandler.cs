/*
 * Default file-system implementation of the save and load primitives, rooted at a persistent data
 * path. It covers existence checks, listing, path joining, reading and writing text and bytes, and
 * deletion. Every method is virtual, so a subclass can replace any of them for another storage
 * back end. BeginOperation and EndOperation only toggle a flag that subclasses can read.
 */
using System;
using System.IO;
using Assets.Scripts.Audio;
using UnityEngine;

namespace Assets.Scripts.Serialization
{
	public class IOHandler
	{
		protected readonly string PersistentDataPath;
		protected bool OperationInProgress { get; private set; }
		public IOHandler(string persistantDataPath = "")
		{
			// Blank or whitespace input falls back to Unity's Application.persistentDataPath.
			PersistentDataPath = string.IsNullOrWhiteSpace(persistantDataPath) ? Application.persistentDataPath : persistantDataPath;
		}
		public virtual void BeginOperation()
		{
			OperationInProgress = true;
		}
		public virtual void EndOperation()
		{
			OperationInProgress = false;
		}
		public virtual bool FileExists(string path)
		{
			return File.Exists(path);
		}
		public virtual string[] GetFiles(string path, string filter = "*")
		{
			try
			{
				// On any failure, such as a missing folder, the error is logged and an empty array
				// is returned.
				return Directory.GetFiles(path, filter, SearchOption.TopDirectoryOnly);
			}
			catch (Exception e2)
			{
				Logging.LogError("Failed to get files, reason: " + e2);
			}
			return new string[0];
		}
		public virtual string GetFileName(string path)
		{
			return Path.GetFileName(path);
		}
		public virtual string GetFileNameWithoutExtension(string path)
		{
			return Path.GetFileNameWithoutExtension(path);
		}
		public virtual string CombinePaths(string path1, string path2)
		{
			// Joins with exactly one slash at the seam: "saves/" and "/slot1" give "saves/slot1".
			return string.Format("{0}/{1}", path1.TrimEnd(new char[] { '/' }), path2.TrimStart(new char[] { '/' }));
		}
		public virtual void WriteImage(string filePath, byte[] contents, bool async = false)
		{
			File.WriteAllBytes(filePath, contents);
		}
		/// <summary>
		/// The async flag is not used here; StreamWriter creates or overwrites the file and writes
		/// synchronously.
		/// </summary>
		public virtual void WriteFileContents(string filePath, string contents, bool async = false)
		{
			using (StreamWriter streamWriter = new StreamWriter(filePath))
			{
				streamWriter.Write(contents);
			}
		}
		public virtual byte[] GetImageFile(string path)
		{
			return File.ReadAllBytes(path);
		}
		public virtual string GetFileContents(string path)
		{
			string result;
			using (StreamReader streamReader = new StreamReader(File.OpenRead(path)))
			{
				result = streamReader.ReadToEnd();
			}
			return result;
		}
		public virtual void DeleteFile(string path)
		{
			try
			{
				File.Delete(path);
			}
			catch (Exception e)
			{
				Logging.LogError("Failed to delete file, reason: " + e);
			}
		}
		public virtual string GetSaveFilePath()
		{
			return PersistentDataPath;
		}
		public virtual string GetConfigFilePath()
		{
			return PersistentDataPath;
		}
		public virtual void Dispose()
		{
		}
	}
}
