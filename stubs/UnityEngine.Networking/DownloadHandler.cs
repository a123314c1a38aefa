// Stand-in for the engine's DownloadHandler (Unity is not on this machine)
namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        // The answer's body, once the request is done.
        public string text { get; internal set; }
    }
}
