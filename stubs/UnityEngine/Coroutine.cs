// Stand-in for the engine's coroutine and yield instruction types (Unity is not on this machine)
using System.Collections;
using System.Threading.Tasks;
using StandIn;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // Resumes at the end of the frame, after OnGUI.
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// A running coroutine: its body and what it waits for.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal object waitFor;
        internal int yieldFrame;
        internal double resumeTime;
        internal int endOfFrame;
    }

    // The coroutine that yields it resumes once keepWaiting is false.
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    /// <summary>
    /// Work that ends on its own; the frame driver waits for it before the next frame.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal Task task;

        public bool isDone => task != null && task.IsCompleted;

        internal void Begin(Task t)
        {
            task = t;
            Engine.pendingTasks.Add(t);
        }
    }
}
