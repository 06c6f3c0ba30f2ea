/*
 * Runs transform animations queued by other scripts, one step per frame, and reports each finished
 * one through a callback chosen by its action type. Awake publishes the component as the static
 * instance. Scale, Move and Rotate each add an AnimationTransform job to a shared list, and can
 * first drop any jobs already running on the same transform. Update advances every job, fires the
 * matching finish callback, and removes the job from the list.
 */
using System.Collections.Generic;
using System.Linq;
using WeldeRen.Scripts.Enums;
using UnityEngine;
using UnityEngine.Events;

namespace WeldeRen.Scripts.Animations
{
    public class AnimationController : MonoBehaviour
    {
        public static AnimationController instance;

        /// <summary>
        /// Holds the pending jobs; several jobs for the same transform can coexist when
        /// overridePrevious is false, and each is stepped every frame.
        /// </summary>
        private List<AnimationTransform> animationTransforms = new();

        [Header("Unity Events")]
        public UnityAction<Transform> scaleTransformFinished;
        public UnityAction<Transform> moveTransformFinished;
        public UnityAction<Transform> rotateTransformFinished;

        //Private functions
        private void Awake()
        {
            instance = this;
        }

        private void Update()
        {
            // Iterates a copy because finished jobs are removed inside the loop, and finish
            // callbacks may queue new jobs. A job queued from a callback is not in this frame's
            // copy, so it takes its first step on the next frame.
            foreach (var animationTransform in animationTransforms.ToList())
            {
                // A job whose transform is null counts as finished at once, so its callback still
                // fires with that transform.
                if (!animationTransform.AnimateTransform()) 
                    continue;

                switch (animationTransform.transformAction)
                {
                    case TransformAction.ScaleTransform:
                        scaleTransformFinished?.Invoke(animationTransform.animatedTransform);
                        break;
                    case TransformAction.MoveTransformLocal or TransformAction.MoveTransformWorld:
                        moveTransformFinished?.Invoke(animationTransform.animatedTransform);
                        break;
                    case TransformAction.RotateTransformLocal or TransformAction.RotateTransformWorld:
                        rotateTransformFinished?.Invoke(animationTransform.animatedTransform);
                        break;
                }

                // If a callback already removed this job by overriding its transform, this Remove
                // finds nothing and has no effect.
                animationTransforms.Remove(animationTransform);
            }
        }

        /// <summary>
        /// Compares by Transform reference and removes every job on that transform, whatever its
        /// action.
        /// </summary>
        private void RemoveTransformIfPresent(Transform animatedTransform)
        {
            foreach (var animationTransform in animationTransforms.ToList())
            {
                if (animationTransform.IsTransform(animatedTransform))
                    animationTransforms.Remove(animationTransform);
            }
        }

        //Public functions
        public void ScaleTransform(AnimationType animationType, TransformAction transformAction, Transform animatedTransform, Vector3 vector3, float transformSpeed, float cancelDistance, bool overridePrevious)
        {
            if (overridePrevious)
                RemoveTransformIfPresent(animatedTransform);
            
            // OriginToTarget animates from the current value to the given one. TargetToOrigin
            // snaps the transform to the given value and animates back to the value it had before.
            // For example, a scale of (1,1,1) set to (0,0,1) grows back to (1,1,1).
            switch (animationType)
            {
                case AnimationType.OriginToTarget:
                    animationTransforms.Add(new AnimationTransform(transformAction, animatedTransform, vector3, transformSpeed, cancelDistance));
                    break;
                case AnimationType.TargetToOrigin:
                    // Uses localScale whichever action is passed, since scale has no world variant
                    // here.
                    var originalScale = animatedTransform.localScale;
                    animatedTransform.localScale = vector3;
                    animationTransforms.Add(new AnimationTransform(transformAction, animatedTransform, originalScale, transformSpeed, cancelDistance));
                    break;
            }
        }

        public void MoveTransform(AnimationType animationType, TransformAction transformAction, Transform animatedTransform, Vector3 vector3, float transformSpeed, float cancelDistance, bool overridePrevious)
        {
            if (overridePrevious)
                RemoveTransformIfPresent(animatedTransform);
            
            switch (animationType)
            {
                case AnimationType.OriginToTarget:
                    animationTransforms.Add(new AnimationTransform(transformAction, animatedTransform, vector3, transformSpeed, cancelDistance));
                    break;
                case AnimationType.TargetToOrigin:
                    // Any action other than MoveTransformLocal falls through to world position.
                    if (transformAction == TransformAction.MoveTransformLocal)
                    {
                        var originalPosition = animatedTransform.localPosition;
                        animatedTransform.localPosition = vector3;
                        animationTransforms.Add(new AnimationTransform(transformAction, animatedTransform, originalPosition, transformSpeed, cancelDistance));
                    }
                    else
                    {
                        var originalPosition = animatedTransform.position;
                        animatedTransform.position = vector3;
                        animationTransforms.Add(new AnimationTransform(transformAction, animatedTransform, originalPosition, transformSpeed, cancelDistance));
                    }
                    break;
            }
        }

        public void RotateTransform(AnimationType animationType, TransformAction transformAction, Transform animatedTransform, Quaternion quaternion, float transformSpeed, float cancelDistance, bool overridePrevious)
        {
            if (overridePrevious)
                RemoveTransformIfPresent(animatedTransform);
            
            switch (animationType)
            {
                case AnimationType.OriginToTarget:
                    animationTransforms.Add(new AnimationTransform(transformAction, animatedTransform, quaternion, transformSpeed, cancelDistance));
                    break;
                case AnimationType.TargetToOrigin:
                    // Any action other than RotateTransformLocal falls through to world rotation.
                    // cancelDistance is compared against an angle in degrees.
                    if (transformAction == TransformAction.RotateTransformLocal)
                    {
                        var originalRotation = animatedTransform.localRotation;
                        animatedTransform.localRotation = quaternion;
                        animationTransforms.Add(new AnimationTransform(transformAction, animatedTransform, originalRotation, transformSpeed, cancelDistance));
                    }
                    else
                    {
                        var originalRotation = animatedTransform.rotation;
                        animatedTransform.rotation = quaternion;
                        animationTransforms.Add(new AnimationTransform(transformAction, animatedTransform, originalRotation, transformSpeed, cancelDistance));
                    }
                    break;
            }
        }
    }
}
