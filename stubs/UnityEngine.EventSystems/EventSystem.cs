// Stand-in for the engine's EventSystem (Unity is not on this machine)
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The scene's event system, which a pointer event is made for.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
    }
}
