// Maths for the Unity stand-in's Transform and Camera, on the value types of stubs/UnityEngine/Math (Unity conventions:
// Euler order Z, X, Y; left-handed axes), plus the few operations those types do not offer.
namespace UnityEngine.Hosting
{
    internal static class TMath
    {
        internal static Vector3 Add(Vector3 a, Vector3 b) { return a + b; }
        internal static Vector3 Sub(Vector3 a, Vector3 b) { return a - b; }
        internal static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        internal static Vector3 Mul(Vector3 a, float f) { return a * f; }
        static float SafeDiv(float a, float b) { return b == 0 ? 0 : a / b; }
        internal static Vector3 Divide(Vector3 a, Vector3 b) { return new Vector3(SafeDiv(a.x, b.x), SafeDiv(a.y, b.y), SafeDiv(a.z, b.z)); }
        internal static float Dot(Vector3 a, Vector3 b) { return Vector3.Dot(a, b); }
        internal static Vector3 Cross(Vector3 a, Vector3 b) { return Vector3.Cross(a, b); }
        internal static Vector3 Normalized(Vector3 a) { return a.normalized; }

        internal static Quaternion Mul(Quaternion a, Quaternion b) { return a * b; }
        internal static Quaternion Normalize(Quaternion q) { return Quaternion.Normalized(q); }
        internal static Quaternion Inverse(Quaternion q) { q = Normalize(q); return new Quaternion(-q.x, -q.y, -q.z, q.w); }
        internal static Vector3 Rotate(Quaternion q, Vector3 v) { return q * v; }
        internal static Quaternion AngleAxis(float angle, Vector3 axis) { return Quaternion.AngleAxis(angle, axis); }
        internal static Quaternion Euler(Vector3 e) { return Quaternion.Euler(e); }
        internal static Vector3 ToEuler(Quaternion q) { return q.eulerAngles; }
        internal static Quaternion LookRotation(Vector3 dir, Vector3 up) { return Quaternion.LookRotation(dir, up); }
    }
}
