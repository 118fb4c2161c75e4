// Stand-in for the Unity player: starts the game (or the simulator) from its scene built in code and runs its frames.
using System;
using System.Diagnostics;
using System.Globalization;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        private const double FrameSeconds = 1.0 / 60.0;

        // Typed commands wait for the game to come up (as taps wait for the screen), but not for longer than this.
        private const double BootTimeoutSeconds = 120.0;

        private const string Usage =
            "usage: Player game                          (commands on standard input: list [object], tap <object> <Method> [args...], wait <seconds>, pause, resume, quit)\n" +
            "       Player simulator [outputFolder] [seed] (reports in <outputFolder>/SimulationRun_<date>; default folder: the current one, seed 0, negative: from the clock)\n" +
            "saves go to UNITY_PERSISTENT_DATA_PATH (default <checkout>/.player/persistent); the data is read from UNITY_DATA_PATH (default <checkout>/src/Assets)";

        public static int Main(string[] args)
        {
            string mode = args.Length > 0 ? args[0] : null;
            if (mode == "game" && args.Length == 1)
            {
                return RunGame();
            }
            if (mode == "simulator" && args.Length <= 3)
            {
                int seed = 0;
                if (args.Length == 3 && !int.TryParse(args[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out seed))
                {
                    Console.Error.WriteLine("seed must be a whole number: " + args[2]);
                    return 2;
                }
                return RunSimulator(args.Length > 1 ? args[1] : null, seed);
            }
            Console.Error.WriteLine(Usage);
            return 2;
        }

        // The game at its own pace (about 60 frames a second), the commands run between frames; the end of the input quits.
        private static int RunGame()
        {
            Scenes.BuildGameScene();

            CommandConsole console = new CommandConsole(Console.In, Console.Out);
            console.StartReading();

            Stopwatch clock = Stopwatch.StartNew();
            bool ready = false;
            while (!EngineLoop.quitRequested)
            {
                if (!ready)
                {
                    ready = IsGameUp();
                    if (!ready && clock.Elapsed.TotalSeconds > BootTimeoutSeconds)
                    {
                        Console.Out.WriteLine("Player: the game has not come up after " + BootTimeoutSeconds + " s; the commands run anyway");
                        ready = true;
                    }
                }

                string command;
                if (ready && console.TryTake(out command))
                {
                    if (!console.Execute(command))
                    {
                        break;
                    }
                    continue;
                }
                if (ready && console.isFinished)
                {
                    EngineLoop.SendApplicationQuit();
                    break;
                }
                EngineLoop.RunFor(FrameSeconds);
            }
            Console.Out.Flush();
            return 0;
        }

        // The simulator as fast as frames go, until it quits by itself when its runs are done.
        private static int RunSimulator(string outputFolder, int seed)
        {
            Scenes.BuildSimulatorScene(outputFolder, seed);
            while (!EngineLoop.quitRequested)
            {
                EngineLoop.Step();
            }
            Console.Out.Flush();
            return 0;
        }

        private static bool IsGameUp()
        {
            return BaseGameController.instance != null && BaseGameController.instance.isInitialized;
        }
    }
}
