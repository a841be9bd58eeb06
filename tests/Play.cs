using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Dallefen;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Draws what the test asks for first, then goes on at random.
class Scripted : System.Random {
    public readonly Queue<double> doubles = new Queue<double>();
    public readonly Queue<int> ints = new Queue<int>();
    public override double NextDouble() { return doubles.Count > 0 ? doubles.Dequeue() : base.NextDouble(); }
    public override int Next(int minValue, int maxValue) { return ints.Count > 0 ? ints.Dequeue() : base.Next(minValue, maxValue); }
}

static class Play {
    // Nothing listens here: the game's time requests fail at once, as offline.
    public const string NoServer = "http://127.0.0.1:9/time.php";

    public static string NewDir() {
        string dir = Path.Combine(Path.GetTempPath(), "slot-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    // A new process starts with the game's statics at their start values; the tests share one.
    static void ResetStatics() {
        GameController.Game = null;
        GameController.currentState = GameState.IDLE;
        GameController.previousState = GameState.IDLE;
        GameController.startSpinTime = 0f;
        GameController.pauseTime = 0f;
        GameController.wholePauseTime = 0f;
        GameController.TUTORIAL_ON = false;
        GameController.canvasSize = Vector2.one;
        GameController.SHOW_RATE_US = false;
        GameController.tutorialState = 0;
        GameController.canPause = true;
        GameController.holdStates = new bool[3];
        AnimationWin.isAnimationWin = false;
        NetworkTools.i = null;
        typeof(NetworkTools).GetField("PAUSE", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        typeof(NetworkTools).GetField("failCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        PlayerController.Data = null;
        PlayerController.Player = null;
        PlayerController.SessionCounter = 0;
        TextController.Texts = null;
    }

    public static Session Load(string dir, string timeUrl = NoServer, int width = 1080, int height = 1920, bool online = false) {
        ResetStatics();
        Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        return Session.Load(dir, timeUrl, width, height);
    }

    public static void WriteSave(string dir, Action<PlayerData> edit) {
        var data = new PlayerData();
        data.showTutorial = false;
        edit?.Invoke(data);
        File.WriteAllText(Path.Combine(dir, "playerData.json"), JsonUtility.ToJson(data));
    }

    // A game past its tutorial, from a save file the test writes.
    public static Session New(Action<PlayerData> edit = null) {
        string dir = NewDir();
        WriteSave(dir, edit);
        return Load(dir);
    }

    public static PlayerData Saved() {
        return JsonUtility.FromJson<PlayerData>(File.ReadAllText(Path.Combine(Application.persistentDataPath, "playerData.json")));
    }

    // The next spin lands these rows (top to bottom, reels 1 to 3); held reels draw nothing.
    // The symbol at a row (top to bottom) and reel of "A B C / D E F / G H I".
    public static ItemDefinition.ItemType At(string rows, int row, int reel) {
        return Enum.Parse<ItemDefinition.ItemType>(rows.Split('/')[row].Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries)[reel]);
    }

    public static Scripted Land(string rows) {
        var random = GameController.random as Scripted ?? new Scripted();
        for (int reel = 0; reel < 3; reel++) {
            if (GameController.holdStates[reel]) {
                continue;
            }
            for (int row = 0; row < 3; row++) {
                int type = (int)At(rows, row, reel);
                // Every symbol weighs the same, so each takes an eleventh of the draw.
                random.doubles.Enqueue((type + 0.5) / 11.0);
            }
        }
        GameController.random = random;
        return random;
    }

    public const string NoWin = "CHERRY LEMON PLUM / MELON BAR1 PINEAPPLE / LEMON PLUM CHERRY";

    public static int Value(string status, string name) {
        return int.Parse(Regex.Match(status, "\\b" + name + " (\\d+)").Groups[1].Value);
    }

    public static string Open(string status) {
        return Regex.Match(status, "open: ([^|\\n]*)").Groups[1].Value.Trim();
    }

    public static string Capture(Func<Session> run, out Session session) {
        var output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try {
            session = run();
        } finally {
            Console.SetOut(console);
        }
        return output.ToString();
    }
}
