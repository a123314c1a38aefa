// Stand-in for the engine's UI Toggle (Unity is not on this machine)
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        [SerializeField]
        bool on;

        // Setting a new value raises onValueChanged with it.
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value)
                {
                    return;
                }
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
