// Stand-in for the game's servers (its web service, the analytics collector, the crash-report endpoint, the cloud of player names, messages and leaderboards): a small HTTP program on 127.0.0.1 that keeps what it is sent in memory and answers from that.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Server
{
    /// <summary>
    /// Usage: Server PORT. Serves http://127.0.0.1:PORT/ (endpoints in ServerState) one request at
    /// a time until it is stopped; everything it was sent is lost when it stops.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length != 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: Server PORT");
                return 2;
            }
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Server listening on http://127.0.0.1:" + port);

            ServerState state = new ServerState();
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    string body;
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }
                    string reply;
                    context.Response.StatusCode = state.Handle(context.Request.HttpMethod, context.Request.Url.AbsolutePath, body, out reply);
                    context.Response.ContentType = "application/json";
                    byte[] bytes = Encoding.UTF8.GetBytes(reply);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
                catch (Exception e) when (e is HttpListenerException || e is IOException)
                {
                    // The game went away in the middle of its request (it quit); serve the next one.
                    Console.Error.WriteLine("Request dropped: " + e.Message);
                }
            }
        }
    }
}
