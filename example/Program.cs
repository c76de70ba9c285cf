// The host's part: starts the game server stand-in on 127.0.0.1, builds the title scene when it loads (one GameObject
// with TitleSceneStartup, the game's own start), steps the engine stand-in's frames and reads a person's commands.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;
using SellaRo.Assets.Scripts.Client.SceneStartup;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Entry point for a console session: prepare the settings and save files, start the local game
/// server, then run the scene and command loop until "quit" or the end of input.
/// </summary>
public static class Program
{
    /// <summary>
    /// Printed once at start and again for any unknown command or one whose arguments are missing.
    /// </summary>
    const string Help = "commands: tap PATH | type PATH TEXT | back | wait SECONDS | pause SECONDS | show | quit";

    /// <summary>
    /// The settings and save files must be in place before the server starts and before the scene
    /// loads.
    /// </summary>
    public static void Main(string[] args)
    {
        var root = FindRoot();
        Application.dataPath = Path.Combine(root, "src", "Assets");
        RemoteSettings.FilePath = Path.Combine(root, "stubs", "RemoteSettings.json");
        // The process id in the file name keeps runs that overlap from sharing one save file.
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "PlayerPrefs-" + Environment.ProcessId + ".json");
        var serverUrl = "http://127.0.0.1:" + FreePort() + "/Handlers/";
        var settings = JObject.Parse(File.ReadAllText(RemoteSettings.FilePath));
        settings["ServerUrl"] = serverUrl;
        // The game is pointed at a per-process copy whose ServerUrl holds the chosen port, so the
        // stub file itself is never rewritten.
        RemoteSettings.FilePath = Path.Combine(Path.GetTempPath(), "RemoteSettings-" + Environment.ProcessId + ".json");
        File.WriteAllText(RemoteSettings.FilePath, settings.ToString());
        using var server = new GameServer.Server(serverUrl);
        server.Start();
        // The finally block deletes both temp files even when the session ends with an exception.
        try { Play(); }
        finally
        {
            File.Delete(RemoteSettings.FilePath);
            File.Delete(PlayerPrefs.FilePath);
        }
    }

    static void Play()
    {
        // The handler is registered before LoadScene so the first TitleScene load is caught, and
        // it adds a fresh startup object on each later load too.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name == "TitleScene") new GameObject("TitleSceneStartup").AddComponent<TitleSceneStartup>();
        };
        SceneManager.LoadScene("TitleScene");
        Console.WriteLine(Help);
        // Three game seconds let the title scene start before the first command is read.
        Frames(3);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // At most three parts are kept, so spaces inside the last part survive: "type
            // Canvas/Name Jo Ann" gives ["type", "Canvas/Name", "Jo Ann"], and "tap A B" rejoins
            // to the path "A B".
            var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) continue;
            switch (parts[0])
            {
                case "quit": return;
                case "show": Show(); continue;
                case "wait": Frames(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture)); continue;
                case "pause" when parts.Length > 1: EngineLoop.Pause(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture)); break;
                case "back": Input.PressKey(KeyCode.Escape); break;
                case "tap" when parts.Length > 1: Tap(string.Join(" ", parts.Skip(1))); break;
                case "type" when parts.Length > 2: Type(parts[1], parts[2]); break;
                // Commands whose argument guard fails fall through to here and print the help
                // without stepping a frame.
                default: Console.WriteLine(Help); continue;
            }
            // Each action is followed by one game second so the game can react before the next
            // line is read.
            Frames(1);
        }
    }

    /// <summary>
    /// Binding to port 0 lets the system choose a free port; the listener is stopped so the server
    /// can bind that port.
    /// </summary>
    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Walks up from the program's folder to the first one that holds src/Game.csproj, falling back
    /// to the current directory.
    /// </summary>
    static string FindRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (dir != null && !File.Exists(Path.Combine(dir.FullName, "src", "Game.csproj"))) dir = dir.Parent;
        return dir?.FullName ?? Directory.GetCurrentDirectory();
    }

    /// <summary>Runs the game for that many game seconds, giving the network a moment each frame.</summary>
    static void Frames(float seconds)
    {
        // The do-while steps at least once, so "wait 0" still advances a frame.
        var end = Time.time + seconds;
        do { Thread.Sleep(2); EngineLoop.Step(); } while (Time.time < end);
    }

    /// <summary>
    /// Joins names from the root down, e.g. "Canvas/Panel/Ok".
    /// </summary>
    static string PathOf(Transform t) => t.parent == null ? t.gameObject.name : PathOf(t.parent) + "/" + t.gameObject.name;

    /// <summary>The object at PATH; "PATH#n" is the n-th of several objects at the same path.</summary>
    static GameObject Find(string path)
    {
        // "Panel/Ok#2" gives path "Panel/Ok" and nth 2; a '#' at the start or without a number
        // after it stays part of the path and nth is 1.
        var hash = path.LastIndexOf('#');
        if (hash > 0 && int.TryParse(path.Substring(hash + 1), out var nth)) path = path.Substring(0, hash);
        else nth = 1;
        // A path matches in full or as a tail after a '/', so "Ok" finds "Canvas/Ok" but not
        // "Canvas/BigOk"; objects with a Selectable sort first, in their original order.
        var found = EngineLoop.Roots.SelectMany(r => r.GetComponentsInChildren<Transform>())
            .Where(t => t.gameObject.activeInHierarchy && (PathOf(t) == path || PathOf(t).EndsWith("/" + path)))
            .OrderBy(t => t.GetComponents<Selectable>().Any() ? 0 : 1).Skip(nth - 1).FirstOrDefault();
        if (found == null) Console.WriteLine("nothing active at " + path);
        return found?.gameObject;
    }

    static void Tap(string path)
    {
        var go = Find(path);
        if (go == null) return;
        // A toggle takes precedence over a button on the same object; a non-interactable one is
        // silently ignored.
        if (go.GetComponents<Toggle>().FirstOrDefault() is Toggle toggle) { if (toggle.interactable) toggle.isOn = !toggle.isOn; }
        else if (go.GetComponents<Button>().FirstOrDefault() is Button button) { if (button.interactable) button.onClick.Invoke(); }
        else Console.WriteLine("no button or toggle at " + path);
    }

    static void Type(string path, string text)
    {
        var input = Find(path)?.GetComponents<InputField>().FirstOrDefault();
        if (input == null) { Console.WriteLine("no input field at " + path); return; }
        input.text = text;
        // Raises onEndEdit with the new text, as finishing an edit would.
        input.onEndEdit.Invoke(text);
    }

    /// <summary>
    /// True when this transform or any ancestor has a CanvasGroup with alpha 0 that lets raycasts
    /// through; reaching the root's null parent ends in false.
    /// </summary>
    static bool Hidden(Transform t) => t != null && (t.gameObject.GetComponents<CanvasGroup>().Any(g => g.alpha == 0 && !g.blocksRaycasts) || Hidden(t.parent));

    /// <summary>Prints the active objects that show something: texts, images with a sprite, toggles, buttons, inputs;
    /// not those under a CanvasGroup that is transparent and lets taps through.</summary>
    static void Show()
    {
        // GetComponentsInChildren skips inactive objects by default, so only active ones are
        // listed.
        foreach (var t in EngineLoop.Roots.SelectMany(r => r.GetComponentsInChildren<Transform>()))
        {
            var go = t.gameObject;
            if (Hidden(t)) continue;
            // Each component becomes a label or null; texts are listed only when not empty, and
            // images only when overrideSprite is set.
            var parts = go.GetComponents<Component>().Select(c => c switch
            {
                InputField i => $"input \"{i.text}\"",
                Toggle g => $"toggle {(g.isOn ? "on" : "off")}" + (g.interactable ? "" : " (disabled)"),
                Button b => "button" + (b.interactable ? "" : " (disabled)"),
                Text x when !string.IsNullOrEmpty(x.text) => $"\"{x.text}\"",
                TMP_Text x when !string.IsNullOrEmpty(x.text) => $"\"{x.text}\"",
                Slider s => $"bar {s.value:0.##}",
                Image m when m.overrideSprite != null => $"image {m.overrideSprite.name}",
                SellaRo.Assets.Scripts.Client.UI.BasicControls.SlideToggle w => $"switch {(w.IsOn ? "on" : "off")}",
                _ => null
            }).Where(p => p != null).ToList();
            // Prints one line per object that has at least one label, e.g. "Canvas/Ok: button,
            // \"OK\"".
            if (parts.Count > 0) Console.WriteLine($"{PathOf(t)}: {string.Join(", ", parts)}");
        }
    }
}
