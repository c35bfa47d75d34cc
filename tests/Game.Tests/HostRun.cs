using System;
using System.Diagnostics;
using System.IO;

namespace Game.Tests
{
    /// <summary>
    /// Runs the game through the host, in its own process as a player starts it, with a key script.
    /// </summary>
    public static class HostRun
    {
        /// <summary>
        /// A first start: the language, the title's intro, a new game on Normal; the player then stands on the first map at 15,8.
        /// </summary>
        public static readonly string[] NewGame =
        {
            "wait 330", "press Return", "wait 1000", "press DownArrow", "wait 5", "press UpArrow", "wait 5", "press Return",
            "wait 400", "press Return", "wait 600"
        };

        public static string Play(string persistentData, params string[] script) => PlayWithData(null, persistentData, script);

        /// <summary>
        /// The same with a folder of data files (the host's HOST_RESOURCES) in front of Resources/, e.g. its own
        /// Data/gameConfiguration.json for one of the game's debug starts.
        /// </summary>
        public static string PlayWithData(string resources, string persistentData, params string[] script)
        {
            // The script goes one command per line into a temp file, and that file's path is the
            // host's only argument.
            var scriptFile = Path.GetTempFileName();
            File.WriteAllLines(scriptFile, script);
            var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Host.dll")}\" \"{scriptFile}\"")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = AppContext.BaseDirectory
            };
            // Saves go to this folder, so runs given different folders never see each other's
            // files.
            start.Environment["HOST_PERSISTENT_DATA"] = persistentData;
            if (resources != null)
            {
                start.Environment["HOST_RESOURCES"] = resources;
            }
            using var host = Process.Start(start);
            // Both streams are drained asynchronously before the wait. A full, unread pipe could
            // stall the host until the timeout.
            var screen = host.StandardOutput.ReadToEndAsync();
            host.StandardError.ReadToEndAsync();
            // After two minutes the whole process tree is killed, and whatever was printed so far
            // is returned.
            if (!host.WaitForExit(120000))
            {
                host.Kill(true);
            }
            // Line endings are normalised so the assertions can use "\n" on every platform.
            return screen.Result.Replace("\r\n", "\n");
        }

        public static string[] Example(string name) => File.ReadAllLines(ExamplePath(name));

        /// <summary>
        /// The path of a file or folder in host/examples.
        /// </summary>
        public static string ExamplePath(string name)
        {
            // This walks up from the test output folder to the first ancestor that holds
            // host/examples, and throws once the root is passed.
            for (var folder = new DirectoryInfo(AppContext.BaseDirectory); folder != null; folder = folder.Parent)
            {
                var path = Path.Combine(folder.FullName, "host", "examples", name);
                if (File.Exists(path) || Directory.Exists(path))
                {
                    return path;
                }
            }
            throw new FileNotFoundException(name);
        }
    }
}
