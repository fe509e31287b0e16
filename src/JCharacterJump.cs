/*
 * Turns the on-screen jump button into jumps, wall climbs and ledge hangs. A press on the ground
 * restarts a delayed jump coroutine, and the press counts as a power jump when it comes within 0.2
 * s of the last release. With fists equipped, that coroutine sets JCharacterMovement's jump timer
 * and picks an animation plus forward and upward speeds from four forward raycasts. Other weapons
 * go through a plain Jump, which is sent as an RPC to all clients when connected. A wall climb
 * also starts the ledge checker, which can pin the kinematic rigidbody to a ledge and later
 * release it through a pull-up or another jump coroutine.
 */
using UnityEngine;
using System.Collections;

public class JCharacterJump : Photon.MonoBehaviour
{
	/// <summary>
	/// Layers hit by every obstacle raycast in IEnum_jump, including the downward gap check ahead
	/// of a running jump.
	/// </summary>
	public LayerMask layerMask_forJump;

    /// <summary>
    /// Assigned only in Start for a local, controllable character. Both coroutines read
    /// joystick.move, and they are only reached from the button handler wired up in that same
    /// branch.
    /// </summary>
    Joystic joystick;

	JCharacterMovement movement;
    JCharacterHealth health;
	TpsWeaponManager weaponManager;
    Animator anim;
    /// <summary>
    /// Scales the impulse that movement.Jump applies and is what the RPC sends. Nothing in this
    /// class sets it to anything other than 0.5, and it is reset to 0.5 after each non-fist jump.
    /// </summary>
    float jumpInput = 0.5f;


    /// <summary>
    /// Set by the ledge checker when a ledge is caught. IEnum_jump reads it to give a hanging
    /// character the strongest wall jump, 5 up, and then clears it.
    /// </summary>
    public bool isOnLedge = false;
    [HideInInspector]
    public bool isSprint = false;
    [HideInInspector]
    public bool isCrouch = false;

	/// <summary>
	/// Time of the last button release on the ground. A press within 0.2 s of it is a double tap:
	/// release at 3.00 and press at 3.15 gives 0.15 &lt; 0.2, so a power jump.
	/// </summary>
	private float time_lastJumpBtnRelease;


	void Awake()
	{
		movement = GetComponent<JCharacterMovement>();
        health = GetComponent<JCharacterHealth>();
		weaponManager = GetComponent<TpsWeaponManager>();
        anim = GetComponentInChildren<Animator>();
	}

	void Start()
	{
		JCharacter character = GetComponent<JCharacter>();

        // Only a local, controllable character subscribes to the button. Remote copies jump only
        // when Rpc_jump arrives.
        if (character.isLocal && character.canControl)
        {
            joystick = Object.FindObjectOfType<Joystic>();

            // UIEventListener's onPress fires with isPressed true on press down and false on
            // release, so one handler covers both edges.
            UIEventListener.Get(joystick.btn_jump).onPress += OnPress_jump;
        }
	}


	void OnPress_jump(GameObject go, bool isPressed)
	{
		// Off the ground, both edges are ignored, so releases in the air never feed the double-tap
		// timer.
		if(!movement.onGround)
            return;

		if(isPressed)
		{
			if(Time.time - time_lastJumpBtnRelease < 0.2f)
			{
                // Stopping by name before starting keeps a single pending jump, so a second quick
                // press replaces the first one instead of queuing another. StopCoroutine(string)
                // only finds coroutines that were started with the string overload.
                StopCoroutine("IEnum_jump");
        		StartCoroutine("IEnum_jump", true);
			}
			else
			{
                StopCoroutine("IEnum_jump");
        		StartCoroutine("IEnum_jump", false);
			}
		}
		else
		{
			time_lastJumpBtnRelease = Time.time;
		}
	}


    IEnumerator IEnum_jump(bool isPowerJump)
    {
        // This delay matches the double-tap window, so a second press can cancel a pending normal
        // jump. Press at 0.00 starts a normal jump due at 0.20; release at 0.10 and press at 0.18
        // gives 0.08 < 0.2, so the normal jump is replaced by a power jump that fires at 0.38.
        yield return new WaitForSeconds(0.2f);

        movement.jumpEndTime = 0.5f;    // 점프 후에는 기본적으로 0.5초간 점프 중 상태가 지속된다.
        movement.onGround = false;      // jumpEndTime가 0보다 큰 동안에는 점프로 판정된다.

        if(weaponManager.weapon.type == (int)ItemInfo.Type.Fist)
        {
            // The four 1 m forward rays sit 0.3, 0.8, 1.5 and 2.2 above the feet. Low, middle and
            // high all hit means a wall to climb. Low and middle hit without high means a
            // waist-high obstacle. Anything else means open ground.
            bool isHit_low = Physics.Raycast(transform.position + Vector3.up * 0.3f, transform.forward, 1f, layerMask_forJump) ? true : false;
            bool isHit_middle = Physics.Raycast(transform.position + Vector3.up * 0.8f, transform.forward, 1f, layerMask_forJump) ? true : false;
            bool isHit_high = Physics.Raycast(transform.position + Vector3.up * 1.5f, transform.forward, 1f, layerMask_forJump) ? true : false;
            bool isHit_above = Physics.Raycast(transform.position + Vector3.up * 2.2f, transform.forward, 1f, layerMask_forJump) ? true : false;

            print((isHit_low.ToString() + "/" + isHit_middle.ToString() + "/" + isHit_high.ToString()));


            // A near-zero stick means a standing jump, whatever the rays hit.
            if (joystick.move.magnitude < 0.1f) // 제자리 점프일 경우
            {
                // Stamina must be strictly above 20 and is reduced by 20. At exactly 20 the weak
                // jump runs, with up speed 7 instead of 10.
                if (isPowerJump && health.stamina > 20f)     // 강한 점프
                {
                    // The blend time grows with rigidbody speed but is floored at 0.01. For
                    // example, speed 5 gives 0.05.
                    anim.CrossFade("JumpHigh", Mathf.Max(0.01f, rigidbody.velocity.magnitude * 0.01f));
                    movement.AddSpeed(movement.speedXZ * 6f, 10f);
                    health.stamina -= 20f;
                }
                else // 약한 점프
                {
                    anim.CrossFade("JumpHigh", Mathf.Max(0.01f, rigidbody.velocity.magnitude * 0.01f));
                    movement.AddSpeed(movement.speedXZ * 6f, 7f);
                }
            }
            else if (isHit_low && isHit_middle && isHit_high)        // 낮은 장애물을 만났을 때
            {
                // Restarting the checker lets each climb attempt look for a ledge from scratch
                // while the character rises.
                StopCoroutine("IEnum_checkForLedge");
                StartCoroutine("IEnum_checkForLedge");

                // The value is divided by the current state's length, so the blend lasts about 0.1
                // s. For example, a 2 s state gets 0.05.
                anim.CrossFade("climb_walljump", 0.1f / anim.GetCurrentAnimatorStateInfo(0).length);

                // Each wall-jump case passes gravity 3, so the climb is a slow rise. The hanging
                // case goes highest (5), then a blocked top (4), then the rest (2).
                if (isOnLedge)      // 매달려 있던 상태일 경우
                {
                    isOnLedge = false;
                    movement.AddSpeed(0f, 5f, 3f);                
                }
                else if(isHit_above) // 머리 위에 장애물이 있을 경우
                {
                    movement.AddSpeed(0f, 4f, 3f);
                }
                else                // 그 외의 경우
                {
                    movement.AddSpeed(0f, 2f, 3f);
                }

                // 플레이어의 y속도가 감소하다가 음수가 될 때까지 대기
                while (rigidbody.velocity.y > -0.3f)
                {
                    // The velocity is checked after each physics step. The zero-speed AddSpeed
                    // that follows restores gravity 25 and also clears the added forward and
                    // upward speed.
                    yield return new WaitForFixedUpdate();
                }

                // AddSpeed()를 호출해서 중력을 변화시킴
                movement.AddSpeed(0f, 0f, 25f);
            }
            else if (isHit_low && isHit_middle && !isHit_high)            // 중간 장애물을 만났을 때
            {
                // The vault has no forward boost. The two-argument AddSpeed resets gravity to 25.
                anim.CrossFade("Rifle_Climb_1m", 0.05f);
                movement.AddSpeed(0f, 8f);
            }
            else 
            {
                // A slow character gets a stamina-based jump: power needs stamina above 30 and
                // costs 30. Forward speed is speedXZ×2 plus 0.4 of the rigidbody speed, so speedXZ
                // 1 at speed 5 gives 4.
                if(movement.speedXZ < 1.2f)
                {
                    if(isPowerJump && health.stamina > 30f)     // 강한 점프
                    {
                        anim.CrossFade("JumpRunStart_LU", Mathf.Max(0.05f, rigidbody.velocity.magnitude * 0.05f));
                        movement.AddSpeed(movement.speedXZ * 2f + rigidbody.velocity.magnitude * 0.4f, 10f);
                        health.stamina -= 30f;
                    }
                    else                                        // 약한 점프
                    {
                        anim.CrossFade("JumpRunStart_LU", Mathf.Max(0.05f, rigidbody.velocity.magnitude * 0.05f));
                        movement.AddSpeed(movement.speedXZ * 2f + rigidbody.velocity.magnitude * 0.4f, 7f);
                    }
                }
                else                                            // 일반 점프
                {
                    anim.CrossFade("JumpRunStart_LU", Mathf.Max(0.05f, rigidbody.velocity.magnitude * 0.05f));
                    // This ray starts 2 m ahead and 0.3 up, then looks 1.5 m down. Ground there
                    // gives the lower jump (7); a gap gives the higher one (10).
                    bool isHit_bottom = Physics.Raycast(transform.position + transform.forward * 2f + Vector3.up * 0.3f, Vector3.down, 1.5f, layerMask_forJump) ? true : false;

                    if(isHit_bottom)
                        movement.AddSpeed(movement.speedXZ * 3f, 7f);
                    else
                        movement.AddSpeed(movement.speedXZ * 3f, 10f);
                }
            }
        }
        else
        {
            // Only the owner sends the RPC, and PhotonTargets.All includes the sender, so the
            // owner also jumps through Rpc_jump. Offline, the jump is applied directly.
            if(PhotonNetwork.connected)
            {
                if(photonView.isMine)
                {
                    photonView.RPC("Rpc_jump", PhotonTargets.All, jumpInput);
                }
            }
            else
            {
                movement.Jump(jumpInput, true);
                anim.CrossFade("JumpStart", 0.05f);    
            }

            joystick.SetZoomZero();
            jumpInput = 0.5f;
        }

        print("jump enum end");
    }

    /// <summary>
    /// The owner, or an offline character, gets a real upward impulse. Remote copies call Jump with
    /// false, which adds no velocity and only sets the airborne state for 0.4 s.
    /// </summary>
    [RPC]
    void Rpc_jump(float jumpInput)
    {
        if(photonView.isMine || !PhotonNetwork.connected)
        {
            movement.Jump(jumpInput, true);
            anim.CrossFade("JumpStart", 0.05f);
        }
        else
        {
            movement.Jump(jumpInput, false);
            anim.CrossFade("JumpStart", 0.05f);
        }
    }

    /// <summary>
    /// These are fields, so the last hits survive between loop passes. They are cleared at the
    /// start of each check.
    /// </summary>
    RaycastHit hit_above;
    RaycastHit hit_top;
    public LayerMask layerMask_forLedge;

    IEnumerator IEnum_checkForLedge()
    {
        hit_above = new RaycastHit();
        hit_top = new RaycastHit();

        // The wait lets the wall jump lift the character before ledge tests begin.
        yield return new WaitForSeconds(0.3f);

        while(true)
        {
            // 디버깅
            Debug.DrawRay(transform.position + Vector3.up * 2f, transform.forward * 30f, Color.red);
            Debug.DrawRay(transform.position + Vector3.up * 1.8f, transform.forward * 30f, Color.blue);

            // Rays at 2.0 and 1.8 m test whether the wall ends between those heights.
            bool isHit_above = Physics.Raycast(transform.position + Vector3.up * 2f, transform.forward, out hit_above, 1f, layerMask_forLedge) ? true : false;
            bool isHit_top = Physics.Raycast(transform.position + Vector3.up * 1.8f, transform.forward, out hit_top, 1f, layerMask_forLedge) ? true : false;

            // 높이 체크 시 위상차가 0.1을 넘을 경우
            float dist_hitAbove = (hit_above.point - new Vector3(transform.position.x, hit_above.point.y, transform.position.z)).magnitude;
            // Both hit points are flattened to the character's height, so only horizontal reach is
            // compared. Upper 0.9 against lower 0.7 gives 0.2 > 0.1, which means the wall steps
            // back above 1.8 m.
            float dist_hitTop = (hit_top.point - new Vector3(transform.position.x, hit_top.point.y, transform.position.z)).magnitude;

            if( (!isHit_above && isHit_top) || (dist_hitAbove - dist_hitTop > 0.1f) ) // 높이 체크를 통해서 매달릴 수 있을 때
            {
                // Kinematic with no gravity holds the body in place. AddSpeed clears any added
                // speed that remains.
                isOnLedge = true;
                rigidbody.isKinematic = true;
                rigidbody.useGravity = false;
                movement.AddSpeed(0f, 0f, 25f);

                anim.CrossFade("climb_catch", 0.1f / anim.GetCurrentAnimatorStateInfo(0).length);

                // The character turns to face into the wall and is placed so the lower ray's hit
                // is 1.8 m above the feet, with the body 0.5 m back from the wall.
                rigidbody.MoveRotation(Quaternion.LookRotation(-hit_top.normal));
                rigidbody.MovePosition(hit_top.point - Vector3.up * 1.8f - transform.forward * 0.5f);
                

                // This pause lets the catch animation play before sideways input is read.
                yield return new WaitForSeconds(0.3f);


                float input_h = 0f;
                while(true) // 매달려 있는 구간
                {
                    RaycastHit hit_l = new RaycastHit();
                    RaycastHit hit_r = new RaycastHit();

                    // 디버깅
                    Debug.DrawRay(transform.position + Vector3.up * 1.8f + transform.right * -0.5f, transform.forward * 30f, Color.red);
                    Debug.DrawRay(transform.position + Vector3.up * 1.8f + transform.right * 0.5f, transform.forward * 30f, Color.red);

                    // The left, right and centre rays are all 1.8 m up. The side rays are offset
                    // 0.5 m along transform.right.
                    Ray ray_l = new Ray(transform.position + Vector3.up * 1.8f + transform.right * -0.5f, transform.forward);
                    Ray ray_r = new Ray(transform.position + Vector3.up * 1.8f + transform.right * 0.5f, transform.forward);
                    Ray ray_t = new Ray(transform.position + Vector3.up * 1.8f, transform.forward);
                    Physics.Raycast(ray_l, out hit_l, 1f, layerMask_forLedge);
                    Physics.Raycast(ray_r, out hit_r, 1f, layerMask_forLedge);
                    isHit_top = Physics.Raycast(ray_t, out hit_top, 1f, layerMask_forLedge) ? true : false;

                    if(isHit_top)
                    {                        
                        rigidbody.MoveRotation(Quaternion.LookRotation(-hit_top.normal));

                        // A side ray reaching more than 0.05 further than the centre ray means the
                        // ledge face ends on that side, so movement toward it is blocked. If the
                        // left side ends, x of -40 becomes Max(0, -40) = 0, and only rightward
                        // input passes.
                        if(Vector3.Distance(ray_l.origin, hit_l.point) > Vector3.Distance(ray_t.origin, hit_top.point) + 0.05f )
                        {
                            input_h = Mathf.Max(0f, joystick.move.x);
                        }
                        else if(Vector3.Distance(ray_r.origin, hit_r.point) > Vector3.Distance(ray_t.origin, hit_top.point) + 0.05f)
                        {
                            input_h = Mathf.Min(0f, joystick.move.x);
                        }
                        else
                        {
                            input_h = joystick.move.x;
                        }

                        // Each physics step moves the character input×0.0005 sideways, so x 100
                        // gives 0.05 m.
                        rigidbody.MovePosition(rigidbody.position + transform.right * input_h * 0.0005f );
                        // Each step, Right moves 20% of the way toward input×0.02.
                        anim.SetFloat("Right", Mathf.Lerp(anim.GetFloat("Right"), input_h * 0.02f, 0.2f));

                        // 위로 입력하면 매달리기를 해제
                        if(joystick.move.y > 100f)
                        {
                            // If something is still in front at 2 m, the wall continues upward.
                            // Physics is restored and a fresh jump runs. isOnLedge stays true, so
                            // a climb from that jump uses the strongest wall jump.
                            if(Physics.Raycast(transform.position + Vector3.up * 2f, transform.forward, 1f, layerMask_forLedge))
                            {
                                rigidbody.isKinematic = false;
                                rigidbody.useGravity = true;
                                StartCoroutine("IEnum_jump", false);
                                
                                break;                
                            }
                            else
                            {
                                // With nothing above, the character pulls up onto the ledge:
                                // forward 4, up 8.
                                isOnLedge = false;
                                rigidbody.isKinematic = false;
                                rigidbody.useGravity = true;

                                anim.CrossFade("LedgeUp", 0.1f / anim.GetCurrentAnimatorStateInfo(0).length);
                                movement.AddSpeed(4f, 8f);

                                break;
                            }
                        }      
                    }   

                    yield return new WaitForFixedUpdate();
                }

                // Once the hang ends, the whole check ends.
                break;
            }
            else if(!isHit_above && !isHit_top)                        // 앞에 장애물이 없을 때
            {
                // An open front while airborne gives the same pull-up as the hang.
                isOnLedge = false;
                rigidbody.isKinematic = false;
                rigidbody.useGravity = true;

                anim.CrossFade("LedgeUp", 0.1f / anim.GetCurrentAnimatorStateInfo(0).length);
                movement.AddSpeed(4f, 8f);
                break;
            }

            // Landing ends the search without catching anything.
            if(movement.onGround)
            {
                break;
            }

            yield return new WaitForFixedUpdate();
        }

        print("coroutine end.." + movement.jumpEndTime);
    }
}
