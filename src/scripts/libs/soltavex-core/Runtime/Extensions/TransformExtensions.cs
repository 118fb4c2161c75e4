/*
 * Converts between Matrix4x4 and a transform's local position, rotation and scale. GetMatrix
 * builds a TRS matrix from a Transform, and Decompose or SetTransformFromMatrix split one back
 * into parts. The parts are read straight from matrix columns, so they hold for TRS matrices
 * without shear.
 */
using UnityEngine;

namespace SoltaVex.Core
{
    public static class TransformExtensions
    {
        public static Vector3 GetTranslation(this Matrix4x4 matrix)
        {
            Vector3 translation;

            // The fourth column holds the translation of a TRS matrix.
            translation.x = matrix.m03;
            translation.y = matrix.m13;
            translation.z = matrix.m23;

            return translation;
        }

        public static Quaternion GetRotation(this Matrix4x4 matrix)
        {
            Vector3 forward;
            Vector3 upwards;

            // The third and second columns are the local z and y axes. LookRotation normalizes
            // them, so scale does not change the rotation.
            forward.x = matrix.m02;
            forward.y = matrix.m12;
            forward.z = matrix.m22;

            upwards.x = matrix.m01;
            upwards.y = matrix.m11;
            upwards.z = matrix.m21;

            return Quaternion.LookRotation(forward, upwards);
        }

        public static Vector3 GetScale(this Matrix4x4 matrix)
        {
            Vector3 scale;

            // Each column's length is that axis's scale. Lengths are never negative, so a mirrored
            // axis comes back positive.
            scale.x = new Vector4(matrix.m00, matrix.m10, matrix.m20, matrix.m30).magnitude;
            scale.y = new Vector4(matrix.m01, matrix.m11, matrix.m21, matrix.m31).magnitude;
            scale.z = new Vector4(matrix.m02, matrix.m12, matrix.m22, matrix.m32).magnitude;

            return scale;
        }

        public static void Decompose(this Matrix4x4 matrix, out Vector3 localPosition, out Quaternion localRotation, out Vector3 localScale)
        {
            localPosition = matrix.GetTranslation();
            localRotation = matrix.GetRotation();
            localScale = matrix.GetScale();
        }

        public static Matrix4x4 GetMatrix(this Transform transform)
        {
            return Matrix4x4.TRS(transform.localPosition, transform.localRotation, transform.localScale);
        }

        public static void SetTransformFromMatrix(this Transform transform, Matrix4x4 matrix)
        {
            transform.localPosition = matrix.GetTranslation();
            transform.localRotation = matrix.GetRotation();
            transform.localScale = matrix.GetScale();
        }
    }
}
