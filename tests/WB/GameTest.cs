using System;
using System.IO;
using System.Reflection;
using RALREVAN;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests.WB
{
    /// <summary>
    /// A test of the whole game brought up in this process by the start program's scene (offline,
    /// in a save folder of its own) from the shipped data; the game's log goes with the test's output.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        private const float c_fFrame = 1.0f / 30.0f;

        private readonly TextWriter m_pConsole = Console.Out;
        protected readonly StringWriter m_pLog = new StringWriter();
        private readonly ITestOutputHelper m_pOutput;
        protected readonly string m_strFolder;
        // Whether the typed lines' frames last their time, as the program's do (the dice play
        // back in real time); else they pass at once.
        protected bool m_bRealTime;
        // Whether the developer command line shows from the start (the program's --command-line).
        protected bool m_bCommandLine;

        static GameTest()
        {
            // Each start against a server leaves its connection's read waiting on a worker thread
            // until the process ends, as the program's does; the later starts of this process get
            // worker threads for their requests at once, and not only as the pool grows.
            System.Threading.ThreadPool.GetMinThreads(out int iWorkers, out int iPorts);
            System.Threading.ThreadPool.SetMinThreads(Math.Max(iWorkers, 64), iPorts);
        }

        protected GameTest(ITestOutputHelper pOutput)
        {
            m_pOutput = pOutput;
            m_strFolder = Path.Combine(Path.GetTempPath(), GetType().Name + "_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_strFolder);
            Console.SetOut(m_pLog);
        }

        public void Dispose()
        {
            Console.SetOut(m_pConsole);
            m_pOutput.WriteLine(m_pLog.ToString());
            HostLoop.ClearScene();
            Directory.Delete(m_strFolder, true);
        }

        // The start program's scene, offline or against the server stand-in listening on
        // iServerPort, until the world stands and the splash waits for the player's tap.
        protected void StartGame(int iServerPort = 0)
        {
            Application.persistentDataPath = m_strFolder;
            RALREVAN.WB.GameLogic pPrevious = RALREVAN.WB.GameLogic.Get;
            // Each start of the program is a process of its own: the HUD's static cache of text
            // widths starts empty.
            ClearStatic(typeof(Game.HUD), "s_dct_iNumDigitsOrCommas_to_iTextWidth");
            HostLoop.LoadScene("Main", () =>
            {
                Host.Scene.Build(m_bCommandLine);
                // The developer switches: no server unless a port is given, and the loading batch
                // on the main thread, so that every start loads in the same order.
                RALREVAN.DebugOptions pDebugOptions = GameObject.Find("Engine").GetComponent<Game.AppFlow>().DebugOptions_Base.GetComponent<RALREVAN.DebugOptions>();
                pDebugOptions.OfflineMode = iServerPort == 0;
                pDebugOptions.DisableMultithreadedLoading = true;
            });
            // The game's components are made anew by the scene's start; the previous start's stay
            // reachable until then.
            for (int i = 0; i < 1800 && (RALREVAN.WB.GameLogic.Get == pPrevious || !RALREVAN.WB.GameLogic.Get.IsSceneStartupComplete()); ++i)
            {
                // The shipped tuning names the server's port: as the program tests' copy of the
                // tuning does, the loaded tuning names the stand-in's before the game connects.
                if (iServerPort != 0 && RALREVAN.JSONData.Get != null && RALREVAN.JSONData.Get.Tuning_Base != null)
                    RALREVAN.JSONData.Get.Tuning_Base.ServerURLs.ApiPort = (ushort)iServerPort;
                // Online, the frames last their time, as the program's do: the server answers
                // from its own thread in its own time, and the game's timeouts that wait for it
                // run on the game's clock.
                if (iServerPort == 0)
                {
                    Frames(1);
                }
                else
                {
                    Host.Program.RealTime = true;
                    Host.Program.Type("frames 1");
                }
            }
            Assert.True(RALREVAN.WB.GameLogic.Get.IsSceneStartupComplete(), "The world did not stand after 1800 frames");
            Frames(30);
        }

        private static void ClearStatic(Type pType, string strField)
        {
            ((System.Collections.IDictionary)pType.GetField(strField, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        }

        // The player's typed lines, run by the start program's own reader as it runs them from
        // standard input (the frames pass at once); returns what the program and the game printed
        // meanwhile.
        protected string Type(params string[] ary_strLines)
        {
            int iStart = m_pLog.GetStringBuilder().Length;
            Host.Program.RealTime = m_bRealTime;
            foreach (string strLine in ary_strLines)
                Host.Program.Type(strLine);
            return m_pLog.GetStringBuilder().ToString(iStart, m_pLog.GetStringBuilder().Length - iStart);
        }

        // The game's clock moved on by that many seconds, as its debug time offset does, and ten
        // frames.
        protected void Wait(int iSeconds)
        {
            RALREVAN.TimeManager.Get.AdvanceDebugTimeOffset(iSeconds);
            Type("frames 10");
        }

        // Frames pass, ten at a time (900 at most, or iFrames), until the condition holds: a step
        // that waits on another thread (the server's answers) waits for the state, not for a count
        // of frames.
        protected void WaitFor(Func<bool> pCondition, int iFrames = 900)
        {
            for (int i = 0; i < iFrames / 10 && !pCondition(); ++i)
                Type("frames 10");
            Assert.True(pCondition(), "The game did not reach the state in " + iFrames + " frames");
        }

        // A new player's start past the splash until it has finished (until the intro has played a
        // touch blocker lies over the town), and the tutorial skipped (once the start has finished,
        // it waits for a tap on a touch interceptor of its own over the town).
        protected void StartPastTheTutorial()
        {
            Type(CityJobsTests.NewPlayer);
            WaitFor(() => GameObject.Find("Director User Input Waiting") != null);
            Type(CityJobsTests.SkipTutorial);
        }

        // What the game and the server printed since that length of the log.
        protected string LogSince(int iStart)
        {
            return m_pLog.GetStringBuilder().ToString(iStart, m_pLog.GetStringBuilder().Length - iStart);
        }

        // Seconds pass on the game's clock.
        protected void Later(int iSeconds)
        {
            Type("command time mark", "command time set 00:00:" + iSeconds, "frames 30");
        }

        // Frames pass (900 at most) until no other car or person that takes a tap is within the
        // reach of a tap on this car or person (or grid location), so that the player's tap
        // reaches it alone.
        // A tap on a person's own test point takes that person before any other person standing
        // elsewhere (the nearest wins), so only the cars are waited on for a person on the move
        // (bPersonsToo false); a person that stands still may share its very spot with another
        // (jail's visitor stops on a park's points), and then the tap takes the one the town lists
        // first.
        protected void WaitUntilAlone(object pMover, bool bPersonsToo = true)
        {
            for (int i = 0; i < 900 && !IsAlone(pMover, bPersonsToo); ++i)
                Type("frames 1");
            Assert.True(IsAlone(pMover, bPersonsToo), "Another car or person stays within a tap's reach: " + string.Join(", ", RALREVAN.WB.PersonManager.Get.AllPersons.ConvertAll(pPerson => pPerson.Spec.UniquePersonID + " " + pPerson.GridLocation)) + "; " + string.Join(", ", RALREVAN.WB.CarManager.Get.AllCars.ConvertAll(pCar => pCar.Spec.UniqueCarID + " " + pCar.CurrentLocation)));
        }

        // A tap takes a clickable car within two cells of it each way, and a person that takes
        // taps (an interactive person, an NPC or jail's visitor) whose test point lies within half
        // a cell of it each way; half a cell more for their moves.
        private static readonly System.Collections.Generic.List<int> s_lst_iTappedPersonTypes = new System.Collections.Generic.List<int> { (int)Game.PersonType.Interactive, (int)Game.PersonType.NPCPerson, (int)Game.PersonType.JailbirdJake };

        protected static bool IsAlone(object pMover, bool bPersonsToo)
        {
            Vector2 vAt = pMover is Vector2 ? (Vector2)pMover : pMover is RALREVAN.WB.Car ? ((RALREVAN.WB.Car)pMover).CurrentLocation : TestPoint((RALREVAN.WB.Person)pMover);
            Func<Vector2, float, bool> pNear = (vOther, fReach) => Mathf.Abs(vOther.x - vAt.x) < fReach && Mathf.Abs(vOther.y - vAt.y) < fReach;
            return !RALREVAN.WB.CarManager.Get.AllCars.Exists(pCar => pCar != pMover && pCar.Spec.Clickable && pNear(pCar.CurrentLocation, 2.5f)) &&
                   (!bPersonsToo || !RALREVAN.WB.PersonManager.Get.AllPersons.Exists(pPerson => pPerson != pMover && s_lst_iTappedPersonTypes.Contains(pPerson.PersonIdentity.PersonTypeId) &&
                                                                    pNear(TestPoint(pPerson), 1.0f)));
        }

        // The typed tap on the screen point where the town shows this grid location.
        protected static string TapAt(Vector2 vGridLocation)
        {
            Vector2 vView = RALREVAN.WB2D.WorldView.Get.GetScreenPositionFromGridLocation(vGridLocation);
            Vector2 vPixels = RALREVAN.TK2D.TouchableViewTouchLocationConverter.Get.UnconvertSimulatedTouchPosition(vView);
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0} {1}", vPixels.x, Screen.height - vPixels.y);
        }

        // Where a tap takes a person: its place moved by half its size right and its size up.
        protected static Vector2 TestPoint(RALREVAN.WB.Person pPerson)
        {
            return pPerson.GridLocation + new Vector2(0.5f, 1.0f) * pPerson.Spec.CullingGridSize;
        }

        protected static void Frames(int iCount)
        {
            for (int i = 0; i < iCount; ++i)
                HostLoop.Step(c_fFrame);
        }
    }
}
