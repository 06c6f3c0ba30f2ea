/*
 * Stores a clip, a start offset and a delay as an asset, and plays the clip on a supplied
 * AudioSource.
 */
using UnityEngine;

namespace WeldeRen.Scripts.Music
{
    [CreateAssetMenu(fileName = "PlayerClass", menuName = "WeldeRen/Music/PulseClip")]
    public class PulseClip : ScriptableObject
    {
        [SerializeField] private float startPoint;
        [SerializeField] private float startDelay;
        [SerializeField] private AudioClip audioClip;

        public void PlayCLip(AudioSource audioSource)
        {
            audioSource.clip = audioClip;
            // The offset is set after the clip is assigned, so it applies to this clip; playback
            // starts startDelay seconds later from that offset.
            audioSource.time = startPoint;
            audioSource.PlayDelayed(startDelay);
        }
    }
}
