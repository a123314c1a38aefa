// Stand-in for the engine's UI GridLayoutGroup (Unity is not on this machine)
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Lays its children out in a grid when drawn; here only the parent the skin buttons go under.
    /// </summary>
    public class GridLayoutGroup : UIBehaviour
    {
    }
}
