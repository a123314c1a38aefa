// Stand-in for the engine's UnityWebRequestAsyncOperation (Unity is not on this machine)
namespace UnityEngine.Networking
{
    // Yielded by a coroutine, it resumes it once the request is done.
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }
}
