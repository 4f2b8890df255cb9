// The start program: does the Unity player's part. It builds the scene (Scene.cs), runs the engine
// stand-in's frame loop, prints the game's log (the engine's Debug writes to the console) and takes
// the player's touches as typed lines on standard input:
//   press <item>           taps the UI item (tk2dUIItem) of that GameObject, a touch down in one
//                          frame and up in the next; or the button of that text of an open alert
//   drag <item> <dx> <dy>  holds a touch on that UI item and moves it by dx, dy screen pixels over
//                          ten frames, then lifts it (a click only where it lifts over the item)
//   tap <x> <y>            touches the world at that position (down one frame, up the next)
//   hold <x> <y> <dx> <dy> touches the world at that position, moves the touch by dx, dy screen
//                          pixels over ten frames, then lifts it
//   type <text>            types the text (the rest of the line) into the open on-screen keyboard
//                          and closes it as done, then one frame passes
//   command <text>         types the text (the rest of the line) into the GUI text field that has
//                          the focus, the developer command line, in place of what it holds
//                          (Ctrl+A, then the text), and presses Return: key-down events in one
//                          frame's OnGUI
//   frames <n>             lets n frames pass (a bare number does the same)
//   items                  lists, numbered, the UI items that can be pressed now, by path
//   texts <object>         prints the texts (TextMesh Pro) that the GameObject of that path or
//                          name and its children show, each with its path
//   quit                   pauses the game, as a phone does with an app it closes, and ends the
//                          program; the end of the input does too
// An <item> is a GameObject's path (as GameObject.Find takes it), its name, or the number that
// the last `items` gave it; a GameObject that lies on a UI item (a button's decal) names that item. A UI item whose collider is switched off takes no touch. World positions
// are those of the main camera, whose unit is a screen pixel. An exception in the game's handlers
// is logged, and the next line runs.
// Options: --data <folder> the persistent data folder (default: PersistentData under the working
// directory), --fps <n> the frame rate of the loop (default 30), --command-line the developer
// command line shown at startup (DebugOptions_Base.ShowCommandLineAtStartup). As in a player, a frame lasts at
// least its frame time, so the game's clock keeps pace with the world's (the server's answers and
// the timeouts that wait for them).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using Stopwatch = System.Diagnostics.Stopwatch;

namespace Host
{
    public static class Program
    {
        private static float s_fDeltaTime = 1.0f / 30.0f;
        // A frame lasts at least its frame time; a test that runs the game in its own process
        // lets the frames pass at once.
        public static bool RealTime = true;
        private static readonly Stopwatch s_pClock = Stopwatch.StartNew();
        // The UI items as the last `items` numbered them.
        private static List<tk2dUIItem> s_lst_pListed;

        public static int Main(string[] args)
        {
            string strDataFolder = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
            for (int i = 0; i < args.Length - 1; ++i)
            {
                if (args[i] == "--data")
                {
                    strDataFolder = Path.GetFullPath(args[++i]);
                }
                else if (args[i] == "--fps")
                {
                    s_fDeltaTime = 1.0f / float.Parse(args[++i], CultureInfo.InvariantCulture);
                }
            }

            Directory.CreateDirectory(strDataFolder);
            Application.persistentDataPath = strDataFolder;
            Debug.Log("Resources: " + HostLoop.ResourcesRoot);
            Debug.Log("Persistent data: " + strDataFolder);

            bool bShowCommandLine = Array.IndexOf(args, "--command-line") >= 0;
            HostLoop.LoadScene("Main", () => Scene.Build(bShowCommandLine));

            string strLine;
            while ((strLine = Console.In.ReadLine()) != null && Type(strLine))
            {
            }
            // The end of the input quits as the quit line does.
            if (strLine == null)
                Type("quit");

            // The player's process ends with the game: threads the game left running end with it.
            HostLoop.Quit();
            Environment.Exit(0);
            return 0;
        }

        // Runs one typed line; false when it ends the program.
        public static bool Type(string strLine)
        {
            string[] ary_strWords = strLine.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (ary_strWords.Length == 0 || ary_strWords[0].StartsWith("#"))
                return true;
            if (ary_strWords[0] == "quit")
            {
                // As the Android player does when the app closes, the game is paused before it
                // quits.
                HostLoop.Pause(true);
                return false;
            }
            try
            {
                Run(ary_strWords, strLine.Trim());
            }
            catch (FormatException)
            {
                Console.WriteLine("> not a number in: " + strLine.Trim());
            }
            return true;
        }

        private static void Run(string[] ary_strWords, string strLine)
        {
            int iFrames;
            switch (ary_strWords[0])
            {
                case "press":
                    Press(strLine.Substring("press".Length).Trim());
                    break;
                case "drag":
                    if (ary_strWords.Length < 4)
                    {
                        Console.WriteLine("> drag needs an item and a screen offset: drag <item> <dx> <dy>");
                        break;
                    }
                    Drag(string.Join(" ", ary_strWords, 1, ary_strWords.Length - 3), new Vector2(Number(ary_strWords[ary_strWords.Length - 2]), Number(ary_strWords[ary_strWords.Length - 1])));
                    break;
                case "tap":
                    if (ary_strWords.Length < 3)
                    {
                        Console.WriteLine("> tap needs a world position: tap <x> <y>");
                        break;
                    }
                    Tap(new Vector3(Number(ary_strWords[1]), Number(ary_strWords[2]), 0.0f));
                    break;
                case "hold":
                    if (ary_strWords.Length < 5)
                    {
                        Console.WriteLine("> hold needs a world position and a screen offset: hold <x> <y> <dx> <dy>");
                        break;
                    }
                    Hold(new Vector3(Number(ary_strWords[1]), Number(ary_strWords[2]), 0.0f), new Vector2(Number(ary_strWords[3]), Number(ary_strWords[4])));
                    break;
                case "type":
                    // The rest of the line after "type " is the text, spaces and all.
                    string strText = strLine.Length > "type ".Length ? strLine.Substring("type ".Length) : string.Empty;
                    Console.WriteLine(TouchScreenKeyboard.Finish(strText) ? "> type " + strText : "> type: no keyboard is open");
                    Frames(1);
                    break;
                case "command":
                    string strCommand = strLine.Length > "command ".Length ? strLine.Substring("command ".Length) : string.Empty;
                    // The text goes in place of what the field holds: Ctrl+A selects it, and the
                    // first character types over it.
                    Event pFirst = Event.KeyDown(KeyCode.A, '\0', EventModifiers.Control);
                    foreach (char c in strCommand)
                        Event.KeyDown(KeyCode.None, c);
                    Event.KeyDown(KeyCode.Return);
                    Frames(1);
                    Console.WriteLine(pFirst.type == EventType.Used ? "> command " + strCommand : "> command: no text field has the focus (the command line shows with --command-line)");
                    break;
                case "frames":
                    Frames(ary_strWords.Length > 1 ? int.Parse(ary_strWords[1]) : 1);
                    break;
                case "items":
                    s_lst_pListed = Items();
                    for (int i = 0; i < s_lst_pListed.Count; ++i)
                        Console.WriteLine("> " + (i + 1) + " " + PathOf(s_lst_pListed[i].transform));
                    break;
                case "texts":
                    Texts(strLine.Substring("texts".Length).Trim());
                    break;
                default:
                    if (int.TryParse(ary_strWords[0], out iFrames))
                        Frames(iFrames);
                    else
                        Console.WriteLine("> unknown command: " + strLine + " (press, drag, tap, hold, type, command, frames, items, texts, quit)");
                    break;
            }
        }

        private static float Number(string strWord)
        {
            return float.Parse(strWord, CultureInfo.InvariantCulture);
        }

        // The UI items that a touch can reach now, as `items` numbers them from 1.
        private static List<tk2dUIItem> Items()
        {
            return new List<tk2dUIItem>(Array.FindAll(UnityEngine.Object.FindObjectsOfType<tk2dUIItem>(), tk2dUIManager.TakesTouch));
        }

        private static void Frames(int iCount)
        {
            for (int i = 0; i < iCount; ++i)
            {
                Input.BeginFrame();
                Step();
            }
        }

        private static void Step()
        {
            double dFrameEnd = s_pClock.Elapsed.TotalSeconds + s_fDeltaTime;
            HostLoop.Step(s_fDeltaTime);
            int iRestMilliseconds = (int)((dFrameEnd - s_pClock.Elapsed.TotalSeconds) * 1000.0);
            if (RealTime && iRestMilliseconds > 0)
                Thread.Sleep(iRestMilliseconds);
        }

        // A tap on the item found by name or path. The finger that presses it touches the screen
        // at the item's place, so the touch is in the Input too (down in the press's frame, up in
        // the next), where the world's views see it as in the player; the item's handlers decide
        // whether the world takes it.
        private static void Press(string strNameOrPath)
        {
            // An open alert of the device lies over the game: the press is on its button.
            if (Prime31.EtceteraAndroid.PressAlertButton(strNameOrPath))
            {
                Console.WriteLine("> press the alert's " + strNameOrPath);
                Frames(1);
                return;
            }
            tk2dUIItem pFound = Find(strNameOrPath);
            if (pFound == null)
                return;
            Vector2 vPosition = tk2dUIManager.ScreenPositionOf(pFound);
            bool bPressed = tk2dUIManager.Press(pFound, vPosition);
            Console.WriteLine("> press " + PathOf(pFound.transform) + (bPressed ? string.Empty : " (took no press)"));
            if (!bPressed)
            {
                Frames(1);
                return;
            }
            Finger(TouchPhase.Began, vPosition);
            Finger(TouchPhase.Ended, vPosition);
        }

        // A touch held on the item, moved by the screen offset in ten steps, one a frame, then lifted.
        private static void Drag(string strNameOrPath, Vector2 vOffset)
        {
            tk2dUIItem pFound = Find(strNameOrPath);
            if (pFound == null)
                return;
            Console.WriteLine("> drag " + PathOf(pFound.transform) + (tk2dUIManager.Down(pFound) ? string.Empty : " (took no touch)"));
            Frames(1);
            for (int iStep = 0; iStep < 10; ++iStep)
            {
                tk2dUIManager.Move(vOffset / 10.0f);
                Frames(1);
            }
            tk2dUIManager.Up();
            Frames(1);
        }

        // The item of that number in the last `items` list (before any, in the list it would
        // print now), or of the GameObject found by path (as GameObject.Find takes it), or else by
        // name anywhere in the scene.
        private static tk2dUIItem Find(string strNameOrPath)
        {
            tk2dUIItem pFound = null;
            int iNumber;
            if (int.TryParse(strNameOrPath, out iNumber))
            {
                List<tk2dUIItem> lst_pItems = s_lst_pListed ?? Items();
                if (iNumber >= 1 && iNumber <= lst_pItems.Count && lst_pItems[iNumber - 1] != null)
                    return lst_pItems[iNumber - 1];
                Console.WriteLine("> no UI item numbered " + iNumber);
                return null;
            }
            GameObject pGameObject = GameObject.Find(strNameOrPath);
            if (pGameObject != null)
                pFound = pGameObject.GetComponent<tk2dUIItem>() ?? pGameObject.GetComponentInChildren<tk2dUIItem>();
            // A decal or overlay that lies on a button: the touch lands on that button.
            for (Transform pLevel = pGameObject != null ? pGameObject.transform.parent : null; pFound == null && pLevel != null; pLevel = pLevel.parent)
                pFound = pLevel.GetComponent<tk2dUIItem>();
            if (pFound == null)
            {
                foreach (tk2dUIItem pItem in UnityEngine.Object.FindObjectsOfType<tk2dUIItem>())
                {
                    if (pItem.gameObject.name == strNameOrPath && tk2dUIManager.TakesTouch(pItem))
                    {
                        pFound = pItem;
                        break;
                    }
                }
            }
            if (pFound == null)
                Console.WriteLine("> no UI item named " + strNameOrPath);
            return pFound;
        }

        // The texts that the GameObject found by path (or name) and its active children show, as the
        // player reads them.
        private static void Texts(string strNameOrPath)
        {
            GameObject pGameObject = GameObject.Find(strNameOrPath);
            if (pGameObject == null)
            {
                Console.WriteLine("> no GameObject named " + strNameOrPath);
                return;
            }
            foreach (TMPro.TextMeshPro pText in pGameObject.GetComponentsInChildren<TMPro.TextMeshPro>())
                Console.WriteLine("> text " + PathOf(pText.transform) + ": " + pText.text);
        }

        // A touch at the screen point of a world position, through the main camera (the first
        // camera when none is tagged MainCamera): down in one frame, up in the next.
        private static void Tap(Vector3 vWorld)
        {
            Vector2 vPosition = ScreenPointOf(vWorld);
            Console.WriteLine("> tap " + vWorld.x + " " + vWorld.y + " at screen " + vPosition.x + " " + vPosition.y);
            Finger(TouchPhase.Began, vPosition);
            Finger(TouchPhase.Ended, vPosition);
        }

        // A touch held down at a world position, moved by the screen offset in ten steps, one a
        // frame, then lifted.
        private static void Hold(Vector3 vWorld, Vector2 vOffset)
        {
            Vector2 vPosition = ScreenPointOf(vWorld);
            Console.WriteLine("> hold " + vWorld.x + " " + vWorld.y + " at screen " + vPosition.x + " " + vPosition.y + " moved by " + vOffset.x + " " + vOffset.y);
            Finger(TouchPhase.Began, vPosition);
            for (int iStep = 0; iStep < 10; ++iStep)
            {
                vPosition += vOffset / 10.0f;
                Finger(TouchPhase.Moved, vPosition);
            }
            Finger(TouchPhase.Ended, vPosition);
        }

        private static Vector2 ScreenPointOf(Vector3 vWorld)
        {
            Camera pCamera = Camera.main;
            if (pCamera == null && Camera.allCamerasCount > 0)
                pCamera = Camera.allCameras[0];
            Vector3 vScreen = pCamera != null ? pCamera.WorldToScreenPoint(vWorld) : vWorld;
            return new Vector2(vScreen.x, vScreen.y);
        }

        // One frame in which the finger is at the screen position in the phase.
        private static void Finger(TouchPhase ePhase, Vector2 vPosition)
        {
            Input.BeginFrame();
            Input.SetMousePosition(new Vector3(vPosition.x, vPosition.y, 0.0f));
            Input.SetMouseButton(0, ePhase != TouchPhase.Ended);
            Input.AddTouch(new Touch { fingerId = 0, position = vPosition, rawPosition = vPosition, phase = ePhase, tapCount = 1 });
            Step();
        }

        private static string PathOf(Transform pTransform)
        {
            List<string> lst_strNames = new List<string>();
            for (Transform pLevel = pTransform; pLevel != null; pLevel = pLevel.parent)
                lst_strNames.Insert(0, pLevel.gameObject.name);
            return string.Join("/", lst_strNames);
        }
    }
}
