// Stand-in for UnityEngine.Physics, RaycastHit, Collision, ContactPoint: working replacement (plain world-space queries and contact messages; no solver).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody => collider ? collider.attachedRigidbody : null;
		public Transform transform { get { var r = rigidbody; return r ? r.transform : collider ? collider.transform : null; } }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Collider thisCollider { get; internal set; }
		public Collider otherCollider { get; internal set; }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody => collider ? collider.attachedRigidbody : null;
		public Transform transform { get { var r = rigidbody; return r ? r.transform : collider ? collider.transform : null; } }
		public ContactPoint[] contacts { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
	}

	public class Physics
	{
		public const int DefaultRaycastLayers = ~4, AllLayers = -1;
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		static IEnumerable<Collider> Live(int mask, bool triggers)
		{
			foreach (var c in Object.FindObjectsOfType<Collider>())
				if (c.Live && (triggers || !c.isTrigger) && (mask & (1 << c.gameObject.layer)) != 0) yield return c;
		}

		static bool Cast(Vector3 o, Vector3 d, float grow, out RaycastHit hit, float max, int mask)
		{
			hit = default; float best = max; d = d.normalized;
			if (d == Vector3.zero) return false;
			// Only non-trigger colliders are tested here, so a raycast or sphere cast in this stub
			// never hits a trigger, unlike Unity, where Physics.queriesHitTriggers is true by
			// default and casts do hit triggers.
			foreach (var c in Live(mask, false))
				if (c.Shape().Cast(o, d, grow, out float t, out Vector3 n) && t <= best)
				{
					best = t;
					hit = new RaycastHit { point = o + d * t - n * grow, normal = n, distance = t, collider = c };
				}
			return hit.collider is not null;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(origin, direction, 0f, out _, distance, layerMask);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(origin, direction, 0f, out hitInfo, distance, layerMask);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(ray.origin, ray.direction, 0f, out hitInfo, distance, layerMask);
		public static bool SphereCast(Ray ray, float radius, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(ray.origin, ray.direction, radius, out _, distance, layerMask);

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			var s = new Shape { a = position, b = position, r = radius };
			var list = new List<Collider>();
			foreach (var c in Live(layerMask, true)) if (s.Overlap(c.Shape(), out _, out _, out _)) list.Add(c);
			return list.ToArray();
		}

		// Simulation: pairs touching in the previous step, keyed by the two instance ids.
		struct Pair { public Collider a, b; public bool trigger; }
		static Dictionary<(int, int), Pair> touching = new Dictionary<(int, int), Pair>();

		internal static void Reset() { touching.Clear(); ignored.Clear(); gravity = new Vector3(0f, -9.81f, 0f); }

		// The layer collision matrix (project settings): pairs of layers that never touch.
		static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			var k = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
			if (ignore) ignored.Add(k); else ignored.Remove(k);
		}
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) => ignored.Contains((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));

		internal static void Step(float dt)
		{
			foreach (var rb in Object.FindObjectsOfType<Rigidbody>()) rb.Integrate(dt);
			var cols = new List<Collider>(); var bodies = new List<Rigidbody>();
			foreach (var c in Live(AllLayers, true)) { cols.Add(c); bodies.Add(c.attachedRigidbody); }
			var now = new Dictionary<(int, int), Pair>();
			var sends = new List<Action>();
			for (int i = 0; i < cols.Count; i++)
			{
				if (!bodies[i]) continue;
				for (int j = 0; j < cols.Count; j++)
				{
					Rigidbody ra = bodies[i], rb = bodies[j];
					if (j == i || ReferenceEquals(ra, rb) || rb is not null && j < i) continue;
					Collider ca = cols[i], cb = cols[j];
					if (GetIgnoreLayerCollision(ca.gameObject.layer, cb.gameObject.layer)) continue;
					bool trig = ca.isTrigger || cb.isTrigger;
					if (!trig && !ra.Dynamic && !(rb is not null && rb.Dynamic)) continue;
					if (!ca.Shape().Overlap(cb.Shape(), out Vector3 n, out float depth, out Vector3 pt)) continue;
					var key = ca.GetInstanceID() < cb.GetInstanceID() ? (ca.GetInstanceID(), cb.GetInstanceID()) : (cb.GetInstanceID(), ca.GetInstanceID());
					now[key] = new Pair { a = ca, b = cb, trigger = trig };
					bool fresh = !touching.ContainsKey(key);
					if (trig)
					{
						string msg = fresh ? "OnTriggerEnter" : "OnTriggerStay";
						sends.Add(() => { Send(ca, msg, cb); Send(cb, msg, ca); });
						continue;
					}
					Vector3 va = ra.Dynamic ? ra.velocity : Vector3.zero, vb = rb is not null && rb.Dynamic ? rb.velocity : Vector3.zero;
					Resolve(ra, rb, n, depth);
					if (fresh)
					{
						var forA = new Collision { collider = cb, relativeVelocity = vb - va, contacts = new[] { new ContactPoint { point = pt, normal = n, thisCollider = ca, otherCollider = cb } } };
						var forB = new Collision { collider = ca, relativeVelocity = va - vb, contacts = new[] { new ContactPoint { point = pt, normal = -n, thisCollider = cb, otherCollider = ca } } };
						// Only OnCollisionEnter is sent for solid contacts; unlike Unity, this
						// stub never sends OnCollisionStay or OnCollisionExit.
						sends.Add(() => { Send(ca, "OnCollisionEnter", forA); Send(cb, "OnCollisionEnter", forB); });
					}
				}
			}
			foreach (var kv in touching)
				if (kv.Value.trigger && !now.ContainsKey(kv.Key) && kv.Value.a.Live && kv.Value.b.Live)
				{
					Pair p = kv.Value;
					sends.Add(() => { Send(p.a, "OnTriggerExit", p.b); Send(p.b, "OnTriggerExit", p.a); });
				}
			touching = now;
			foreach (var s in sends) s();
		}

		// Pushes dynamic bodies apart along n (which points from b's collider to a's), split by inverse mass, and removes the closing velocity.
		// A millimetre of overlap is left so resting contacts stay touching.
		static void Resolve(Rigidbody ra, Rigidbody rb, Vector3 n, float depth)
		{
			float wa = ra.Dynamic ? 1f / Math.Max(ra.mass, 1e-6f) : 0f, wb = rb is not null && rb.Dynamic ? 1f / Math.Max(rb.mass, 1e-6f) : 0f, sum = wa + wb;
			if (sum <= 0f) return;
			Vector3 va = wa > 0f ? ra.velocity : Vector3.zero, vb = wb > 0f ? rb.velocity : Vector3.zero;
			float vn = Vector3.Dot(va - vb, n), j = vn < 0f ? -vn / sum : 0f;
			depth = Math.Max(0f, depth - 0.001f);
			if (wa > 0f) { ra.transform.position += ra.Free(n * depth * wa / sum); ra.velocity = ra.Free(va + n * j * wa); }
			if (wb > 0f) { rb.transform.position -= rb.Free(n * depth * wb / sum); rb.velocity = rb.Free(vb - n * j * wb); }
		}

		// Unity sends contact messages to the collider's object and to its rigidbody's object when that is another one.
		static void Send(Collider c, string msg, object arg)
		{
			if (!c) return;
			var go = c.gameObject; var rb = c.attachedRigidbody;
			go.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
			if (rb && rb.gameObject != go && rb.gameObject) rb.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static partial class PlayerLoop
	{
		static partial void PhysicsStep(float dt) => Physics.Step(dt);
		static partial void PhysicsReset() => Physics.Reset();
	}
}
