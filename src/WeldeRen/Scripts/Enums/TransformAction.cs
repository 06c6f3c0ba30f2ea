/*
 * A five-value enum choosing to scale, move or rotate, locally or in world space.
 */
namespace WeldeRen.Scripts.Enums
{
    public enum TransformAction
    {
        ScaleTransform,
        MoveTransformLocal,
        MoveTransformWorld,
        RotateTransformLocal,
        RotateTransformWorld
    }
}
