// Stand-in for the engine's UIBehaviour, the base of the UI components (Unity is not on this machine)
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        // Active in the hierarchy and enabled.
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}
