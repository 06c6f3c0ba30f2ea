/*
 * Holds one running animation job: the target transform, the action kind, the goal value, the
 * per-second speed factor and the stop threshold. AnimationController calls AnimateTransform once
 * per frame until it returns true.
 */
using WeldeRen.Scripts.Enums;
using UnityEngine;

namespace WeldeRen.Scripts.Animations
{
    [System.Serializable]
    public class AnimationTransform
    {
        public TransformAction transformAction;
        public Transform animatedTransform;
        /// <summary>
        /// Set only by the Vector3 constructor, for scale and move actions. The quaternion below is
        /// set only by the other constructor, so the unused goal field keeps its default and the
        /// action must match the constructor used.
        /// </summary>
        private Vector3 vector3;
        private Quaternion quaternion;
        private float transformSpeed;
        private float cancelDistance;

        public AnimationTransform(TransformAction transformAction, Transform animatedTransform, Vector3 vector3, float transformSpeed, float cancelDistance)
        {
            this.transformAction = transformAction;
            this.animatedTransform = animatedTransform;
            this.vector3 = vector3;
            this.transformSpeed = transformSpeed;
            this.cancelDistance = cancelDistance;
        }
        
        public AnimationTransform(TransformAction transformAction, Transform animatedTransform, Quaternion quaternion, float transformSpeed, float cancelDistance)
        {
            this.transformAction = transformAction;
            this.animatedTransform = animatedTransform;
            this.quaternion = quaternion;
            this.transformSpeed = transformSpeed;
            this.cancelDistance = cancelDistance;
        }

        public bool IsTransform(Transform checkTransform)
        {
            return animatedTransform == checkTransform;
        }
        
        /// <summary>
        /// Each frame moves the value toward its goal by the fraction transformSpeed * deltaTime of
        /// the remaining gap. With speed 5 at 0.02 s, a 6-unit gap shrinks to 5.4. The value
        /// therefore approaches the goal without reaching it exactly, and the job ends once the
        /// remaining distance or angle is at most cancelDistance. If the fraction is 1 or more,
        /// Lerp clamps and the value lands on the goal in one step.
        /// </summary>
        public bool AnimateTransform()
        {
            // A destroyed or missing transform ends the job instead of being animated.
            if (animatedTransform == null)
                return true;
            
            switch (transformAction)
            {
                case TransformAction.ScaleTransform:
                    animatedTransform.localScale = Vector3.Lerp(animatedTransform.localScale, vector3, transformSpeed * Time.deltaTime);
                    return Vector3.Distance(animatedTransform.localScale, vector3) <= cancelDistance;
                case TransformAction.MoveTransformLocal:
                    animatedTransform.localPosition = Vector3.Lerp(animatedTransform.localPosition, vector3, transformSpeed * Time.deltaTime);
                    return Vector3.Distance(animatedTransform.localPosition, vector3) <= cancelDistance;
                case TransformAction.MoveTransformWorld:
                    animatedTransform.position = Vector3.Lerp(animatedTransform.position, vector3, transformSpeed * Time.deltaTime);
                    return Vector3.Distance(animatedTransform.position, vector3) <= cancelDistance;
                case TransformAction.RotateTransformLocal:
                    animatedTransform.localRotation = Quaternion.Lerp(animatedTransform.localRotation, quaternion, transformSpeed * Time.deltaTime);
                    return Quaternion.Angle(animatedTransform.localRotation, quaternion) <= cancelDistance;
                case TransformAction.RotateTransformWorld:
                    animatedTransform.rotation = Quaternion.Lerp(animatedTransform.rotation, quaternion, transformSpeed * Time.deltaTime);
                    return Quaternion.Angle(animatedTransform.rotation, quaternion) <= cancelDistance;
            }

            // An action outside the cases above is treated as finished immediately.
            return true;
        }
    }
}
