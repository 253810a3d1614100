using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace Game.Tests
{
    /// <summary>
    /// Runs the host program as a player runs it: one process a start, one command a line on its
    /// input, against the server stand-in that this test run starts once on a free local port.
    /// </summary>
    sealed class HostSession : IDisposable
    {
        public static readonly string ServerUrl = StartServer();

        public readonly string Data;
        readonly Process process;
        readonly StringBuilder all = new StringBuilder();

        public HostSession(string data = null)
        {
            Data = data ?? NewFolder();
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            foreach (var arg in new[] { "exec", Path.Combine(AppContext.BaseDirectory, "Host.dll"), "--data", Data, "--server", ServerUrl })
            {
                start.ArgumentList.Add(arg);
            }
            process = Process.Start(start);
            process.ErrorDataReceived += (sender, e) => { };
            process.BeginErrorReadLine();
        }

        /// <summary>Runs the commands and returns what they printed; after quit, all that is left.</summary>
        public string Do(params string[] commands)
        {
            var output = new StringBuilder();
            foreach (var command in commands)
            {
                process.StandardInput.WriteLine(command);
            }
            process.StandardInput.WriteLine("wait 0");
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null && line != "> wait 0")
            {
                output.AppendLine(line);
            }
            all.Append(output);
            return output.ToString();
        }

        /// <summary>Starts the game and plays into the island, as the README's example does.</summary>
        public string Play()
        {
            return Do("wait 3", "tap CIGLoadingScreen.OnPlayClick", "wait 5", "look");
        }

        public bool Exited
        {
            get { return process.WaitForExit(30000); }
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.StandardInput.Close();
                process.WaitForExit(30000);
            }
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>The saved root of one storage lifecycle ("Game", "Player", "Forever"), in its typed form.</summary>
        public static JsonElement Saved(string data, string lifecycle)
        {
            return JsonDocument.Parse(File.ReadAllText(Path.Combine(data, "Storage" + lifecycle + ".json"))).RootElement.GetProperty("v");
        }

        public static string Get(string path)
        {
            using (var client = new HttpClient())
            {
                return client.GetStringAsync(ServerUrl + path).Result;
            }
        }

        /// <summary>Sets something on the server stand-in, as its operator would (a url-encoded form).</summary>
        public static string Post(string path, string form)
        {
            using (var client = new HttpClient())
            {
                var content = new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded");
                return client.PostAsync(ServerUrl + path, content).Result.Content.ReadAsStringAsync().Result;
            }
        }

        static string StartServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            new Thread(() => Server.Program.Main(new[] { port.ToString() })) { IsBackground = true }.Start();
            string url = "http://127.0.0.1:" + port;
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (var client = new HttpClient())
                    {
                        client.GetStringAsync(url + "/analytics").Wait();
                    }
                    break;
                }
                catch (AggregateException)
                {
                    Thread.Sleep(50);
                }
            }
            return url;
        }
    }
}
