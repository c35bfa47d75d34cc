// Does Unity's part for the game: builds what the start scene holds, runs the stand-in's frames, feeds keys from a
// script (a file named on the command line, or standard input) and prints the screen as text.
// Script lines: "wait N" (frames), "press KEY", "hold KEY N", "type TEXT", "screen", "chat VIEWER MESSAGE"
// (a viewer says it in the Twitch channel, on the chat server the host starts), "click NAME" (a mouse click on the active
// object of that name), "choose NAME OPTION" (picks the option of that text in the active dropdown of that name, as a
// user's clicks), "cards" (the cards the Trello replacement got from the bug report), "pad KIND" (connects a gamepad:
// Xbox, Playstation or Switch), "padpress BUTTON", "padhold BUTTON N" (a button of that gamepad by the game's name for it),
// "tap X Y", "touch X Y N" (a finger on a screen pixel, from the bottom left, for one or N frames), "# comment".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Assets.Scripts;
using Assets.Scripts.Config;
using Assets.Scripts.Game;
using Assets.Scripts.Input;
using Assets.Scripts.Player;
using Rewired;
using Rewired.ComponentControls;
using Trello;
using TwitchChat;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    private static TwitchChatServer _twitchChat;
    private static TrelloServer _trello;
    private static SavedGamepadConfig _padLayout;
    private static int _padNumber;

    public static int Main(string[] args)
    {
        var script = args.Length > 0 ? File.ReadAllLines(args[0]) : Console.In.ReadToEnd().Split('\n');
        StandIn.LogToStandardError = Environment.GetEnvironmentVariable("HOST_LOG") == "1";
        StandIn.PersistentDataPath = Environment.GetEnvironmentVariable("HOST_PERSISTENT_DATA") ?? StandIn.PersistentDataPath;
        // as in a Unity build, the data folder sits beside the game (the host's folder, where the build copies the localization file)
        StandIn.DataPath = Path.Combine(AppContext.BaseDirectory, "Host_Data");
        if (Environment.GetEnvironmentVariable("HOST_RESOURCES") is { Length: > 0 } resources)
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
        var chatSaid = false;
        foreach (var line in script.Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
        {
            var words = line.Split(' ', 2);
            if (words[0] != "chat" && chatSaid)
            {
                // the votes said together reach the game's chat connection before the next frames run
                System.Threading.Thread.Sleep(200);
            }
            chatSaid = words[0] == "chat";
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
                case "pad":
                    ConnectGamepad(Enum.Parse<GamepadLayoutType>(argument));
                    break;
                case "padpress":
                    HoldPadButton(Enum.Parse<GamepadMapping.GamepadButton>(argument), 1);
                    break;
                case "padhold":
                    var pad = argument.Split(' ');
                    HoldPadButton(Enum.Parse<GamepadMapping.GamepadButton>(pad[0]), int.Parse(pad[1]));
                    break;
                case "tap":
                case "touch":
                    var point = argument.Split(' ');
                    Touch(new Vector2(float.Parse(point[0]), float.Parse(point[1])), words[0] == "tap" ? 1 : int.Parse(point[2]));
                    break;
                case "chat":
                    // frames run faster than real time: give the game's chat connection real time to join and to read
                    var chat = argument.Split(' ', 2);
                    for (var waited = 0; waited < 5000 && !_twitchChat.HasJoined(gameManager.TwitchChannel); waited += 20)
                    {
                        System.Threading.Thread.Sleep(20);
                    }
                    _twitchChat.Say(gameManager.TwitchChannel, chat[0], chat[1]);
                    break;
                case "click":
                    if (!Click(argument))
                    {
                        Console.Error.WriteLine("Nothing to click: " + argument);
                        return false;
                    }
                    StandIn.RunFrame();
                    break;
                case "choose":
                    if (!Choose(argument.Split(' ', 2)))
                    {
                        Console.Error.WriteLine("Nothing to choose: " + argument);
                        return false;
                    }
                    StandIn.RunFrame();
                    break;
                case "cards":
                    Console.Write(Cards());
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
        // the camera looks at the middle of the game's 320x240 screen, whose top left is the world's (0, 15)
        var mainCamera = new GameObject("Main Camera");
        mainCamera.transform.position = new Vector3(10f, 7.5f, -10f);
        mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<ForceAspectRatio>();
        new GameObject("Canvas UI").AddComponent<Canvas>();
        var playerSprite = new GameObject("Player Animation Sprite");
        playerSprite.AddComponent<SpriteRenderer>();
        playerSprite.AddComponent<Animator>().runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animations/PlayerAnimationSprite");
        playerSprite.AddComponent<PlayerAnimationEvents>();

        var inputCanvas = BuildInputCanvas();

        new GameObject("EventSystem").AddComponent<EventSystem>();

        // Twitch mode's chat: the replacement chat server on this machine, where "chat VIEWER MESSAGE" says things.
        _twitchChat = new TwitchChatServer();
        var gameManager = new GameObject("GameManager").AddComponent<GameManager>();
        gameManager.InputCanvas = inputCanvas;
        gameManager.TwitchServerAddress = "127.0.0.1";
        gameManager.TwitchServerPort = _twitchChat.Port;

        // The bug report's cards: the Trello replacement on this machine, where the game's Trello address leads.
        _trello = new TrelloServer();
        StandIn.HostAddresses["api.trello.com"] = _trello.Address;
        return gameManager;
    }

    // The touch-input canvas: each touch control at its place on the 1280x720 screen with the Rewired actions it presses,
    // the stick on the left pushing the d-pad (left, right, down, up), the buttons on the right as on a gamepad.
    public static GameObject BuildInputCanvas()
    {
        var inputCanvas = new GameObject("Input Canvas");
        inputCanvas.AddComponent<Canvas>();
        var touchController = Child(inputCanvas, "Touch Controller");
        var joystick = Child(touchController, "Touch Joystick");
        Place(joystick, 200, 200, 300);
        joystick.AddComponent<TouchJoystick>().actionIds = new[] { 4, 7, 10, 9 };
        var buttons = Child(touchController, "Buttons");
        foreach (var (name, action, x, y) in new[] { ("X", 2, 1080, 90), ("Square", 3, 960, 200), ("Circle", 1, 1200, 200), ("Triangle", 0, 1080, 310) })
        {
            var button = Child(buttons, name);
            Place(button, x, y, 110);
            button.AddComponent<TouchButton>().actionId = action;
            Child(button, "Image").AddComponent<Image>();
        }
        Child(buttons, "Touch Region Buttons").AddComponent<TouchRegion>();
        return inputCanvas;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    // A control's place on the overlay canvas: its centre in screen pixels and its size.
    private static void Place(GameObject control, float x, float y, float size)
    {
        var rect = control.AddComponent<RectTransform>();
        rect.position = new Vector3(x, y, 0f);
        rect.sizeDelta = new Vector2(size, size);
    }

    private static void Hold(KeyCode key, int frames)
    {
        StandIn.SetKey(key, true);
        StandIn.RunFrames(frames);
        StandIn.SetKey(key, false);
        StandIn.RunFrame();
    }

    // As a mouse click: selects the active object of that name (a text field then takes typed text) and presses its Button;
    // an exception in the click's handler is logged, as Unity's event system does.
    private static bool Click(string name)
    {
        var target = StandIn.AllObjects.LastOrDefault(o => o.name == name && o.activeInHierarchy
            && (o.GetComponent<Button>() != null || o.GetComponent<InputField>() != null));
        if (target == null)
        {
            return false;
        }
        EventSystem.current?.SetSelectedGameObject(target);
        try
        {
            target.GetComponent<Button>()?.onClick.Invoke();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        return true;
    }

    // As a user's click on a dropdown and then on its option: selects the active dropdown of that name and the option of that text.
    private static bool Choose(string[] nameAndOption)
    {
        var dropdown = StandIn.AllObjects.LastOrDefault(o => o.name == nameAndOption[0] && o.activeInHierarchy && o.GetComponent<Dropdown>() != null)?.GetComponent<Dropdown>();
        var index = nameAndOption.Length > 1 && dropdown != null ? dropdown.options.FindIndex(o => o.text == nameAndOption[1]) : -1;
        if (index < 0)
        {
            return false;
        }
        EventSystem.current?.SetSelectedGameObject(dropdown.gameObject);
        dropdown.value = index;
        return true;
    }

    private static string Cards()
    {
        // frames run faster than real time: run them in real time until no upload has arrived for a second
        var arrived = -1;
        for (var quiet = 0; quiet < 100; quiet++)
        {
            StandIn.RunFrame();
            System.Threading.Thread.Sleep(10);
            lock (_trello.Cards)
            {
                var count = _trello.Cards.Sum(c => 1 + c.Attachments.Count);
                quiet = count == arrived ? quiet : 0;
                arrived = count;
            }
        }
        var cards = new StringBuilder();
        lock (_trello.Cards)
        {
            cards.AppendLine($"--- Trello cards: {_trello.Cards.Count} ---");
            foreach (var card in _trello.Cards)
            {
                cards.AppendLine(card.Fields.GetValueOrDefault("name")).AppendLine(card.Fields.GetValueOrDefault("desc"));
                foreach (var file in card.Attachments)
                {
                    var text = Encoding.Latin1.GetString(file, 0, Math.Min(file.Length, 40));
                    cards.AppendLine($"attachment: {(text.StartsWith("\u0089PNG") ? "PNG image" : text.Split('\n')[0] + "...")} ({file.Length} bytes)");
                }
            }
        }
        return cards.ToString();
    }

    // A gamepad as the system names it (InputDevice's default name for its kind). Rewired has no map for it, so the game
    // reads it through Unity's joystick buttons and axes; its buttons sit where its kind's default config says.
    private static void ConnectGamepad(GamepadLayoutType kind)
    {
        var name = CustomSettings.DefaultGamepadConfigurations.First(c => c.LayoutType == kind).GamepadName;
        ReInput.controllers.Controllers.Add(new Joystick { hardwareName = name });
        StandIn.Joysticks.Add(name);
        _padNumber = StandIn.Joysticks.Count;
        _padLayout = JsonUtility.FromJson<SavedGamepadConfig>(Resources.Load<TextAsset>($"Input/Configs/Default {kind} Gamepad Config").text);
    }

    private static void HoldPadButton(GamepadMapping.GamepadButton button, int frames)
    {
        var axis = _padLayout.AxisMappings.FirstOrDefault(a => a.Button == button);
        if (axis != null)
        {
            var axisName = $"joystick {_padNumber} axis {axis.AxisCode}";
            StandIn.SetAxis(axisName, Math.Abs(axis.AxisActiveValueMax) > Math.Abs(axis.AxisActiveValueMin) ? axis.AxisActiveValueMax : axis.AxisActiveValueMin);
            StandIn.RunFrames(frames);
            StandIn.SetAxis(axisName, 0f);
        }
        else
        {
            var buttonName = $"joystick {_padNumber} button {_padLayout.ButtonMappings.First(b => b.Button == button).ButtonCode}";
            StandIn.SetButton(buttonName, true);
            StandIn.RunFrames(frames);
            StandIn.SetButton(buttonName, false);
        }
        StandIn.RunFrame();
    }

    private static void Touch(Vector2 position, int frames)
    {
        for (var i = 0; i <= frames; i++)
        {
            StandIn.SetTouches(new Touch { position = position, phase = i == 0 ? TouchPhase.Began : i < frames ? TouchPhase.Stationary : TouchPhase.Ended });
            StandIn.RunFrame();
        }
        StandIn.SetTouches();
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
            // the game lays texts out at ((x + 160) / 16, 15 - (y + 20) / 16) for screen pixels x, y up to MaxScreenX; the beta
            // tools' canvas (the LQA tools) lies left of that, from 0
            .Where(t => t.Position.x > -1 && t.Position.x < (GameScreen.MaxScreenX + 160) * 0.0625f
                && t.Position.y > -1 && t.Position.y < 16)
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
