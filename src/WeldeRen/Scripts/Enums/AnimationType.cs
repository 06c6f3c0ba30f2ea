/*
 * A two-value enum choosing a direction between an origin and a target.
 */
namespace WeldeRen.Scripts.Enums
{
    public enum AnimationType
    {
        OriginToTarget,
        TargetToOrigin
    }
}
