using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the star sound repeatTime times, one per rewarded star; the summary screens set
/// repeatTime and their reward event calls PlayRepeated.
/// </summary>
public class AudioController : MonoBehaviour
{
    public int repeatTime;
    public string clipName = "Star";
    public float interval = 0.1f;

    public void PlayRepeated()
    {
        StartCoroutine(PlayStarSounds(repeatTime));
    }

    IEnumerator PlayStarSounds(int count)
    {
        for (int i = 0; i < count; i++)
        {
            AudioManager.instance.PlaySFX(clipName);
            yield return new WaitForSeconds(interval);
        }
    }
}
