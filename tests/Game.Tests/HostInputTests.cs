using System;
using System.Diagnostics;
using System.IO;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
    public class HostInputTests
    {
        private static readonly string[] NewGame =
        {
            "wait 330", "press Return", "wait 1000", "press DownArrow", "wait 5", "press UpArrow", "wait 5", "press Return",
            "wait 400", "press Return", "wait 600"
        };

        [Fact]
        public void PickingAnAnimatedGatheringNodePlaysTheMiningAnimationWhoseEventsGiveTheItemAndFreeThePlayer()
        {
            // the test's own data: one mining node yielding two potions, on the tile below the start tile of the first map
            var resources = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(resources, "Data", "Maps"));
            File.WriteAllText(Path.Combine(resources, "Data", "gatheringNodes.json"), @"{ ""Data"": [ { ""Id"": 1, ""EditorName"": ""Test Ore"", ""ItemId"": 1,
                ""NodeType"": 0, ""MinYield"": 2, ""MaxYield"": 2, ""NewPlayerDirectionBeforeHarvesting"": -1, ""EventLayerBeforeHarvesting"": 1,
                ""UnspoiledSpritesheetName"": ""Nodes"", ""UnspoiledAnyPatternOrDirection"": true, ""HarvestedSpriteName"": ""Nodes"", ""HarvestedSpritesheetFrame"": 1 } ] }");
            var map = JsonNode.Parse(File.ReadAllText(ShippedResource("Data", "Maps", "Map0219.json")));
            var events = map["Events"].AsArray();
            var node = events[0].DeepClone();
            node["Id"] = events.Count + 100;
            node["TileX"] = 15;
            node["TileY"] = 9;
            node["EventPages"][0]["SpriteName"] = "Nodes";
            node["EventPages"][0]["EventCommands"] = new JsonArray();
            events.Add(node);
            File.WriteAllText(Path.Combine(resources, "Data", "Maps", "Map0219.json"), map.ToJsonString());

            var screens = Play(resources, [.. NewGame, "press Return", "wait 80", "screen", "hold RightArrow 20", "wait 10", "screen"]).Split("--- frame ");

            Assert.Contains("SceneMap (map 219, player at 15,8 facing Down) ---\nPotion\n2\n", screens[1]);
            Assert.Contains("SceneMap (map 219, player at 18,8 facing Right)", screens[2]);
        }

        [Fact]
        public void AConnectedGamepadConfirmsTheTitleAndDifficultyAndMovesThePlayer()
        {
            var screens = HostRun.Play(Directory.CreateTempSubdirectory().FullName, "pad Xbox", "wait 330", "padpress X", "wait 1000", "padpress Down", "wait 5", "padpress Up", "wait 5",
                "padpress X", "wait 400", "screen", "padpress X", "wait 600", "padhold Right 30", "wait 10", "screen").Split("--- frame ");

            Assert.Contains("DifficultySelectionScreen ---\nSelect a difficulty:\n", screens[1]);
            Assert.Contains("SceneMap (map 219, player at 18,8 facing Right)", screens[2]);
        }

        // Like HostRun.Play, with a resource folder of the test's own in front of Resources/.
        private static string Play(string resources, params string[] script)
        {
            var scriptFile = Path.GetTempFileName();
            File.WriteAllLines(scriptFile, script);
            var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Host.dll")}\" \"{scriptFile}\"")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = AppContext.BaseDirectory
            };
            start.Environment["HOST_PERSISTENT_DATA"] = Directory.CreateTempSubdirectory().FullName;
            start.Environment["HOST_RESOURCES"] = resources;
            using var host = Process.Start(start);
            var screen = host.StandardOutput.ReadToEndAsync();
            host.StandardError.ReadToEndAsync();
            if (!host.WaitForExit(120000))
            {
                host.Kill(true);
            }
            return screen.Result.Replace("\r\n", "\n");
        }

        private static string ShippedResource(params string[] path)
        {
            for (var folder = new DirectoryInfo(AppContext.BaseDirectory); folder != null; folder = folder.Parent)
            {
                var file = Path.Combine(folder.FullName, "Resources", Path.Combine(path));
                if (File.Exists(file))
                {
                    return file;
                }
            }
            throw new FileNotFoundException(Path.Combine(path));
        }
    }
}
