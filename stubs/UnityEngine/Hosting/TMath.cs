// Maths for the Unity stand-in's Transform and Camera (Unity conventions: Euler order Z, X, Y; left-handed axes).
using System;

namespace UnityEngine.Hosting
{
    internal static class TMath
    {
        const double Deg = Math.PI / 180.0;

        internal static Vector3 Add(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        internal static Vector3 Sub(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        internal static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        internal static Vector3 Mul(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
        static float SafeDiv(float a, float b) { return b == 0 ? 0 : a / b; }
        internal static Vector3 Divide(Vector3 a, Vector3 b) { return new Vector3(SafeDiv(a.x, b.x), SafeDiv(a.y, b.y), SafeDiv(a.z, b.z)); }
        internal static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
        internal static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
        internal static Vector3 Normalized(Vector3 a) { float m = (float)Math.Sqrt(Dot(a, a)); return m < 1e-9f ? new Vector3(0, 0, 0) : Mul(a, 1f / m); }

        internal static Quaternion Mul(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }
        internal static Quaternion Normalize(Quaternion q)
        {
            double m = Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            if (m < 1e-12) return new Quaternion(0, 0, 0, 1);
            return new Quaternion((float)(q.x / m), (float)(q.y / m), (float)(q.z / m), (float)(q.w / m));
        }
        internal static Quaternion Inverse(Quaternion q) { q = Normalize(q); return new Quaternion(-q.x, -q.y, -q.z, q.w); }
        internal static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            var t = Mul(Cross(u, v), 2f);
            return Add(Add(v, Mul(t, q.w)), Cross(u, t));
        }
        internal static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            axis = Normalized(axis);
            double h = angle * Deg / 2;
            float s = (float)Math.Sin(h);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
        }
        internal static Quaternion Euler(Vector3 e)
        {
            return Mul(AngleAxis(e.y, new Vector3(0, 1, 0)), Mul(AngleAxis(e.x, new Vector3(1, 0, 0)), AngleAxis(e.z, new Vector3(0, 0, 1))));
        }
        static float Wrap(double deg) { deg %= 360; if (deg < 0) deg += 360; if (deg >= 359.99995) deg = 0; return (float)deg; }
        internal static Vector3 ToEuler(Quaternion q)
        {
            q = Normalize(q);
            double x = q.x, y = q.y, z = q.z, w = q.w;
            double sinX = 2 * (w * x - y * z);
            if (Math.Abs(sinX) > 0.99999)
            {
                double ex = Math.Sign(sinX) * Math.PI / 2;
                double ey = Math.Atan2(-2 * (x * z - w * y), 1 - 2 * (y * y + z * z));
                return new Vector3(Wrap(ex / Deg), Wrap(ey / Deg), 0);
            }
            return new Vector3(Wrap(Math.Asin(sinX) / Deg),
                Wrap(Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y)) / Deg),
                Wrap(Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z)) / Deg));
        }
        // Rotation whose forward (z) is along dir and whose up is as close to up as possible.
        internal static Quaternion LookRotation(Vector3 dir, Vector3 up)
        {
            var f = Normalized(dir);
            var r = Cross(up, f);
            if (Dot(r, r) < 1e-12f) r = Cross(Math.Abs(f.y) < 0.9f ? new Vector3(0, 1, 0) : new Vector3(1, 0, 0), f);
            r = Normalized(r);
            var u = Cross(f, r);
            double m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
            double tr = m00 + m11 + m22, qx, qy, qz, qw;
            if (tr > 0) { double s = Math.Sqrt(tr + 1) * 2; qw = s / 4; qx = (m21 - m12) / s; qy = (m02 - m20) / s; qz = (m10 - m01) / s; }
            else if (m00 > m11 && m00 > m22) { double s = Math.Sqrt(1 + m00 - m11 - m22) * 2; qw = (m21 - m12) / s; qx = s / 4; qy = (m01 + m10) / s; qz = (m02 + m20) / s; }
            else if (m11 > m22) { double s = Math.Sqrt(1 + m11 - m00 - m22) * 2; qw = (m02 - m20) / s; qx = (m01 + m10) / s; qy = s / 4; qz = (m12 + m21) / s; }
            else { double s = Math.Sqrt(1 + m22 - m00 - m11) * 2; qw = (m10 - m01) / s; qx = (m02 + m20) / s; qy = (m12 + m21) / s; qz = s / 4; }
            return Normalize(new Quaternion((float)qx, (float)qy, (float)qz, (float)qw));
        }
    }
}
