/*
 * Plain property bag describing one save entry: its slot, file and display names, autosave flag,
 * playthrough and metadata.
 */
using Assets.Scripts.Data.Save;

namespace Assets.Scripts.Serialization
{
	public class SaveFileInfo
	{
		public bool IsAutosave { get; set; }
		public string PlaythroughId { get; set; }
		public int SaveSlot { get; set; }
		public string FileName { get; set; }
		public string SaveDisplayName { get; set; }
		public SaveMetaData SaveTitle { get; set; }
	}
}
