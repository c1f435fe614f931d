// The start: a console example that does the Unity player's part for this game. It builds level "1"
// from the game's classes, runs the frames, feeds the commands typed on standard input as input and
// prints what the screen, the speakers and the gamepad would give. The engine's log goes to
// standard error.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using XInputDotNetPure;

public static class Program
{
    static string shownBox;
    static int soundsHeard;
    static (float, float) motors;

    public static void Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Level.Dialogues = File.ReadAllText(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "Dialogues.xml"));
        Host.Clear();
        Host.LevelBuilder = level =>
        {
            Console.WriteLine($"level load: {level}");
            Level.Build(level);
        };
        Host.Load("1");

        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string name = string.Join(" ", words.Skip(1));
            switch (words.FirstOrDefault())
            {
                case null:
                    break;
                case "wait" when float.TryParse(name, out float seconds):
                    for (int i = (int)Math.Round(seconds / Time.deltaTime); i > 0 && !Host.QuitRequested; i--)
                        Frame();
                    Status();
                    break;
                case "hold" when words.Length > 1:
                    Host.SetButton(name, true);
                    break;
                case "release" when words.Length > 1:
                    Host.SetButton(name, false);
                    break;
                case "press" when words.Length > 1:
                    Host.SetButton(name, true);
                    Frame();
                    Host.SetButton(name, false);
                    break;
                case "axis" when words.Length > 2 && float.TryParse(words[^1], out float value):
                    Host.SetAxis(string.Join(" ", words[1..^1]), value);
                    break;
                case "show":
                    foreach (var g in Host.Objects)
                        Console.WriteLine($"{g.name} {g.transform.position} {(g.active ? "active" : "inactive")}");
                    break;
                default:
                    Console.WriteLine($"unknown command: {line}");
                    break;
            }
        }
    }

    /// <summary>Runs one frame and prints what changed on the screen, the speakers and the gamepad.</summary>
    static void Frame()
    {
        Host.Frame();
        var box = GUI.boxes.Select(b => $"dialogue: \"{b.text}\" {b.color with { a = 1 }}").FirstOrDefault();
        if (box != shownBox)
            Console.WriteLine(box ?? "dialogue closed");
        shownBox = box;
        for (; soundsHeard < AudioSource.played.Count; soundsHeard++)
            Console.WriteLine($"sound: {AudioSource.played[soundsHeard].clip.name} {AudioSource.played[soundsHeard].volume:F2}");
        if ((GamePad.LeftMotor, GamePad.RightMotor) != motors)
            Console.WriteLine($"gamepad: {GamePad.LeftMotor:F2} {GamePad.RightMotor:F2}");
        motors = (GamePad.LeftMotor, GamePad.RightMotor);
        if (Host.QuitRequested)
            Console.WriteLine("quit");
    }

    static void Status()
    {
        var player = Host.Objects.FirstOrDefault(g => g.name == "Player");
        var fade = Host.Objects.FirstOrDefault(g => g.name == "iTween Camera Fade")?.GetComponent<GUITexture>();
        var sphere = Host.Objects.FirstOrDefault(g => g.name == "Aiming Sphere")?.renderer;
        Console.WriteLine($"time {Time.time:F2}, player {player?.transform.position}, tension {HeartHolder.TensionPercentage * 100:F0}%"
            + (fade ? $", fade {fade.color.a:F2} {fade.texture.GetPixel(0, 0)}" : "")
            + (sphere && sphere.enabled ? $", aiming sphere {sphere.material.color}" : ""));
    }
}
