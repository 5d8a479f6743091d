// Stand-in for Unity's UnityEngine.WWW: a real HTTP GET in the background.
using System;
using System.Net.Http;

namespace UnityEngine
{
    /// <summary>
    /// Runs the GET on a pool thread at construction, and isDone turns true only after bytes and
    /// error are set.
    /// </summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        volatile bool done;
        public bool isDone => done;
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);

        public WWW(string url)
        {
            System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage r = await client.GetAsync(url);
                    bytes = await r.Content.ReadAsByteArrayAsync();
                    if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
                catch (Exception e) { error = e.GetBaseException().Message; }
                done = true;
            });
        }
    }
}
