// Does Unity's part for the game: builds what the start scene holds, runs the stand-in's frames, feeds keys from a
// script (a file named on the command line, or standard input) and prints the screen as text.
// Script lines: "wait N" (frames), "press KEY", "hold KEY N", "type TEXT", "screen", "chat VIEWER MESSAGE"
// (a viewer says it in the Twitch channel, on the chat server the host starts), "# comment".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Assets.Scripts;
using Assets.Scripts.Game;
using Rewired.ComponentControls;
using TwitchChat;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    private static TwitchChatServer _twitchChat;

    public static int Main(string[] args)
    {
        var script = args.Length > 0 ? File.ReadAllLines(args[0]) : Console.In.ReadToEnd().Split('\n');
        StandIn.LogToStandardError = Environment.GetEnvironmentVariable("HOST_LOG") == "1";
        StandIn.PersistentDataPath = Environment.GetEnvironmentVariable("HOST_PERSISTENT_DATA") ?? StandIn.PersistentDataPath;
        if (Environment.GetEnvironmentVariable("HOST_RESOURCES") is string resources)
        {
            StandIn.ResourceFolders.Insert(0, resources);
        }
        var gameManager = BuildStartScene();
        var code = Run(script, gameManager) ? 0 : 2;

        // Quitting: the scene is destroyed (the GameManager shuts the game's services down), then the process ends
        // whatever threads the game left running, as a player's application does.
        UnityEngine.Object.Destroy(gameManager.gameObject);
        StandIn.RunFrame();
        Console.Out.Flush();
        Environment.Exit(code);
        return code;
    }

    private static bool Run(IEnumerable<string> script, GameManager gameManager)
    {
        foreach (var line in script.Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
        {
            var words = line.Split(' ', 2);
            var argument = words.Length > 1 ? words[1].Trim() : string.Empty;
            switch (words[0])
            {
                case "wait":
                    StandIn.RunFrames(int.Parse(argument));
                    break;
                case "press":
                    Hold(Enum.Parse<KeyCode>(argument), 1);
                    break;
                case "hold":
                    var parts = argument.Split(' ');
                    Hold(Enum.Parse<KeyCode>(parts[0]), int.Parse(parts[1]));
                    break;
                case "type":
                    StandIn.TypeText(argument);
                    StandIn.RunFrame();
                    break;
                case "screen":
                    Console.Write(Screen());
                    break;
                case "chat":
                    // frames run faster than real time: give the game's chat connection real time to join and to read
                    var chat = argument.Split(' ', 2);
                    for (var waited = 0; waited < 5000 && !_twitchChat.HasJoined(gameManager.TwitchChannel); waited += 20)
                    {
                        System.Threading.Thread.Sleep(20);
                    }
                    _twitchChat.Say(gameManager.TwitchChannel, chat[0], chat[1]);
                    System.Threading.Thread.Sleep(100);
                    break;
                default:
                    Console.Error.WriteLine("Unknown script line: " + line);
                    return false;
            }
            if (StandIn.QuitRequested)
            {
                break;
            }
        }
        return true;
    }

    private static GameManager BuildStartScene()
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        new GameObject("Canvas UI").AddComponent<Canvas>();
        var playerSprite = new GameObject("Player Animation Sprite");
        playerSprite.AddComponent<SpriteRenderer>();
        playerSprite.AddComponent<Animator>();

        var inputCanvas = new GameObject("Input Canvas");
        inputCanvas.AddComponent<Canvas>();
        var touchController = Child(inputCanvas, "Touch Controller");
        Child(touchController, "Touch Joystick").AddComponent<TouchJoystick>();
        var buttons = Child(touchController, "Buttons");
        foreach (var name in new[] { "X", "Square", "Circle", "Triangle" })
        {
            var button = Child(buttons, name);
            button.AddComponent<TouchButton>();
            Child(button, "Image").AddComponent<Image>();
        }
        Child(buttons, "Touch Region Buttons").AddComponent<TouchRegion>();

        new GameObject("EventSystem").AddComponent<EventSystem>();

        // Twitch mode's chat: the replacement chat server on this machine, where "chat VIEWER MESSAGE" says things.
        _twitchChat = new TwitchChatServer();
        var gameManager = new GameObject("GameManager").AddComponent<GameManager>();
        gameManager.InputCanvas = inputCanvas;
        gameManager.TwitchServerAddress = "127.0.0.1";
        gameManager.TwitchServerPort = _twitchChat.Port;
        return gameManager;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    private static void Hold(KeyCode key, int frames)
    {
        StandIn.SetKey(key, true);
        StandIn.RunFrames(frames);
        StandIn.SetKey(key, false);
        StandIn.RunFrame();
    }

    private static string Screen()
    {
        var screen = new StringBuilder();
        var scene = GameScene.Scenes.Count > 0 ? GameScene.Scenes[GameScene.Scenes.Count - 1].GetType().Name : "(none)";
        var player = MainData.GamePlayer;
        var where = scene == "SceneMap" && player != null ? $" (map {GameMap.Instance.MapId}, player at {player.X},{player.Y} facing {(Assets.Scripts.Data.Direction)player.Direction})" : string.Empty;
        screen.AppendLine($"--- frame {Time.frameCount}: {scene}{where} ---");
        var texts = StandIn.AllObjects
            .Where(o => o.activeInHierarchy)
            .Select(o => o.GetComponent<Text>())
            .Where(t => t != null && t.enabled && !string.IsNullOrWhiteSpace(t.text) && t.color.a > 0)
            .Select(t => (Position: t.transform.position, t.text))
            .Where(t => t.Position.x > -1 && t.Position.x < 30 && t.Position.y > -1 && t.Position.y < 16)
            .OrderByDescending(t => Math.Round(t.Position.y, 1))
            .ThenBy(t => t.Position.x)
            .ToList();
        for (var i = 0; i < texts.Count; i++)
        {
            // a text's shadow is the same text one pixel off
            var isShadow = texts.Take(i).Any(t => t.text == texts[i].text && (t.Position - texts[i].Position).magnitude < 0.2f);
            if (!isShadow)
            {
                screen.AppendLine(texts[i].text);
            }
        }
        return screen.ToString();
    }
}
