// Stand-in for UnityEngine.WWW (Unity engine): a real HTTP request (HttpClient) that a coroutine waits for over frames.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// One HTTP request, started when constructed: a GET, or a POST when there is a body. Yielding
    /// it waits until the answer is in, at the earliest the frame after the request was made; each
    /// frame's check waits up to a second of real time for it, so the simulated clock does not run
    /// ahead of the server. Only this machine (127.0.0.1,
    /// localhost) is reached; any other host ends at once with an error.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private readonly Task<Answer> _answer;
        private readonly int _startFrame = Time.frameCount;

        public WWW(string url)
            : this(url, null, null)
        {
        }

        public WWW(string url, WWWForm form)
            : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            _answer = Send(url, postData, headers, _cancel.Token);
        }

        public override bool keepWaiting
        {
            get { return Time.frameCount == _startFrame || !_answer.Wait(TimeSpan.FromSeconds(1)); }
        }

        /// <summary>Null on success; otherwise "404 Not Found" or the failure's message.</summary>
        public string error
        {
            get { return Finished().Error; }
        }

        /// <summary>The body as UTF-8 text (also when the status was an error).</summary>
        public string text
        {
            get { return Encoding.UTF8.GetString(Finished().Body); }
        }

        /// <summary>Aborts the request if it is still running.</summary>
        public void Dispose()
        {
            _cancel.Cancel();
        }

        private Answer Finished()
        {
            // Read before the request is done, the answer is waited for here rather than faked.
            return _answer.GetAwaiter().GetResult();
        }

        private static async Task<Answer> Send(string url, byte[] postData, Dictionary<string, string> headers, CancellationToken cancel)
        {
            try
            {
                Uri uri = new Uri(url);
                if (!uri.IsLoopback)
                {
                    return new Answer(null, "WWW stand-in: only this machine is reached, not " + uri.Host);
                }
                HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                }
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                        {
                            request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                }
                using (HttpResponseMessage response = await Client.SendAsync(request, cancel).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync(cancel).ConfigureAwait(false);
                    string error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
                    return new Answer(body, error);
                }
            }
            catch (Exception e)
            {
                return new Answer(null, e.Message);
            }
        }

        private sealed class Answer
        {
            public Answer(byte[] body, string error)
            {
                Body = body ?? Array.Empty<byte>();
                Error = error;
            }

            public byte[] Body { get; }

            public string Error { get; }
        }
    }
}
