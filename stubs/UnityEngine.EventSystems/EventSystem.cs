// Stand-in for the engine's EventSystem (Unity is not on this machine)
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The scene's event system: the last one enabled is current; null when the scene has none.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        void OnEnable()
        {
            current = this;
        }

        void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }
}
