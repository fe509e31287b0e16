/*
 * Turns the engine's level into movement limits and drives its sounds and jet particles. Init
 * saves the Inspector values as a base and recomputes the stats. It starts the effects coroutine
 * only when the parent PhotonView belongs to the local player. Each level above 1 adds 1 speed,
 * 0.1 accel and 0.3 boost, so level 11 adds 10, 1 and 3. The coroutine reads the parent movement's
 * input, velocity and acceleration, then sets the audio pitch and volume and the strength of each
 * jet.
 */
using UnityEngine;
using System.Collections;
using J;

public class Engine : Equipment {
	public float speed;
	public float accel;
	public float boostEnergy;

	private float initSpeed;
	private float initAccel;
	[HideInInspector]
	public float initBoostEnergy;

	public R r;
	[System.Serializable]
	public class R {
		public ParticleSystem jet_main;
		public LensFlare flare_jetMain;
		public ParticleSystem jet_blb;
		public ParticleSystem jet_blt;
		public ParticleSystem jet_brb;
		public ParticleSystem jet_brt;
		public ParticleSystem jet_flb;
		public ParticleSystem jet_flt;
		public ParticleSystem jet_frb;
		public ParticleSystem jet_frt;
		public AudioSource audio_wind;
		public AudioSource audio_engine;
	}

	Cynotia.JSpaceshipMovement move;
	PhotonView pView;
	public override void Init( Equipment.S s ) {
		base.Init( s );
		move = GetComponentInParent<Cynotia.JSpaceshipMovement>();
		pView = GetComponentInParent<PhotonView>();
		initSpeed = speed;
		initAccel = accel;
		initBoostEnergy = boostEnergy;

		if(pView.isMine)
			StartCoroutine("IEnum_updateEngineSound");

		UpdateStat(s);
	}
	public override void UpdateStat(Equipment.S s) {
		base.UpdateStat(s);
		speed = initSpeed + (s.lv - 1) * 1;
		accel = initAccel + (s.lv - 1) * 0.1f;
		boostEnergy = initBoostEnergy + (s.lv - 1) * 0.3f;

		// Only a JSpaceshipMovement found on a parent receives the values: max speed is twice the
		// speed, and the damping is accel times 0.005.
		if(move) {
			move.maxSpeed = speed * 2;
			move.speedDamp = accel * 0.005f;
		}
	}
	public override string GetDescription() {
		var str = string.Empty;
		str += "Speed : " + speed.ToString( "0" );
		str += "\nAccel : " + accel.ToString( "0" );
		str += "\nBoost : " + boostEnergy.ToString( "0" );
		return str;
	}

	IEnumerator IEnum_updateEngineSound() {
		r.audio_wind.Play();
		r.audio_engine.Play();

		var volumeFactor = 0f;
		// volumeFactor grows by fixedDeltaTime each fixed step, so the sound fades in over about
		// one second before the loop below takes over.
		while(volumeFactor <= 1) {
			volumeFactor += Time.fixedDeltaTime;
			var input = move.input;
			// A speed of 1000 and an accelVal of 0.2 give t = 0.5 + 0.3 = 0.8, which puts the wind
			// pitch at 1.8.
			var t = move.velLocalXY.magnitude * 0.0005f + move.accelVal * 1.5f;
			r.audio_wind.pitch = Mathf.Lerp(1, 2, t);
			r.audio_wind.volume = Mathf.Lerp(0.2f, 1, t) * volumeFactor;
			r.audio_engine.pitch = Mathf.Lerp(r.audio_engine.pitch, Mathf.Lerp(0.1f, 0.5f, t), 0.2f);
			r.audio_engine.volume = Mathf.Lerp(0.2f, 2f, t) * volumeFactor;
			// Only braking (negative accelVal) feeds the four front jets; an accelVal of -0.1
			// gives 15, which SetJet caps at 10.
			var brakeAmount = Mathf.Clamp(-move.accelVal * 150, 0, 30);
			SetJet(r.jet_flb, input.x *  0.05f + input.y *  0.05f + brakeAmount);
			SetJet(r.jet_flt, input.x *  0.05f + input.y * -0.05f + brakeAmount);
			SetJet(r.jet_frb, input.x * -0.05f + input.y *  0.05f + brakeAmount);
			SetJet(r.jet_frt, input.x * -0.05f + input.y * -0.05f + brakeAmount);
			SetJet(r.jet_blb, input.x *  0.05f + input.y *  0.05f);
			SetJet(r.jet_brb, input.x * -0.05f + input.y *  0.05f);
			SetJet(r.jet_blt, input.x *  0.05f + input.y * -0.05f);
			SetJet(r.jet_brt, input.x * -0.05f + input.y * -0.05f);
			SetJet(r.jet_main, Mathf.Clamp(move.accelVal * 40, 0, 10));
			r.flare_jetMain.brightness = Mathf.Clamp(move.accelVal * 4, 0, 3);
			yield return new WaitForFixedUpdate();
		}

		// After the fade-in, updates run every 0.1 seconds at full volume scale, with a slightly
		// higher minimum volume.
		while(true) {
			var input = move.input;
			var t = move.velLocalXY.magnitude * 0.0005f + move.accelVal * 1.5f;
			r.audio_wind.pitch = Mathf.Lerp(1, 2, t);
			r.audio_wind.volume = Mathf.Lerp(0.3f, 1, t);
			// Engine pitch moves 20% of the way toward its target on each update, which smooths
			// sudden changes.
			r.audio_engine.pitch = Mathf.Lerp(r.audio_engine.pitch, Mathf.Lerp(0.1f, 0.5f, t), 0.2f);
			r.audio_engine.volume = Mathf.Lerp(0.3f, 2f, t);
			var brakeAmount = Mathf.Clamp(-move.accelVal * 150, 0, 30);
			SetJet(r.jet_flb, input.x *  0.05f + input.y *  0.05f + brakeAmount);
			SetJet(r.jet_flt, input.x *  0.05f + input.y * -0.05f + brakeAmount);
			SetJet(r.jet_frb, input.x * -0.05f + input.y *  0.05f + brakeAmount);
			SetJet(r.jet_frt, input.x * -0.05f + input.y * -0.05f + brakeAmount);
			SetJet(r.jet_blb, input.x *  0.05f + input.y *  0.05f);
			SetJet(r.jet_brb, input.x * -0.05f + input.y *  0.05f);
			SetJet(r.jet_blt, input.x *  0.05f + input.y * -0.05f);
			SetJet(r.jet_brt, input.x * -0.05f + input.y * -0.05f);
			SetJet(r.jet_main, Mathf.Clamp(move.accelVal * 40, 0, 10));
			r.flare_jetMain.brightness = Mathf.Clamp(move.accelVal * 4, 0, 3);
			yield return new WaitForSeconds(0.1f);
		}
	}
	/// <summary>
	/// Start speed is clamped to 0..10 and emission is ten times that value, also capped at 10, so
	/// any value of 1 or more gives full emission; input of (1, 1) gives flb 0.1 speed and emission
	/// 1.
	/// </summary>
	void SetJet(ParticleSystem ptc, float ptcStartSpeed) {
		ptc.startSpeed = Mathf.Clamp(ptcStartSpeed, 0, 10);
		ptc.emissionRate = Mathf.Clamp(ptcStartSpeed * 10, 0, 10);
	}
}
