// Stand-in for Steamworks.NET's SteamHTTP (written from the game's calls): requests go out through HttpClient to the URL they
// name; the body and the HTTPRequestCompleted_t result come through SteamAPI.RunCallbacks when done.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Steamworks
{
    public static class SteamHTTP
    {
        class Request
        {
            public EHTTPMethod method;
            public string url;
            public List<KeyValuePair<string, string>> args = new List<KeyValuePair<string, string>>();
            public byte[] body;
        }

        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        static readonly Dictionary<uint, Request> requests = new Dictionary<uint, Request>();
        static uint last;

        public static HTTPRequestHandle CreateHTTPRequest(EHTTPMethod method, string url)
        {
            requests[++last] = new Request { method = method, url = url };
            return new HTTPRequestHandle { m_HTTPRequestHandle = last };
        }

        public static bool SetHTTPRequestGetOrPostParameter(HTTPRequestHandle h, string name, string value)
        {
            if (!requests.TryGetValue(h.m_HTTPRequestHandle, out Request r)) return false;
            r.args.Add(new KeyValuePair<string, string>(name, value ?? ""));
            return true;
        }

        public static bool SendHTTPRequestAndStreamResponse(HTTPRequestHandle h, out SteamAPICall_t call)
        {
            call = SteamAPI.NewCall();
            if (!requests.TryGetValue(h.m_HTTPRequestHandle, out Request r)) return false;
            SteamAPICall_t c = call;
            Task.Run(async () =>
            {
                HTTPRequestCompleted_t done = new HTTPRequestCompleted_t();
                try
                {
                    HttpResponseMessage res = r.method == EHTTPMethod.k_EHTTPMethodGET
                        ? await client.GetAsync(r.url + "?" + string.Join("&", r.args.Select(a => Uri.EscapeDataString(a.Key) + "=" + Uri.EscapeDataString(a.Value))))
                        : await client.PostAsync(r.url, new FormUrlEncodedContent(r.args));
                    r.body = await res.Content.ReadAsByteArrayAsync();
                    done.m_bRequestSuccessful = true;
                    // The whole body comes as one chunk at offset 0 here, where Steam may stream
                    // it in several HTTPRequestDataReceived_t pieces.
                    SteamAPI.Post(new HTTPRequestDataReceived_t { m_cBytesReceived = (uint)r.body.Length });
                }
                catch (Exception) { }
                SteamAPI.Complete(c, done, false);
            });
            return true;
        }

        public static bool GetHTTPStreamingResponseBodyData(HTTPRequestHandle h, uint offset, byte[] buffer, uint size)
        {
            // Body bytes can be read only once the whole response has arrived, unlike Steam, which
            // lets each streamed chunk be read as it comes.
            if (!requests.TryGetValue(h.m_HTTPRequestHandle, out Request r) || r.body == null || offset + size > r.body.Length) return false;
            Array.Copy(r.body, offset, buffer, 0, size);
            return true;
        }
    }
}
