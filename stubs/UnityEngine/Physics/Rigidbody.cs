// Stand-in for UnityEngine.Rigidbody, ForceMode, RigidbodyConstraints: working replacement (plain integration, no solver).
using System;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		public Vector3 position { get => transform.position; set => transform.position = value; }
		public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
		[NonSerialized] Vector3 accel, dv;
		[NonSerialized] Vector3? movePos;
		[NonSerialized] Quaternion? moveRot;

		public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
		public void AddForce(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: accel += force / mass; break;
				case ForceMode.Acceleration: accel += force; break;
				case ForceMode.Impulse: dv += force / mass; break;
				default: dv += force; break;
			}
		}
		public void MovePosition(Vector3 position) => movePos = position;
		public void MoveRotation(Quaternion rot) => moveRot = rot;

		internal bool Dynamic => !isKinematic;

		internal Vector3 Free(Vector3 v)
		{
			var c = constraints;
			if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
			if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
			if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
			return v;
		}

		internal void Integrate(float dt)
		{
			if (movePos.HasValue) { transform.position = movePos.Value; movePos = null; }
			if (moveRot.HasValue) { transform.rotation = moveRot.Value; moveRot = null; }
			Vector3 v = velocity + accel * dt + dv, w = angularVelocity;
			accel = dv = Vector3.zero;
			if (isKinematic) return;
			if (useGravity) v += Physics.gravity * dt;
			v = Free(v * Math.Max(0f, 1f - drag * dt));
			var c = constraints;
			// Angular velocity is never capped in this stub, unlike Unity, which limits it to
			// Rigidbody.maxAngularVelocity.
			w *= Math.Max(0f, 1f - angularDrag * dt);
			if ((c & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
			if ((c & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
			if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
			velocity = v; angularVelocity = w;
			if (v.sqrMagnitude > 0f) transform.position += v * dt;
			if (w.sqrMagnitude > 1e-12f) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
		}
	}
}
