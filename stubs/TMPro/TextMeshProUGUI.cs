// Stand-in for TextMesh Pro's UI text, TextMeshProUGUI (the package is not on this machine)
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        public string text = "";
    }
}
