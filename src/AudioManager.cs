using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class AudioManager : MonoBehaviour
{
    public AudioSource audioSource;
    private Dictionary<string, AudioClip> audioClipsWithName = new Dictionary<string, AudioClip>();

    private void getAudioClips()
    {
        //Note: Get all the audio resources in the Resource / Audio directory or its subdirectory. 
        //Convert it into a dictionary format by key, facilitate the use of the following code to get
        Object[] audioObjs = Resources.LoadAll("Audio");

        // The foreach casts every loaded object to AudioClip, so a non-clip asset under
        // Resources/Audio throws an invalid cast here.
        foreach (AudioClip loadedClip in audioObjs)
        {
            string clipName = loadedClip.name.ToLower().Trim();//object name to lower case and strip leading and trailing whitespace
            // Names are lowercased and trimmed before use as keys; the first clip wins when two
            // names collide after that, and later ones are skipped.
            if (!audioClipsWithName.ContainsKey(clipName))
            {
                audioClipsWithName.Add(clipName, loadedClip);
            }
        }
    }

    /// <summary>
    /// Set the playlist.
    /// </summary>
    /// <param name="value">digital signed string</param>
    private IEnumerator setPlayList(string value)
    {
        //Judging audiosource we mounted whether to throw an exception if empty
        if (audioSource == null) throw new System.Exception("Audio Source is null, please check your code.");

        if (audioClipsWithName.Count == 0)
        {
            //volume lazy loading, so that when the audio data error, can be replayed, does not affect other normal audio
            getAudioClips();
        }

        //take each character of the passed value, load the play
        for (int i = 0; i < value.Length; i++)
        {
            //GetString
            string oneValue = value.Substring(i, 1);
            // A decimal point has no one-character clip name, so it maps to the "dot" clip; any
            // other character without a matching clip is skipped silently.
            if (oneValue.Equals(".")) oneValue = "dot";

            //to determine whether the required audio
            if (audioClipsWithName.ContainsKey(oneValue))
            {
                audioSource.clip = audioClipsWithName[oneValue];
                audioSource.Play();

                //Wait for the playback to finish before playing the next, read out the effect to be more natural
                yield return new WaitForSeconds(audioSource.clip.length);
            }
        }
    }

    public void playCurrentValue(string value)
    {
        // Each call starts its own coroutine, so calls made while another value is still being
        // read share the one AudioSource and cut each other's clips.
        StartCoroutine(setPlayList(value));
    }
}
