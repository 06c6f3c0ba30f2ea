/*
 * Keeps one audio player across scene loads; a newer instance destroys the older one's GameObject
 * and takes over. PlayMusicClip routes a clip to the music source or the effects source.
 */
using UnityEngine;

namespace WeldeRen.Scripts.Music
{
    public class PulseMusicPlayer : MonoBehaviour
    {
        public static PulseMusicPlayer Instance;
        [SerializeField]
        private AudioSource audioEffect;
        [SerializeField]
        private AudioSource audioMusic;

        private void Awake()
        {
            if (Instance)
                Destroy(Instance.gameObject);

            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public static void PlayMusicClip(PulseClip pulseClip, bool music)
        {
            pulseClip.PlayCLip(music ? Instance.audioMusic : Instance.audioEffect);
        }
    }
}
