// Stand-in for UnityEngine.Matrix4x4 (Unity engine): affine transform (the 3x4 part), built from a transform's point mapping.
using System;

namespace UnityEngine
{
    public struct Matrix4x4
    {
        Vector3 m_x, m_y, m_z, m_t;

        internal static Matrix4x4 FromAffine(Func<Vector3, Vector3> map)
        {
            Vector3 t = map(Vector3.zero);
            return new Matrix4x4 { m_t = t, m_x = map(Vector3.right) - t, m_y = map(Vector3.up) - t, m_z = map(Vector3.forward) - t };
        }

        public Vector3 MultiplyPoint3x4(Vector3 p) { return m_t + m_x * p.x + m_y * p.y + m_z * p.z; }
    }
}
