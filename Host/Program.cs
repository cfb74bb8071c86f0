/*
 * Drives the game's startup or a UI demo without an engine. Main sizes the screen to a 1080 by
 * 1920 phone and registers the prefabs, then picks a path from the first argument. Startup creates
 * GameLogic and steps frames, polling the LoadingAlertUI and printing the bar and its texts
 * whenever they change; once the UI is gone it reports the screen, the version file and the dark
 * cover. UiExample loads a module through DorsaVelManager, adds an image and a label, hooks a
 * click on Btn_1, and sends a tap to whatever the raycast returns first.
 */
using System;
using System.IO;
using System.Linq;
using DorsaVel;
using Plugin;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Does Unity's part: sets up a phone's screen and folders, builds the prefabs, and runs the
    /// player loop. With no argument, or a folder for the persistent data, it starts GameLogic as
    /// the game's scene would and runs frames until the loading screen is gone; with "ui" it runs
    /// the DorsaVel library's example.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The returned value is the exit code: 0 when the chosen run finished, 1 when the loading
        /// screen never went away.
        /// </summary>
        public static int Main(string[] args)
        {
            Screen.SetResolution(1080, 1920, true);
            Prefabs.RegisterAll();
            // "ui" is checked first, so that word is never taken as a folder path.
            if (args.Length > 0 && args[0] == "ui") return UiExample();
            // GetFullPath resolves a relative folder against the working directory, so Startup
            // prints an absolute path.
            if (args.Length > 0) Application.persistentDataPath = Path.GetFullPath(args[0]);
            return Startup();
        }

        static int Startup()
        {
            Console.WriteLine("persistent data: " + Application.persistentDataPath);
            new GameObject("GameLogic").AddComponent<GameLogic>();
            string shown = null;
            // 600 frames bound the wait. Running past them falls through to the failure return.
            for (int frame = 0; frame < 600; frame++)
            {
                HostLoop.RunFrame();
                // Loading counts as finished on the first frame where the search finds no
                // LoadingAlertUI at all.
                var ui = UnityEngine.Object.FindObjectOfType<LoadingAlertUI>();
                if (ui == null)
                {
                    Console.WriteLine("frame " + frame + ": the loading screen is gone");
                    Console.WriteLine("screen " + Screen.width + "x" + Screen.height + ", " + Screen.orientation);
                    // ReadAllText throws if Version.txt is not in the persistent folder by this
                    // point.
                    Console.WriteLine("Version.txt: " + File.ReadAllText(Path.Combine(Application.persistentDataPath, "Version.txt")).Trim());
                    // Find matches by object name, so this reports whether an object named
                    // DarkCover(Clone) can still be found.
                    Console.WriteLine("dark cover: " + (GameObject.Find("DarkCover(Clone)") == null ? "removed" : "still up"));
                    return 0;
                }
                // Texts are keyed by object name, inactive children included. ToDictionary throws
                // if two texts share a name, and the lookups below throw if Pro, Tips or Notice is
                // missing.
                var texts = ui.GetComponentsInChildren<Text>(true).ToDictionary(t => t.name, t => t.text);
                var now = "bar " + ui.GetCurProgressNum() + " (" + texts["Pro"] + ")  tips: " + texts["Tips"] + "  notice: " + texts["Notice"];
                // A line is printed only when the bar or a text changed since the previous frame,
                // so a screen that does not change prints once.
                if (now != shown) Console.WriteLine("frame " + frame + ", " + Time.time.ToString("F2") + "s: " + now);
                shown = now;
            }
            Console.WriteLine("the loading screen is still up after 600 frames");
            return 1;
        }

        static int UiExample()
        {
            var root = DorsaVelManager.GuiRoot;
            Console.WriteLine("screen " + Screen.width + "x" + Screen.height + ": UI size " + root.Size + ", top left at " + DorsaVelManager.GetAnchorPos(DorsaVelManager.AnchorType.TopLeft));

            Prefabs.Register("Dev/Gui/ExampleMoudle", Prefabs.Moudle("ExampleMoudle"));
            var moudle = DorsaVelManager.GetMoudle(root.WindowBase, "ExampleMoudle", "UI", 10);
            foreach (var canvas in moudle.GetComponentsInChildren<DorsaVelCanvas>())
                Console.WriteLine("module canvas " + canvas.Name + ": layer " + canvas.SortingLayerName + ", order " + canvas.SortingOrder);

            var icon = DorsaVelManager.CreateImage(moudle.SelfRect, "Icon");
            icon.SpriteName = "icon_b";
            Console.WriteLine("image " + icon.Name + " shows " + icon.SpriteName + ", " + DorsaVelManager.GetImageWidth(icon.SpriteName) + "x" + DorsaVelManager.GetImageHeight(icon.SpriteName));
            var text = DorsaVelManager.CreateText(moudle.SelfRect, "Label");
            Console.WriteLine("text " + text.Name + " in font " + text.Font.name + ", layer " + text.CachedObj.layer);

            var button = moudle.Get("Btn_1");
            // The handler receives the widget, the "hello" argument passed last, and the press
            // data, whose position it prints.
            button.SetEvent(DorsaVelEventType.OnClick, (widget, argument, data) =>
                Console.WriteLine("clicked " + widget.Name + " with " + argument + " at " + ((DorsaVelPressData)data).pos), "hello");
            // The tap is at the horizontal middle, 35% of the height up. On 1080 by 1920 that is
            // (540, 672), since the width is halved with integer division.
            var tap = new Vector2(Screen.width / 2, Screen.height * 0.35f);
            var hits = DorsaVelManager.RaycastAll(tap);
            Console.WriteLine("under " + tap + ": " + (hits == null ? "nothing" : string.Join(", ", hits.Select(h => h.name))));
            DorsaVelManager.CallEvent(hits[0], tap);
            return 0;
        }
    }
}
