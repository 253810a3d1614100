using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// Does Unity's part: registers the scenes, loads LoadingScreen, runs a few frames, then
    /// reads one command a line from standard input (so a file of commands can be piped in) until
    /// the input ends or the app quits.
    /// Arguments: --data &lt;folder&gt; (the saved game and settings; default ./save) and
    /// --server &lt;url&gt; (base URL of the server stand-in).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = "save";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--data":
                        data = args[i + 1];
                        break;
                    case "--server":
                        CIGGameConstants.ServerUrl = args[i + 1].TrimEnd('/');
                        break;
                    default:
                        Console.Error.WriteLine("usage: Host [--data <folder>] [--server <url>]");
                        return 2;
                }
            }
            Directory.CreateDirectory(data);
            Engine.DataPath = Path.GetFullPath(data);
            Application.logMessageReceived += (text, stackTrace, type) =>
            {
                if (type == LogType.Exception)
                {
                    Console.Error.WriteLine("           " + Commands.Where(stackTrace).Trim());
                }
            };

            Scenes.Register();
            SceneManager.LoadScene(Scenes.LoadingScreen);
            for (int i = 0; i < 3; i++)
            {
                Engine.Frame();
            }
            Console.WriteLine("Commands: " + Commands.Help);

            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                Console.WriteLine("> " + line.Trim());
                string output = Commands.Execute(line);
                if (output.Length > 0)
                {
                    Console.WriteLine(output);
                }
            }
            if (Engine.QuitRequested)
            {
                Console.WriteLine("(the game has quit)");
            }
            else
            {
                Engine.Quit();
            }
            return 0;
        }
    }
}
