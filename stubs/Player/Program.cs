// Stand-in for the Unity player: starts the game (or the simulator) from its scene built in code and runs its frames.
using System;
using System.Diagnostics;
using System.Globalization;
using Services;
using SoltaVex.Services.Mentor;
using UnityEngine;
using UnityEngine.Networking;

namespace Player
{
    public static class Program
    {
        private const double FrameSeconds = 1.0 / 60.0;

        // The simulator's fixed frame time: a power of two, so that the clock's float readings are exact and the time
        // between two readings does not depend on how many frames the boot took.
        private const double SimulatorFrameSeconds = 1.0 / 64.0;

        // Typed commands wait for the game to come up (as taps wait for the screen), but not for longer than this.
        private const double BootTimeoutSeconds = 120.0;

        // The hosts the game sends to besides the backend's root: Mentor (staging and production) and the connection check.
        private static readonly string[] ServerHosts = { "mentor-stage.example", "mentor.example", "google.com" };

        private const string Usage =
            "usage: Player game [--server [port]]        (commands on standard input: list [object], tap <object> <Method> [args...], key <KeyCode>, wait <seconds>, pause, resume, quit)\n" +
            "                                            --server: the loopback backend and Mentor server runs with the game (default port 8640, 0: a free one)\n" +
            "       Player simulator [outputFolder] [seed] [days] (reports in <outputFolder>/SimulationRun_<date>; default folder: the current one, seed 0, negative: from the clock; days: a run's length, the simulator's own setting when left out)\n" +
            "saves go to UNITY_PERSISTENT_DATA_PATH (default <checkout>/.player/persistent); the data is read from UNITY_DATA_PATH (default <checkout>/src/Assets)";

        public static int Main(string[] args)
        {
            string mode = args.Length > 0 ? args[0] : null;
            if (mode == "game" && (args.Length == 1 || (args[1] == "--server" && args.Length <= 3)))
            {
                int port = -1;
                if (args.Length > 1)
                {
                    port = BackendServer.DefaultPort;
                    if (args.Length == 3 && (!int.TryParse(args[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out port) || port < 0 || port > 65535))
                    {
                        Console.Error.WriteLine("port must be a number from 0 to 65535: " + args[2]);
                        return 2;
                    }
                }
                return RunGame(port);
            }
            if (mode == "simulator" && args.Length <= 4)
            {
                int seed = 0;
                if (args.Length >= 3 && !int.TryParse(args[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out seed))
                {
                    Console.Error.WriteLine("seed must be a whole number: " + args[2]);
                    return 2;
                }
                float days = 0f;
                if (args.Length == 4 && (!float.TryParse(args[3], NumberStyles.Float, CultureInfo.InvariantCulture, out days) || days <= 0f))
                {
                    Console.Error.WriteLine("days must be a number above 0: " + args[3]);
                    return 2;
                }
                return RunSimulator(args.Length > 1 ? args[1] : null, seed, days);
            }
            Console.Error.WriteLine(Usage);
            return 2;
        }

        // The game at its own pace (about 60 frames a second), the commands run between frames; the end of the input quits.
        // With a server port (not negative) the loopback backend and Mentor server runs with it.
        private static int RunGame(int serverPort)
        {
            BackendServer server = serverPort >= 0 ? StartServer(serverPort) : null;

            Scenes.BuildGameScene();

            if (server != null)
            {
                MentorConfig mentorConfig = BaseGameController.instance.buildSettings.GetConfig();
                server.AddMentorApp(mentorConfig.appId, mentorConfig.appSecret);
            }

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
                    break;
                }
                EngineLoop.RunFor(FrameSeconds);
            }
            // However the game ends (quit typed, the input's end, or Application.Quit), OnApplicationQuit goes out once.
            EngineLoop.SendApplicationQuit();
            Console.Out.Flush();
            if (server != null)
            {
                server.Stop();
            }
            return 0;
        }

        // Starts the loopback server and points the game's hosts at it: the backend's root (BACKEND_ROOT_URI), the Mentor
        // hosts and the connection check's host (NetworkHostMap, as UNITY_HOST_MAP does).
        private static BackendServer StartServer(int port)
        {
            BackendServer server = BackendServer.Start(port);
            Environment.SetEnvironmentVariable(BackendServiceCallConfiguration.ROOT_URI_VARIABLE, server.rootUri.ToString());
            foreach (string host in ServerHosts)
            {
                NetworkHostMap.Map(host, server.rootUri.Authority);
            }
            Console.Out.WriteLine("Player: the backend and Mentor server listens at " + server.rootUri);
            return server;
        }

        // The simulator as fast as frames go, each frame a fixed frame time long (so that a seed repeats its run), until it
        // quits by itself when its runs are done.
        private static int RunSimulator(string outputFolder, int seed, float days)
        {
            EngineLoop.fixedFrameTime = SimulatorFrameSeconds;
            Scenes.BuildSimulatorScene(outputFolder, seed, days);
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
