// Stand-in for Unity's math types (UnityEngine.Vector2, Vector3, Quaternion, Matrix4x4, Mathf, Random, Rect,
// Color, Ray): plain implementations with Unity's conventions (left-handed, Euler applies z, then x, then y).
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
		public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t); }
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
		public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 right => new Vector3(1, 0, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public float sqrMagnitude => x * x + y * y + z * z;
		public Vector3 normalized { get { float m = MathF.Sqrt(sqrMagnitude); return m > 1e-5f ? this * (1 / m) : zero; } }
		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		// Rotates a vector (Unity's Quaternion * Vector3); used by Transform.
		internal static Vector3 Rotate(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Cross(u, v) * 2;
			return v + t * q.w + Vector3.Cross(u, t);
		}

		internal static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 n = axis.normalized;
			float h = angle * Mathf.Deg2Rad / 2, s = MathF.Sin(h);
			return new Quaternion(n.x * s, n.y * s, n.z * s, MathF.Cos(h));
		}

		public static Quaternion Euler(float x, float y, float z) =>
			AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);

		public Vector3 eulerAngles
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(Vector3.zero, this, Vector3.one);
				float ex = MathF.Asin(Mathf.Clamp(-m[1, 2], -1, 1));
				return new Vector3(Degrees(ex), Degrees(MathF.Atan2(m[0, 2], m[2, 2])), Degrees(MathF.Atan2(m[1, 0], m[1, 1])));
			}
		}

		static float Degrees(float rad) { float d = rad * Mathf.Rad2Deg; return d < 0 ? d + 360 : d; }

		public static Quaternion LookRotation(Vector3 forward)
		{
			Vector3 z = forward.normalized, x = Vector3.Cross(Vector3.up, z).normalized;
			if (x.sqrMagnitude == 0) x = Vector3.right;
			return FromAxes(x, Vector3.Cross(z, x), z);
		}

		// The rotation whose matrix has the columns x, y, z.
		internal static Quaternion FromAxes(Vector3 x, Vector3 y, Vector3 z)
		{
			float trace = x.x + y.y + z.z;
			if (trace > 0) {
				float s = MathF.Sqrt(trace + 1) * 2;
				return new Quaternion((y.z - z.y) / s, (z.x - x.z) / s, (x.y - y.x) / s, s / 4);
			}
			if (x.x > y.y && x.x > z.z) {
				float s = MathF.Sqrt(1 + x.x - y.y - z.z) * 2;
				return new Quaternion(s / 4, (y.x + x.y) / s, (z.x + x.z) / s, (y.z - z.y) / s);
			}
			if (y.y > z.z) {
				float s = MathF.Sqrt(1 + y.y - x.x - z.z) * 2;
				return new Quaternion((y.x + x.y) / s, s / 4, (z.y + y.z) / s, (z.x - x.z) / s);
			}
			float r = MathF.Sqrt(1 + z.z - x.x - y.y) * 2;
			return new Quaternion((z.x + x.z) / r, (z.y + y.z) / r, r / 4, (x.y - y.x) / r);
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
			if (dot < 0) { dot = -dot; b = new Quaternion(-b.x, -b.y, -b.z, -b.w); }
			float wa = 1 - t, wb = t;
			if (dot < 0.9995f) {
				float angle = MathF.Acos(dot), sin = MathF.Sin(angle);
				wa = MathF.Sin((1 - t) * angle) / sin;
				wb = MathF.Sin(t * angle) / sin;
			}
			Quaternion q = new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
			float n = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}

	}

	public struct Matrix4x4
	{
		System.Numerics.Matrix4x4 m;

		public float this[int row, int column] { get => m[row, column]; set => m[row, column] = value; }
		public static Matrix4x4 identity => new Matrix4x4 { m = System.Numerics.Matrix4x4.Identity };

		public Matrix4x4 inverse
		{
			get { System.Numerics.Matrix4x4.Invert(m, out System.Numerics.Matrix4x4 inv); return new Matrix4x4 { m = inv }; }
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) => new Matrix4x4 { m = a.m * b.m };

		public Vector3 MultiplyPoint(Vector3 v)
		{
			float w = m[3, 0] * v.x + m[3, 1] * v.y + m[3, 2] * v.z + m[3, 3];
			return new Vector3(m[0, 0] * v.x + m[0, 1] * v.y + m[0, 2] * v.z + m[0, 3],
				m[1, 0] * v.x + m[1, 1] * v.y + m[1, 2] * v.z + m[1, 3],
				m[2, 0] * v.x + m[2, 1] * v.y + m[2, 2] * v.z + m[2, 3]) * (1 / w);
		}

		public static Matrix4x4 TRS(Vector3 t, Quaternion q, Vector3 s)
		{
			Matrix4x4 r = identity;
			Vector3[] axes = { Quaternion.Rotate(q, Vector3.right) * s.x, Quaternion.Rotate(q, Vector3.up) * s.y, Quaternion.Rotate(q, Vector3.forward) * s.z };
			for (int c = 0; c < 3; c++) {
				r[0, c] = axes[c].x;
				r[1, c] = axes[c].y;
				r[2, c] = axes[c].z;
			}
			r[0, 3] = t.x;
			r[1, 3] = t.y;
			r[2, 3] = t.z;
			return r;
		}
	}

	public static class Mathf
	{
		public const float PI = MathF.PI;
		public const float Deg2Rad = MathF.PI / 180;
		public const float Rad2Deg = 180 / MathF.PI;
		public static float Abs(float f) => Math.Abs(f);
		public static float Acos(float f) => MathF.Acos(f);
		public static float Asin(float f) => MathF.Asin(f);
		public static float Atan2(float y, float x) => MathF.Atan2(y, x);
		public static float Sin(float f) => MathF.Sin(f);
		public static float Cos(float f) => MathF.Cos(f);
		public static float Sqrt(float f) => MathF.Sqrt(f);
		public static float Floor(float f) => MathF.Floor(f);
		public static float Round(float f) => MathF.Round(f);
		public static float Max(float a, float b) => Math.Max(a, b);
		public static float Min(float a, float b) => Math.Min(a, b);
		public static float Sign(float f) => f >= 0 ? 1 : -1;
		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		internal static float Clamp01(float v) => Clamp(v, 0, 1);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
	}

	public static class Random
	{
		static readonly System.Random rng = new System.Random();
		/// <summary>
		/// Never returns max itself, since NextDouble stays below 1, while Unity's float Range can
		/// return either end.
		/// </summary>
		public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
		public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
	}

	public struct Rect
	{
		public float x { get; set; }
		public float y { get; set; }
		public float width { get; set; }
		public float height { get; set; }
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public bool Contains(Vector2 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1) { }
		public static Color white => new Color(1, 1, 1, 1);
	}

	public struct Ray
	{
		public Vector3 origin { get; }
		public Vector3 direction { get; }
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}
}
