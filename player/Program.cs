// The start: builds the scene, runs 5 simulated seconds, prints the status, then reads one word
// a line from standard input until it ends or the game quits.
using System;
using System.IO;
using UnityEngine;

public static class Program {
    public static int Main(string[] args) {
        string data = "save";
        string timeUrl = null;
        int width = 1080, height = 1920;
        for (int i = 0; i + 1 < args.Length; i++) {
            switch (args[i]) {
                case "--data": data = args[++i]; break;
                case "--time-url": timeUrl = args[++i]; break;
                case "-screen-width": width = int.Parse(args[++i]); break;
                case "-screen-height": height = int.Parse(args[++i]); break;
            }
        }
        Session session = Session.Load(Path.GetFullPath(data), timeUrl, width, height);
        Console.WriteLine(session.Status());
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null) {
            Console.WriteLine(session.Do(line));
        }
        if (Host.QuitRequested) {
            Console.WriteLine("the game quit");
        }
        return 0;
    }
}
