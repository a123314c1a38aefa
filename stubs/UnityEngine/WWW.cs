// Stand-in for the engine's WWW (Unity is not on this machine)
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    /// <summary>
    /// Fetches a url at once: http(s) with HttpClient, file:// or a plain path from disk.
    /// A coroutine that yields it resumes once it is done.
    /// </summary>
    public class WWW : CustomYieldInstruction
    {
        readonly Task fetch;
        byte[] result = new byte[0];

        public WWW(string url)
        {
            this.url = url;
            fetch = Fetch();
            // Registered as pending, so the fetch ends before the next frame.
            new AsyncOperation().Begin(fetch);
        }

        public string url { get; }
        public bool isDone => fetch.IsCompleted;
        public override bool keepWaiting => !fetch.IsCompleted;

        // Empty until done, and on failure.
        public byte[] bytes => isDone ? result : new byte[0];

        async Task Fetch()
        {
            try
            {
                if (url.StartsWith("http://") || url.StartsWith("https://"))
                {
                    using (HttpResponseMessage response = await UnityWebRequest.client.GetAsync(url))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            result = await response.Content.ReadAsByteArrayAsync();
                        }
                    }
                }
                else
                {
                    string path = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
                    result = await File.ReadAllBytesAsync(path);
                }
            }
            catch (Exception)
            {
                // A failed fetch leaves the bytes empty.
            }
        }
    }
}
