// Stand-in for the engine's UI Graphic, the base of Image and the texts (Unity is not on this machine)
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Something drawn on the UI. Nothing is drawn: it keeps its colour, whose alpha
    /// CrossFadeAlpha fades in Update.
    /// </summary>
    public abstract class Graphic : UIBehaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);

        // The fade in progress: alpha at its start, target alpha, length and time so far.
        float fadeFrom;
        float fadeTo;
        float fadeDuration;
        float fadeTime;
        bool fading;

        public RectTransform rectTransform => transform as RectTransform;

        // The stand-in has no time scale, so ignoreTimeScale changes nothing.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            fadeFrom = color.a;
            fadeTo = alpha;
            fadeDuration = duration;
            fadeTime = 0f;
            fading = duration > 0f;
            if (!fading)
            {
                color.a = alpha;
            }
        }

        void Update()
        {
            if (!fading)
            {
                return;
            }
            fadeTime += Time.deltaTime;
            color.a = Mathf.Lerp(fadeFrom, fadeTo, fadeTime / fadeDuration);
            fading = fadeTime < fadeDuration;
        }
    }
}
