// Stand-in for UnityEngine Collider, SphereCollider, BoxCollider, CapsuleCollider, PhysicMaterial: working replacement (world-space shapes from the Transform's pose and lossyScale).
using System;

namespace UnityEngine
{
	/// <summary>
	/// Holds no friction, bounciness or combine settings, unlike Unity's PhysicMaterial, which
	/// exposes them.
	/// </summary>
	public class PhysicMaterial : Object
	{
	}

	public class Collider : Component
	{
		bool en = true;
		public bool enabled { get => en; set => en = value; }
		public bool isTrigger { get; set; }
		public PhysicMaterial material { get; set; }
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
		internal bool Live => this && en && gameObject.activeInHierarchy;
		internal virtual Shape Shape() => new Shape { a = transform.position, b = transform.position };
		internal static float MaxAbs(float a, float b) => Math.Max(Math.Abs(a), Math.Abs(b));
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		internal override Shape Shape()
		{
			Vector3 c = transform.TransformPoint(center), s = transform.lossyScale;
			return new Shape { a = c, b = c, r = radius * MaxAbs(MaxAbs(s.x, s.y), s.z) };
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;
		internal override Shape Shape()
		{
			Vector3 s = transform.lossyScale, c = transform.TransformPoint(center), ax = Vector3.zero;
			ax[direction] = 1f;
			float r = radius * (direction == 0 ? MaxAbs(s.y, s.z) : direction == 1 ? MaxAbs(s.x, s.z) : MaxAbs(s.x, s.y));
			float half = Math.Max(0f, height * Math.Abs(s[direction]) / 2f - r);
			Vector3 d = (transform.rotation * ax) * half;
			return new Shape { a = c - d, b = c + d, r = r };
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override Shape Shape()
		{
			Quaternion q = transform.rotation; Vector3 s = transform.lossyScale;
			return new Shape
			{
				box = true, a = transform.TransformPoint(center), ax = new[] { q * Vector3.right, q * Vector3.up, q * Vector3.forward },
				h = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) / 2f
			};
		}
	}

	// A world-space convex shape: a segment a-b swept by radius r (sphere, capsule), or an oriented box (centre a, unit axes ax, half extents h).
	internal struct Shape
	{
		public bool box;
		public Vector3 a, b, h;
		public float r;
		public Vector3[] ax;
		public Vector3 Centre => box ? a : (a + b) / 2f;
		public float Reach => box ? h.magnitude : (b - a).magnitude / 2f + r;

		static Vector3 OnSeg(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 d = b - a; float l = Vector3.Dot(d, d);
			return l < 1e-12f ? a : a + d * Mathf.Clamp01(Vector3.Dot(p - a, d) / l);
		}
		Vector3 Local(Vector3 p) { Vector3 d = p - a; return new Vector3(Vector3.Dot(d, ax[0]), Vector3.Dot(d, ax[1]), Vector3.Dot(d, ax[2])); }
		Vector3 OnBox(Vector3 p)
		{
			Vector3 l = Local(p);
			return a + ax[0] * Mathf.Clamp(l.x, -h.x, h.x) + ax[1] * Mathf.Clamp(l.y, -h.y, h.y) + ax[2] * Mathf.Clamp(l.z, -h.z, h.z);
		}
		// Closest points between two segments (p on a0-a1, q on b0-b1); refined by alternating projection.
		static void SegSeg(Vector3 a0, Vector3 a1, Vector3 b0, Vector3 b1, out Vector3 p, out Vector3 q)
		{
			Vector3 d1 = a1 - a0, d2 = b1 - b0, r = a0 - b0;
			float aa = Vector3.Dot(d1, d1), ee = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r), s = 0f;
			if (aa > 1e-12f)
			{
				float c = Vector3.Dot(d1, r), bb = Vector3.Dot(d1, d2), den = aa * ee - bb * bb;
				s = ee <= 1e-12f ? Mathf.Clamp01(-c / aa) : den > 1e-12f ? Mathf.Clamp01((bb * f - c * ee) / den) : 0f;
			}
			p = a0 + d1 * s; q = OnSeg(b0, b1, p); p = OnSeg(a0, a1, q);
		}

		// Penetration of this into o: n points from o towards this, depth > 0 when overlapping; pt is a contact point.
		public bool Overlap(Shape o, out Vector3 n, out float depth, out Vector3 pt)
		{
			n = Vector3.up; depth = 0f; pt = Centre;
			if ((Centre - o.Centre).magnitude > Reach + o.Reach) return false;
			if (!box && !o.box)
			{
				SegSeg(a, b, o.a, o.b, out Vector3 p, out Vector3 q);
				Vector3 d = p - q; float m = d.magnitude;
				if (m > 1e-6f) n = d / m;
				depth = r + o.r - m; pt = (p - n * r + q + n * o.r) / 2f;
				return depth > 0f;
			}
			if (box && !o.box) { bool hit = o.Overlap(this, out n, out depth, out pt); n = -n; return hit; }
			if (!box)
			{
				Vector3 p = OnSeg(a, b, o.a), q = p;
				for (int i = 0; i < 8; i++) { q = o.OnBox(p); p = OnSeg(a, b, q); }
				q = o.OnBox(p);
				Vector3 d = p - q; float m = d.magnitude;
				if (m > 1e-6f) { n = d / m; depth = r - m; pt = q; return depth > 0f; }
				Vector3 l = o.Local(p); float best = float.MaxValue;
				for (int i = 0; i < 3; i++)
				{
					float e = o.h[i] - Math.Abs(l[i]);
					if (e < best) { best = e; n = o.ax[i] * (l[i] < 0f ? -1f : 1f); }
				}
				depth = best + r; pt = p;
				return true;
			}
			// Box against box: separating axis test.
			Vector3 t = a - o.a; depth = float.MaxValue;
			for (int i = 0; i < 15; i++)
			{
				Vector3 L = i < 3 ? ax[i] : i < 6 ? o.ax[i - 3] : Vector3.Cross(ax[(i - 6) / 3], o.ax[(i - 6) % 3]);
				if (L.sqrMagnitude < 1e-8f) continue;
				L = L.normalized;
				float ov = Proj(L) + o.Proj(L) - Math.Abs(Vector3.Dot(t, L));
				if (ov <= 0f) return false;
				if (ov < depth - 1e-5f) { depth = ov; n = Vector3.Dot(t, L) < 0f ? -L : L; }
			}
			pt = (o.OnBox(a) + OnBox(o.a)) / 2f;
			return true;
		}
		float Proj(Vector3 L) => h.x * Math.Abs(Vector3.Dot(ax[0], L)) + h.y * Math.Abs(Vector3.Dot(ax[1], L)) + h.z * Math.Abs(Vector3.Dot(ax[2], L));

		// Ray (unit d) against the shape grown by `grow`; misses when the origin starts inside.
		public bool Cast(Vector3 o, Vector3 d, float grow, out float t, out Vector3 n)
		{
			t = 0f; n = -d;
			if (box)
			{
				float tin = float.MinValue, tout = float.MaxValue;
				Vector3 l = Local(o);
				for (int i = 0; i < 3; i++)
				{
					float e = l[i], f = Vector3.Dot(d, ax[i]), hh = h[i] + grow;
					if (Math.Abs(f) < 1e-9f) { if (Math.Abs(e) > hh) return false; continue; }
					float t1 = (-hh - e) / f, t2 = (hh - e) / f;
					if (t1 > t2) (t1, t2) = (t2, t1);
					if (t1 > tin) { tin = t1; n = ax[i] * (f > 0f ? -1f : 1f); }
					tout = Math.Min(tout, t2);
				}
				t = tin;
				return tin <= tout && tin >= 0f;
			}
			float R = r + grow;
			if ((o - OnSeg(a, b, o)).sqrMagnitude <= R * R) return false;
			bool hit = false; t = float.MaxValue;
			foreach (Vector3 c in new[] { a, b })
			{
				Vector3 oc = o - c; float bb = Vector3.Dot(oc, d), disc = bb * bb - (Vector3.Dot(oc, oc) - R * R);
				if (disc < 0f) continue;
				float tt = -bb - (float)Math.Sqrt(disc);
				if (tt >= 0f && tt < t) { t = tt; n = (o + d * tt - c).normalized; hit = true; }
			}
			Vector3 ab = b - a; float len = ab.magnitude;
			if (len > 1e-6f)
			{
				Vector3 u = ab / len, dp = d - u * Vector3.Dot(d, u), op = (o - a) - u * Vector3.Dot(o - a, u);
				float A = Vector3.Dot(dp, dp), B = Vector3.Dot(dp, op), disc = B * B - A * (Vector3.Dot(op, op) - R * R);
				if (A > 1e-12f && disc >= 0f)
				{
					float tt = (-B - (float)Math.Sqrt(disc)) / A, s = Vector3.Dot(o + d * tt - a, u);
					if (tt >= 0f && tt < t && s >= 0f && s <= len) { t = tt; n = (op + dp * tt).normalized; hit = true; }
				}
			}
			return hit;
		}
	}
}
