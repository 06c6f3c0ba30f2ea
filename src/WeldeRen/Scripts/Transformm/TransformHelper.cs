/*
 * Destroys every child of a transform.
 */
using UnityEngine;

namespace WeldeRen.Scripts.Transformm
{
    public class TransformHelper
    {
        public static void ClearAllChildren(Transform transform)
        {
            // Destroy is deferred to the end of the frame, so childCount stays fixed and the index
            // reaches every child.
            for (var i = 0; i < transform.childCount; ++i)
                Object.Destroy(transform.GetChild(i).gameObject);
        }
    }
}
