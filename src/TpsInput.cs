/*
 * Per-character input controller. In Start, only a local, controllable character finds the camera,
 * camera root and joystick and hooks the joystick buttons through UIEventListener; OnDestroy
 * unhooks them. Update turns joystick or keyboard input into movement for JCharacterMovement and
 * copies movement and camera forward to CharacterNetControl. LateUpdate then picks the IK path:
 * controlled, local only, or remote from networked aim. The dodge button starts a slide when held
 * for 0.15 s and a forward dodge on a quick double tap.
 */
using UnityEngine;
using System.Collections;
using RootMotion.FinalIK;

public class TpsInput : Photon.MonoBehaviour
{
	TpsCam tpsCam;
	TpsCamRoot tpsCamRoot;
	Joystic joystick;
	JCharacterMovement controller;
	JCharacterHealth health;
	CharacterNetControl net;
	TpsWeaponManager weaponManager;
	TpsIkControl ikControl;
	TpsAniControl ani;
	Animator anim;
	bool isLocal;
	bool canControl;

	public bool isOnLadder;
	public bool isAutoMoving;

	void Awake ()
	{
		controller = GetComponent<JCharacterMovement>();
		health = GetComponent<JCharacterHealth>();
		net = GetComponent<CharacterNetControl>();
		weaponManager = GetComponent<TpsWeaponManager>();
		ikControl = GetComponentInChildren<TpsIkControl> ();
		ani = GetComponentInChildren<TpsAniControl> ();
		anim = GetComponentInChildren<Animator>();
	}


	void Start ()
	{
		isLocal = GetComponent<JCharacter>().isLocal;
		canControl = GetComponent<JCharacter>().canControl;
		// For any other character joystick stays null, which is why OnDestroy checks it.
		if (isLocal && canControl) {
			tpsCam = FindObjectOfType<TpsCam>();
			tpsCamRoot = FindObjectOfType<TpsCamRoot>();
			joystick = FindObjectOfType<Joystic> ();
			UIEventListener.Get (joystick.btn_fire).onPress += OnPress_fire;
			UIEventListener.Get (joystick.btn_reload).onClick += OnClick_reload;
			UIEventListener.Get (joystick.btn_sprint).onPress += OnPress_sprint;
			UIEventListener.Get (joystick.btn_crouchBg.gameObject).onClick += OnClick_crouchAndProne;
			UIEventListener.Get (joystick.btn_dodge.gameObject).onPress += OnPress_dodge;
		}
	}

	void OnDestroy ()
	{
		//This object may destroy earlier than joystick
		if (joystick) {
			if (UIEventListener.Get(joystick.btn_fire).onPress != null)
				UIEventListener.Get (joystick.btn_fire).onPress -= OnPress_fire;
			if (UIEventListener.Get(joystick.btn_reload).onClick != null)
				UIEventListener.Get (joystick.btn_reload).onClick -= OnClick_reload;
			if (UIEventListener.Get(joystick.btn_sprint).onPress != null)
				UIEventListener.Get (joystick.btn_sprint).onPress -= OnPress_sprint;
			if (UIEventListener.Get(joystick.btn_crouchBg.gameObject).onClick != null)
				UIEventListener.Get (joystick.btn_crouchBg.gameObject).onClick -= OnClick_crouchAndProne;
			if (UIEventListener.Get (joystick.btn_dodge.gameObject).onPress != null) {
				UIEventListener.Get (joystick.btn_dodge.gameObject).onPress -= OnPress_dodge;
			}
		}
	}

	/// <summary>
	/// Release time of the dodge button, used to spot a double tap.
	/// </summary>
	float time_lastDodgeBtnRelease;
	float time_dodgeStart;
	bool isSliding;
	public GameObject p_ptcSlidingDust;
	ParticleSystem ptc_ptcSlidingDust;
	public AudioClip audio_slide;

	void OnPress_dodge (GameObject go, bool isPressed)
	{
		if (isPressed) {
			// A press within 0.15 s of the last release, more than 0.5 s after the last dodge,
			// counts as a double tap. The transition is divided by the state length because
			// CrossFade takes a normalized duration: a 0.8 s state gives 0.25.
			if (Time.time - time_lastDodgeBtnRelease < 0.15f && Time.time-time_dodgeStart>0.5f) {
				time_dodgeStart = Time.time;
				StopCoroutine("IEnum_dodge");
				anim.CrossFade("Melee_Unarmed_dodge_forwards", 0.2f/anim.GetCurrentAnimatorStateInfo(0).length);
			} else {
				StopCoroutine("IEnum_dodge");
				// Restarting the coroutine means a slide begins only if the button is still held
				// after 0.15 s.
				StartCoroutine("IEnum_dodge");
			}
		} else {
			// Release cancels a pending slide and ends one in progress.
			StopCoroutine("IEnum_dodge");
			if (isSliding) {
				StopSliding();
			}
			time_lastDodgeBtnRelease = Time.time;
		}
	}

	IEnumerator IEnum_dodge ()
	{
		yield return new WaitForSeconds(0.15f);
		isSliding = true;
		anim.CrossFade("IdleSlideRoot", Mathf.Max(0.01f, 0.015f * rigidbody.velocity.magnitude));
		// The boost is speed × 1.8 clamped to 5..13: speed 2 gives 5, speed 4 gives 7.2, and speed
		// 10 gives 13.
		controller.AddSpeed(Mathf.Clamp(rigidbody.velocity.magnitude * 1.8f, 5, 13), 0);
		audio.clip = audio_slide;
		audio.volume = 0;
		audio.loop = true;
		audio.Play();
		float t = 0;
		// The dust effect is created on the first slide and reused after that.
		if (!ptc_ptcSlidingDust) {
			GameObject obj = Instantiate(p_ptcSlidingDust) as GameObject;
			obj.transform.parent = transform;
			obj.transform.localPosition = Vector3.zero;
			ptc_ptcSlidingDust = obj.GetComponent<ParticleSystem>();
		}
		while (true) {
			t+=Time.fixedDeltaTime;
			// The curve is scaled by speed × 0.3 - 0.5, so at speed 5 the factor is 1.0.
			audio.volume = curve_slide.Evaluate (t) * (rigidbody.velocity.magnitude * 0.3f - 0.5f);
			ptc_ptcSlidingDust.emissionRate = curve_slide.Evaluate (t) * 30;
			// The forward boost drops by 3 units per second of physics time.
			controller.additionalSpeedForward -= Time.fixedDeltaTime * 3;
			// The slide ends once speed falls below 3 after at least 0.5 s.
			if (rigidbody.velocity.magnitude < 3 && t>0.5f) {
				StopSliding();
				break;
			}
			yield return new WaitForFixedUpdate();
		}
	}

	void StopSliding ()
	{
		isSliding = false;
		audio.Stop();
		audio.volume = 1;
		audio.loop = false;
		if (ptc_ptcSlidingDust)
			ptc_ptcSlidingDust.emissionRate = 0;
		anim.CrossFade("IdleSlideRoot_standUp", 0.2f/anim.GetCurrentAnimatorStateInfo(0).length);
		controller.AddSpeed(0, 0);
	}

	void OnClick_crouchAndProne(GameObject go)
	{
		// Above 0.7 the button stands up, between 0.3 and 0.7 it crouches, and at 0.3 or below it
		// goes prone.
		if (joystick.crouchVal > 0.7f) {
			controller.StandUp();
		} else if (joystick.crouchVal > 0.3f) {
			controller.Crouch();
		} else {
			controller.Prone();
		}
	}
	public AnimationCurve curve_slide;

	void OnPress_fire (GameObject go, bool isPressed)
	{
		if (ani.isReloading) return;
		

		if (isPressed) {
			// Pistols, machine guns, shotguns and launchers fire on press without waiting for aim. Other
			// unlisted types fire only when aim IK weight is above 0.95.
			if (weaponManager.weapon.type == (int)ItemInfo.Type.Fist || weaponManager.weapon.type == (int)ItemInfo.Type.Knife) {//fist, knife
				weaponManager.weapon.MeleeAttack(true);
			}else if (weaponManager.weapon.type == (int)ItemInfo.Type.Rifle) {
			}else if (weaponManager.weapon.type == (int)ItemInfo.Type.Pistol ||weaponManager.weapon.type == (int)ItemInfo.Type.MachineGun||weaponManager.weapon.type == (int)ItemInfo.Type.ShotGun||weaponManager.weapon.type == (int)ItemInfo.Type.Launcher) {
				//여기는 발사만 ikWeight에 상관없이 하는 곳.
				weaponManager.weapon.RepeatingFire();

			}else if (weaponManager.weapon.type == (int)ItemInfo.Type.Grenade) {//grenade
				weaponManager.weapon.MeleeAttack(true);
			}else {
				if (ikControl.aimIk.solver.IKPositionWeight > 0.95f) {
					weaponManager.weapon.RepeatingFire();
				}
			}			

		} else {
			// On release, fist and knife end the melee. Rifle and launcher fire one shot only if
			// aim weight is above 0.95, grenades are thrown, and any other type stops repeat fire.
			if (weaponManager.weapon.type == (int)ItemInfo.Type.Fist) {
				weaponManager.weapon.MeleeAttack(false);
			}else if (weaponManager.weapon.type == (int)ItemInfo.Type.Rifle || weaponManager.weapon.type == (int)ItemInfo.Type.Launcher) {
				if (ikControl.aimIk.solver.IKPositionWeight > 0.95f) {
					weaponManager.weapon.SingleFire();
				}
			}else if (weaponManager.weapon.type == (int)ItemInfo.Type.Grenade) {//grenade
				weaponManager.weapon.ThrowGrenade();
			}else if (weaponManager.weapon.type == (int)ItemInfo.Type.Knife) {
				weaponManager.weapon.MeleeAttack(false);
			} else {
				weaponManager.weapon.Stop_repeatShot();
			}
		}
	}

	void OnClick_reload (GameObject go)
	{
		weaponManager.weapon.Reload();
	}

	void OnPress_sprint (GameObject go, bool isPressed)
	{
		// While isCrouch is set the sprint button is ignored entirely.
		if (isCrouch)
			return;
		if (isPressed) {
			// With a grenade equipped, sprint becomes a directional dodge. The signed angle from
			// straight up picks one of four 90° sectors: move (1,0) gives 90, DodgeR, and (0,-1)
			// gives 180, DodgeB.
			if (weaponManager.weapon.type == (int)ItemInfo.Type.Grenade) {
				if (joystick.isTouchMode) {
					if (joystick.fingerIdL != -1) {
						float degree = 0;
						if (joystick.move.x >= 0) {
							degree = Vector2.Angle(Vector2.up, joystick.move);
						} else {
							degree = -Vector2.Angle(Vector2.up, joystick.move);
						}
						
						if (degree > -45 && degree <= 45) {
							anim.CrossFade("DodgeF", 0.05f);
						} else if (degree > 45 && degree <= 135) {
							anim.CrossFade("DodgeR", 0.05f);
						} else if (degree > -135 && degree <= -45) {
							anim.CrossFade("DodgeL", 0.05f);
						} else {
							anim.CrossFade("DodgeB", 0.05f);

						}
					}
				}else{
					// Keyboard dodges need an almost pure axis; diagonal input triggers none.
					if(Input.GetAxis("Vertical")>0.9f && Mathf.Abs(Input.GetAxis("Horizontal"))<0.1f) {
						anim.CrossFade("DodgeF", 0.05f);
					}
					if (Input.GetAxis("Vertical") < -0.9f && Mathf.Abs(Input.GetAxis("Horizontal")) < 0.1f) {
						anim.CrossFade("DodgeB", 0.05f);
					}
					if (Input.GetAxis("Horizontal") > 0.9f && Mathf.Abs(Input.GetAxis("Vertical")) < 0.1f) {
						anim.CrossFade("DodgeR", 0.05f);
					}
					if (Input.GetAxis("Horizontal") < -0.9f && Mathf.Abs(Input.GetAxis("Vertical")) < 0.1f) {
						anim.CrossFade("DodgeL", 0.05f);
					}
				}
				
				
			} else {
				isSprint = true;
				joystick.SetZoomZero();
				joystick.ResetLeftClickPos();
			}
			
		} else {
			// Releasing with a grenade leaves isSprint as it was.
			if (weaponManager.weapon.type == (int)ItemInfo.Type.Grenade) {
				
			} else {
				isSprint = false;
				joystick.ResetLeftClickPos_afterSprint();
			}
		}
	}

	void OnPress_reload (GameObject go, bool isPressed)
	{
		if (ani.isReloading) return;
	}

	void KeyBoardCheck ()
	{
		// Left Shift sprints with any weapon, and it does not check isCrouch; only non-fist
		// weapons also reset zoom and the left click position.
		if (Input.GetKeyDown (KeyCode.LeftShift)) {
			if (weaponManager.weapon.type == (int)ItemInfo.Type.Fist) {
				isSprint = true;
			} else {
				isSprint = true;
				joystick.SetZoomZero();
				joystick.ResetLeftClickPos();
			}
		}
		if (Input.GetKeyUp (KeyCode.LeftShift)) {
			isSprint = false;
		}
	}


	[HideInInspector]
	public bool isSprint;
	[HideInInspector]
	public bool isCrouch;
	public bool isOnLedge;
	RaycastHit hit;

	float h;
	float v;
	Vector3 moveInput;
	void Update ()
	{
		if (!canControl)
			return;
		// Auto-move skips everything, while keyboard sprint is still read on ladders and ledges
		// before those returns.
		if (isAutoMoving) return;

		if (!joystick.isTouchMode)
			KeyBoardCheck ();


		if (isOnLadder)
			return;
		
		if (isOnLedge)
			return;
		if (!weaponManager.weapon)
			return;
		
		if (Input.GetKeyDown (KeyCode.R)) {
			weaponManager.weapon.Reload();
		}

		if (weaponManager.weapon.type == (int)ItemInfo.Type.Fist) {
			if (isSprint) {
				// Unarmed movement passes the raw stick, or the normalized stick × 300 while
				// sprinting. Its direction is built from the camera root's flattened forward and
				// right.
				moveInput = new Vector3 (joystick.move.x, 0, joystick.move.y).normalized * 300;
			} else{
				moveInput = new Vector3 (joystick.move.x, 0, joystick.move.y);
			}

			h = joystick.move.x *0.01f;
			v = joystick.move.y * 0.01f;

			Vector3 fwd = Vector3.Scale (tpsCamRoot.transform.forward, new Vector3 (1, 0, 1)).normalized;
			Vector3 moveDir = (v) * fwd + h * tpsCamRoot.transform.right;

			controller.UpdateState_noEquip (moveDir, moveInput, tpsCamRoot.transform.forward);
		} else {
			if (isSprint) {
				// Armed sprint drops strafing and eases forward input toward 2.
				h = 0;
				v = Mathf.Lerp(v, 2, Time.deltaTime * 6);
				moveInput = new Vector3 (joystick.move.x, 0, joystick.move.y).normalized * 300;
			} else {
				
				// With the crouch bar below 0.3 (prone), sideways input is dropped.
				if (joystick.crouchVal < 0.3f) {
					h = 0;
					v = joystick.move.y * 0.01f;
				} else {
					h = joystick.move.x * 0.01f;
					v = joystick.move.y * 0.01f;
				}
			}
			// The body is turned toward a point 100 units along the camera root's forward.
			Vector3 bodyForward = transform.position + tpsCamRoot.transform.forward * 100;
			Vector3 fwd = Vector3.Scale (tpsCamRoot.transform.forward, new Vector3 (1, 0, 1)).normalized;
			moveInput = (v) * fwd + h * tpsCamRoot.transform.right;

			controller.UpdateState (moveInput, bodyForward);
		}

		// When armed, net.move gets the world-space direction; when unarmed, it gets the
		// stick-based vector.
		net.move = moveInput;
		net.camForward = tpsCamRoot.transform.forward;
	}

	void FixedUpdate ()
	{
		if (isOnLadder && !isAutoMoving) {
			// Ladder climbing runs on the physics step, and animation speed follows the vertical
			// stick.
			controller.UpdateState_onLadder (new Vector3 (0, joystick.move.y * 0.015f, 0));
			anim.speed = joystick.move.y * 0.02f;
		}
	}

	void LateUpdate ()
	{
		if (canControl) {
			if (net) {
				// Both the network and IK get the aim point from the previous UpdateCam, since
				// UpdateIks_local refreshes it only afterwards.
				net.aimTargetPos = tpsCam.aimTargetPos;
			}
			ikControl.UpdateIks_local (tpsCam.aimTargetPos);
		} else if (isLocal) {
			// A local character without control still solves IK, using the aim solver's own
			// target.
			ikControl.UpdateIks ();
		} else {
			ikControl.UpdateIks_remote (net.aimTargetPos);
		}
	}
}
