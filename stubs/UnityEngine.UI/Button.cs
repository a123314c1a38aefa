// Stand-in for the engine's UI Button (Unity is not on this machine)
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }
}
