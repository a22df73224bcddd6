/*
 * Reparents a transform and resets its local position, rotation and scale, so it sits exactly on
 * the new parent.
 */
using UnityEngine;

public static class TransformExtensions
{
    public static void SetParentAndCopyTransform(this Transform transform, Transform parent)
    {
        transform.SetParent(parent);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }
}
