// Stand-in for UnityEngine.Matrix4x4 (Unity engine API): written from the game's calls (Transform.localToWorldMatrix * Vector4).
// Holds the affine matrices that TRS builds: three columns and a translation; the bottom row is (0, 0, 0, 1).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Matrix4x4
    {
        Vector3 m_Col0, m_Col1, m_Col2, m_Translation;

        // Translation * Rotation * Scale: for the Transform stand-in's localToWorldMatrix.
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) => new Matrix4x4
        {
            m_Col0 = q * new Vector3(s.x, 0f, 0f),
            m_Col1 = q * new Vector3(0f, s.y, 0f),
            m_Col2 = q * new Vector3(0f, 0f, s.z),
            m_Translation = pos,
        };

        public static Vector4 operator *(Matrix4x4 m, Vector4 v)
        {
            Vector3 p = m.m_Col0 * v.x + m.m_Col1 * v.y + m.m_Col2 * v.z + m.m_Translation * v.w;
            return new Vector4(p.x, p.y, p.z, v.w);
        }
    }
}
