using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sound effects by clip name on one AudioSource.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;

    public List<AudioClip> sfxClips = new List<AudioClip>();
    public AudioSource sfxSource;

    private void Awake()
    {
        instance = this;
    }

    public void PlaySFX(string clipName)
    {
        for (int i = 0; i < sfxClips.Count; i++)
        {
            if (sfxClips[i].name == clipName)
            {
                sfxSource.PlayOneShot(sfxClips[i]);
                return;
            }
        }
        Debug.Log("No clip named " + clipName);
    }
}
