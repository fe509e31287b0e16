// Stand-in for RootMotion FinalIK (AimIK, CCDIK, FullBodyBipedIK and their solvers): plain stand-in, keeps solver values; solves nothing but turning the AimIK aim transform.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
	public class SolverManager : MonoBehaviour
	{
		public void Disable() => enabled = false;
	}

	public abstract class IK : SolverManager { }
	public class AimIK : IK { public IKSolverAim solver = new IKSolverAim(); }
	public class CCDIK : IK { public IKSolverCCD solver = new IKSolverCCD(); }
	public class FullBodyBipedIK : IK { }

	[Serializable]
	public abstract class IKSolver
	{
		public Vector3 IKPosition;
		public float IKPositionWeight = 1;
		public virtual void Update() { }
	}

	[Serializable]
	public class IKSolverHeuristic : IKSolver
	{
		public Transform target;
		public override void Update() { if (target) IKPosition = target.position; }
	}

	// The one solve kept: the aim transform turns toward IKPosition by the weight, as the aimed bones would carry it.
	[Serializable] public class IKSolverAim : IKSolverHeuristic
	{
		public Transform transform;
		public override void Update()
		{
			base.Update();
			if (transform && IKPosition != transform.position) transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(IKPosition - transform.position), IKPositionWeight);
		}
	}
	[Serializable] public class IKSolverCCD : IKSolverHeuristic { }
}
