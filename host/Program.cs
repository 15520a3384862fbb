// The start: registers the three scenes, loads Boot, runs frames and plays the typed commands (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Firebase.Messaging;
using Unity.Entities;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    private static readonly HashSet<Transform> SeenChunks = new HashSet<Transform>();
    private static Transform _chunkParent;

    public static int Main(string[] args)
    {
        SceneManager.RegisterScene("Boot", 0, BootScene.Build);
        SceneManager.RegisterScene("Menu", 1, MenuScene.Build);
        SceneManager.RegisterScene("Game", 2, GameScene.Build);
        SceneManager.LoadScene(0);
        // The boot ends in the menu; a decision popup or a sign-in wait may still need commands.
        for (var frame = 0; frame < 30 * 60 && SceneManager.GetActiveScene().name != "Menu"; frame++)
            Frame();
        Frame(); // the first menu frame: its Start methods run
        Screen();

        var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            if (line == "quit") break;
            Run(line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries));
            Screen();
        }
        Engine.Shutdown();
        return 0;
    }

    private static void Run(string[] cmd)
    {
        var arg = cmd.Length > 1 ? cmd[1].Trim() : "";
        switch (cmd[0])
        {
            case "wait":
                float seconds;
                if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0)
                {
                    Error("wait needs seconds");
                    return;
                }
                Frames((int)Math.Ceiling(seconds * 60));
                return;
            case "click":
                Press(Active<Button>(arg), "button " + arg, b => b.onClick.Invoke());
                return;
            case "toggle":
                Press(Active<Toggle>(arg), "toggle " + arg, t => t.isOn = !t.isOn);
                return;
            case "swipe":
                if (arg != "left" && arg != "right")
                {
                    Error("swipe left or swipe right");
                    return;
                }
                Swipe(arg == "left" ? -1 : 1);
                return;
            case "key":
                KeyCode key;
                if (!Enum.TryParse(arg, true, out key))
                {
                    Error("unknown key " + arg);
                    return;
                }
                Input.PressKey(key);
                Frames(1);
                return;
            case "push":
                FirebaseMessaging.DeliverMessage(new Dictionary<string, string> { { "reward", "coins" } });
                Frames(1);
                return;
            case "screen":
                return;
            default:
                Error("unknown command " + cmd[0]);
                return;
        }
    }

    /// <summary>
    /// A finger puts down mid-screen and slides 300 px sideways over three frames; then 0.2 s more run
    /// so that a lane change on the road has ended before the next command.
    /// </summary>
    private static void Swipe(int direction)
    {
        var start = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
        var phases = new[] { TouchPhase.Began, TouchPhase.Moved, TouchPhase.Ended };
        for (var i = 0; i < phases.Length; i++)
        {
            var position = start + new Vector2(direction * 150f * i, 0);
            Input.QueueTouches(new Touch { fingerId = 0, phase = phases[i], position = position, deltaPosition = new Vector2(i == 0 ? 0 : direction * 150f, 0) });
        }
        Frames(phases.Length + 12);
    }

    private static void Frames(int count)
    {
        for (var i = 0; i < count; i++) Frame();
    }

    /// <summary>One engine frame, then note the chunks that are on the road now.</summary>
    private static void Frame()
    {
        Engine.Step();
        if (GameScene.ChunkParent != _chunkParent)
        {
            _chunkParent = GameScene.ChunkParent;
            SeenChunks.Clear();
        }
        if (_chunkParent == null) return;
        foreach (Transform child in _chunkParent)
            if (child.GetComponent<GameObjectEntity>() != null) SeenChunks.Add(child);
    }

    /// <summary>Acts on an active, interactable control as a tap does, then runs a frame.</summary>
    private static void Press<T>(T control, string what, Action<T> action) where T : Selectable
    {
        if (control == null || !control.interactable || !control.isActiveAndEnabled)
        {
            Error("no active interactable " + what);
            return;
        }
        try { action(control); }
        catch (Exception e) { Debug.LogException(e); }
        Frames(1);
    }

    private static void Error(string message) => Console.WriteLine("error: " + message);

    /// <summary>The component T on an object named <paramref name="name"/> that is active in the hierarchy.</summary>
    private static T Active<T>(string name) where T : Component
    {
        return All().Where(go => go.name == name && go.activeInHierarchy).Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    /// <summary>Every live object under the host's roots, parents before children.</summary>
    private static IEnumerable<GameObject> All()
    {
        Ui.Roots.RemoveAll(r => r == null);
        var stack = new Stack<Transform>();
        foreach (var root in Enumerable.Reverse(Ui.Roots)) stack.Push(root.transform);
        while (stack.Count > 0)
        {
            var t = stack.Pop();
            yield return t.gameObject;
            for (var i = t.childCount - 1; i >= 0; i--) stack.Push(t.GetChild(i));
        }
    }

    private static void Screen()
    {
        var scene = SceneManager.GetActiveScene().name;
        Console.WriteLine("== screen");
        Console.WriteLine("scene: " + scene);
        var active = All().Where(g => g.activeInHierarchy).ToList();
        foreach (var go in active)
        {
            var text = go.GetComponent<Text>();
            if (text != null && !string.IsNullOrEmpty(text.text))
                Console.WriteLine("text " + go.name + ": " + text.text.Replace("\n", " "));
        }
        Ui.Popups.RemoveAll(p => p == null);
        foreach (var popup in Ui.Popups.Where(p => p.activeInHierarchy))
            Console.WriteLine("popup: " + popup.name);
        // Leaderboard rows in order: rank | name | score, and "| you" on the highlighted one.
        foreach (var row in active.Select(g => g.GetComponent<UI.FriendUI>()).Where(r => r != null))
            Console.WriteLine("row: " + row.Id.text + " | " + row.Name.text + " | " + row.Score.text + (row.Background.color == row.Selected ? " | you" : ""));
        MenuAndCanvas(active);
        if (scene == "Game")
        {
            var player = UnityEngine.Object.FindObjectOfType<PlayerController>();
            if (player != null) Console.WriteLine("car lane: " + player.Position);
            Console.WriteLine("chunks: " + SeenChunks.Count(t => t == null));
            // What the run shows beyond texts: world speed (and the airplane boost), a hidden car, the
            // rival's score (also while its panel is hidden); the power-ups that are on, the indicator's
            // share left and the camera's field of view.
            var ups = UnityEngine.Object.FindObjectOfType<PowerUps.PowerUpManager>();
            var rival = UnityEngine.Object.FindObjectOfType<Opponent>();
            string F(float f) => f.ToString("0.##", CultureInfo.InvariantCulture);
            Console.WriteLine("run: speed " + F(GameMovement.Speed) + (GameMovement.Boost ? " boost" : "")
                + (player != null && !player.Car.activeSelf ? ", car hidden" : "")
                + (rival != null && !string.IsNullOrEmpty(rival.Score.text) ? ", rival " + rival.Score.text + (rival.Data.activeSelf ? "" : " hidden") : ""));
            if (ups != null && Camera.main != null)
            {
                var on = string.Join(" ", new[] { ups.IsHulkActive ? "hulk" : null, ups.IsMagnetActive ? "magnet" : null, ups.IsAirplaneActive ? "airplane" : null }.Where(n => n != null));
                Console.WriteLine("power-ups: " + (on == "" ? "none" : on) + ", indicator " + F(ups.Indication.Percents)
                    + (ups.Indication.AnimationController.GetBool("open") ? " open" : "") + ", fov " + F(Camera.main.fieldOfView));
            }
        }
        Console.WriteLine("==");
    }

    /// <summary>
    /// What the menu draws beyond texts (the car picture: sprite size "as" shown size; the tabs'
    /// alphas: shop, garage, leaderboard, settings, more games), and how the canvas is fitted (the
    /// scaler's match, the safe area's anchors min x y max x y, how many texts shrink to fit).
    /// </summary>
    private static void MenuAndCanvas(List<GameObject> active)
    {
        string N(float f) => f.ToString("0.###", CultureInfo.InvariantCulture);
        var menu = UnityEngine.Object.FindObjectOfType<UIMainMenu>();
        var tabs = UnityEngine.Object.FindObjectOfType<UIManager>();
        if (menu != null && tabs != null && menu.Car.sprite != null)
            Console.WriteLine($"menu: car {menu.Car.sprite.texture.width}x{menu.Car.sprite.texture.height} as "
                + $"{N(menu.Car.rectTransform.sizeDelta.x)}x{N(menu.Car.rectTransform.sizeDelta.y)}, tabs "
                + string.Join(" ", new[] { tabs.ShopButton, tabs.SkinsButton, tabs.LeaderButton, tabs.SettingsButton, tabs.OtherButton }.Select(i => N(i.color.a))));
        var scaler = UnityEngine.Object.FindObjectOfType<CanvasScaler>();
        if (scaler == null) return;
        var safe = UnityEngine.Object.FindObjectOfType<CanvasHelper>()?.SaveAreaTransform;
        var fit = active.Count(g => g.GetComponent<Text>() is Text t && t.resizeTextForBestFit);
        Console.WriteLine("canvas: match " + N(scaler.matchWidthOrHeight) + (safe == null ? "" : ", safe area "
            + string.Join(" ", new[] { safe.anchorMin.x, safe.anchorMin.y, safe.anchorMax.x, safe.anchorMax.y }.Select(N))) + ", best fit " + fit);
    }
}
