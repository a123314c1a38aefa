// Stand-in for the engine's UI InputField (Unity is not on this machine)
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        // What has been typed.
        public string text = "";
    }
}
