// Stand-in for the engine's UI Image (Unity is not on this machine)
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public Sprite sprite;

        [SerializeField]
        float fill = 1f;

        // The filled part, 0 to 1.
        public float fillAmount
        {
            get { return fill; }
            set { fill = Mathf.Clamp01(value); }
        }
    }
}
