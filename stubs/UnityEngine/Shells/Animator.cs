// Stand-in for UnityEngine.Animator (+ state/transition infos, modes): plain stand-in, keeps parameters, layer weights and the current state per layer; placeholder root motion (walks by "Right"/"Forward"; unarmed, "WeaponType" 0, forward by "SpeedXZ", as there "Forward" reports the body's speed; plus a clip velocity the host sets), no transitions.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorCullingMode { AlwaysAnimate, BasedOnRenderers }
	public enum AnimatorUpdateMode { Normal, AnimatePhysics }

	public struct AnimatorStateInfo
	{
		readonly string state;
		internal AnimatorStateInfo(string state, float length) { this.state = state; this.length = length; }
		public float length { get; }
		// "Layer.State" and "State" name the same state.
		public bool IsName(string name) => state != null && (name == state || Short(name) == Short(state));
		static string Short(string n) => n.Substring(n.LastIndexOf('.') + 1);
	}

	public struct AnimatorTransitionInfo
	{
		public bool IsName(string name) => false;
	}

	public class Animator : Behaviour
	{
		public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public readonly Dictionary<int, string> states = new Dictionary<int, string>();
		public readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
		/// <summary>How many times a state was played per layer (host API: placeholder clips fire their events on each play).</summary>
		public readonly Dictionary<int, int> plays = new Dictionary<int, int>();
		public float speed { get; set; } = 1;
		public AnimatorCullingMode cullingMode { get; set; }
		public AnimatorUpdateMode updateMode { get; set; }
		/// <summary>Placeholder root motion: metres per second at "Forward"/"Right" (or "SpeedXZ") = 1.</summary>
		public float rootMotionSpeed = 3;
		/// <summary>Host API: the playing clip's own root motion, local metres per second (a climb lifts, a dodge lunges), added to the walk.</summary>
		public Vector3 clipVelocity;
		public Vector3 deltaPosition { get; private set; }
		internal void RootMotion()
		{
			deltaPosition = transform.rotation * ((parameters.TryGetValue("WeaponType", out var w) && w is int i && i == 0 ? new Vector3(0, 0, GetFloat("SpeedXZ")) : new Vector3(GetFloat("Right"), 0, GetFloat("Forward"))) * rootMotionSpeed + clipVelocity) * Time.deltaTime;
			SendMessage("OnAnimatorMove", SendMessageOptions.DontRequireReceiver);
		}

		public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0;
		public void SetFloat(string name, float value) => parameters[name] = value;
		public void SetBool(string name, bool value) => parameters[name] = value;
		public void SetInteger(string name, int value) => parameters[name] = value;

		public float GetLayerWeight(int layerIndex) => layerWeights.TryGetValue(layerIndex, out var w) ? w : layerIndex == 0 ? 1 : 0;
		public void SetLayerWeight(int layerIndex, float weight) => layerWeights[layerIndex] = weight;

		public void Play(string stateName) => Play(stateName, 0);
		public void Play(string stateName, int layer) { layer = Mathf.Max(0, layer); states[layer] = stateName; plays[layer] = plays.GetValueOrDefault(layer) + 1; }
		public void CrossFade(string stateName, float transitionDuration) => Play(stateName, 0);
		public void CrossFade(string stateName, float transitionDuration, int layer) => Play(stateName, layer);

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(states.TryGetValue(layerIndex, out var s) ? s : null, 1);
		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) => new AnimatorTransitionInfo();
		public bool IsInTransition(int layerIndex) => false;
	}
}
