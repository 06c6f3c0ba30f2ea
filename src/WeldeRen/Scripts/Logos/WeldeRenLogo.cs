/*
 * Plays a two-step logo scale animation on the AnimationController of the same GameObject, then
 * raises logoFinished. Start subscribes TriggerNextStage to that controller's scale-finished
 * callback, so each completed scale advances logoStage. Stage 0 scales the logo to (7,7,1) and
 * stage 1 to (5,5,1), each playing the pulse clip, and stage 2 unsubscribes and fires the event.
 */
using WeldeRen.Scripts.Animations;
using WeldeRen.Scripts.Enums;
using WeldeRen.Scripts.Music;
using UnityEngine;
using UnityEngine.Events;

namespace WeldeRen.Scripts.Logos
{
    [RequireComponent(typeof(AnimationController))]
    public class WeldeRenLogo : MonoBehaviour
    {
        private AnimationController animationController;

        [Header("Unity Event")]
        [SerializeField] 
        private UnityEvent logoFinished;

        [Header("Music")] 
        [SerializeField]
        private PulseClip pulseClip;

        [Header("Logo Settings")]
        [SerializeField]
        private Transform logo;
        [SerializeField]
        private float transformSpeed;
        [SerializeField]
        private float cancelDistance;
        [SerializeField]
        private bool playOnStart = true;
        /// <summary>
        /// Serialized, so the sequence can start at a later stage from the inspector; values above
        /// 2 do nothing.
        /// </summary>
        [SerializeField]
        private int logoStage;

        //Private functions
        private void Awake()
        {
            animationController = GetComponent<AnimationController>();
        }

        private void Start()
        {
            // The callback fires for every scale job on this controller, not just the logo's, and
            // any of them advances the stage.
            animationController.scaleTransformFinished += TriggerNextStage;

            // With playOnStart false, nothing here starts stage 0.
            if (playOnStart)
                TriggerNextStage(logo);
        }

        private void TriggerNextStage(Transform logoTransform)
        {
            switch (logoStage)
            {
                case 0:
                    // overridePrevious is true, so a still-running scale on the logo is replaced.
                    // The z scale stays 1.
                    animationController.ScaleTransform(AnimationType.OriginToTarget, TransformAction.ScaleTransform, logoTransform, new Vector3(7, 7, 1), transformSpeed, cancelDistance, true);
                    logoStage++;
                    PulseMusicPlayer.PlayMusicClip(pulseClip, false);
                    break;
                case 1:
                    animationController.ScaleTransform(AnimationType.OriginToTarget, TransformAction.ScaleTransform, logoTransform, new Vector3(5, 5, 1), transformSpeed, cancelDistance, true);
                    logoStage++;
                    PulseMusicPlayer.PlayMusicClip(pulseClip, false);
                    break;
                case 2:
                    // Unsubscribes so that later scale jobs on this controller do not invoke
                    // logoFinished again.
                    animationController.scaleTransformFinished -= TriggerNextStage;
                    logoFinished.Invoke();
                    break;
            }
        }
    }
}
