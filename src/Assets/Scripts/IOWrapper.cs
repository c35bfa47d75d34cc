/*
 * Static facade that forwards each file operation to the single IOHandler stored by Init. Callers
 * reach storage without holding the handler. Init must run before any other member, because each
 * one dereferences the stored handler and throws NullReferenceException while it is unset.
 */
using Assets.Scripts.Serialization;

namespace Assets.Scripts
{
    /// <summary>
    /// Wrapper class for file handling via the given IOHandler for compatibility with GOG's cloud save system.
    /// </summary>
    public static class IOWrapper
    {
        private static IOHandler _ioHandler;

        public static void Init(IOHandler ioHandler)
        {
            // Replaces any earlier handler; later calls go to the new one.
            _ioHandler = ioHandler;
        }

        public static void BeginOperation()
        {
            // Passed through unchanged; what the begin and end calls group together is up to the
            // handler.
            _ioHandler.BeginOperation();
        }

        public static void EndOperation()
        {
            _ioHandler.EndOperation();
        }

        public static bool FileExists(string path) => _ioHandler.FileExists(path);

        public static string[] GetFiles(string path, string filter = "*") => _ioHandler.GetFiles(path, filter);

        public static string GetFileName(string path) => _ioHandler.GetFileName(path);

        public static string GetFileNameWithoutExtension(string path) => _ioHandler.GetFileNameWithoutExtension(path);

        public static string CombinePaths(string path1, string path2) => _ioHandler.CombinePaths(path1, path2);

        public static void DeleteFile(string path)  => _ioHandler.DeleteFile(path);

        public static string GetFileContents(string path) => _ioHandler.GetFileContents(path);

        public static byte[] GetImageFile(string path) => _ioHandler.GetImageFile(path);

        public static void WriteFileContents(string path, string contents, bool async = false)
        {
            // The async flag is forwarded as given; whether the write completes before this
            // returns depends on the handler.
            _ioHandler.WriteFileContents(path, contents, async);
        }

        public static void WriteImage(string path, byte[] contents, bool async = false)
        {
            _ioHandler.WriteImage(path, contents, async);
        }

        // Specific files

        public static string GetSaveFilePath() => _ioHandler.GetSaveFilePath();

        public static string GetConfigFilePath() => _ioHandler.GetConfigFilePath();

        // Disposing

        public static void Dispose()
        {
            // Leaves _ioHandler assigned, so calls made after Dispose still reach the disposed
            // handler.
            _ioHandler.Dispose();
        }
    }
}
