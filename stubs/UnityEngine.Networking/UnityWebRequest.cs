// Stand-in for the engine's UnityWebRequest (Unity is not on this machine)
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// A real HTTP GET made with HttpClient. A failed connection (refused, unknown host, timeout)
    /// is a network error; any answer, whatever its status, is downloaded.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        internal static readonly HttpClient client = new HttpClient();

        readonly CancellationTokenSource abort = new CancellationTokenSource();
        Task running;

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public bool isNetworkError { get; private set; }
        public string error { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest { url = uri };
        }

        // Percent-encodes a string for use as a query value.
        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s);
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation();
            running = Fetch();
            operation.Begin(running);
            return operation;
        }

        async Task Fetch()
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(url, abort.Token))
                {
                    downloadHandler.text = await response.Content.ReadAsStringAsync(abort.Token);
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }

        // Aborts the request if it is still running.
        public void Dispose()
        {
            if (running != null && !running.IsCompleted)
            {
                abort.Cancel();
            }
        }
    }
}
