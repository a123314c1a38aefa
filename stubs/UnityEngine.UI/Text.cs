// Stand-in for the engine's UI Text (Unity is not on this machine)
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        public string text = "";
    }
}
