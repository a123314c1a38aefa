// Stand-in for the engine's PointerEventData (Unity is not on this machine)
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// A pointer (touch or mouse) event: the host makes one for each drag step or tap.
    /// </summary>
    public class PointerEventData
    {
        // Nothing here reads the event system.
        public PointerEventData(EventSystem eventSystem)
        {
        }

        // Screen position in pixels.
        public Vector2 position { get; set; }
    }
}
