/*
 * Moves the character's rigidbody from animation root motion plus script-added speeds, and tracks
 * whether it is on the ground. FixedUpdate counts jumpEndTime down and sphere-casts for ground
 * only after it runs out; on landing it resets the added speeds and gravity. Move, called from
 * TpsAniControl.OnAnimatorMove, uses onGround to choose between root-motion velocity with friction
 * and an airborne velocity built from speedXZ, additionalSpeedForward and additionalVelY, pulled
 * down by gravity. JCharacterJump writes this shared state through AddSpeed, Jump and direct field
 * access.
 */
using UnityEngine;

public class JCharacterMovement : MonoBehaviour
{
    public LayerMask layerMask_forGroundCheck;

    public bool onGround = false;

    [HideInInspector]
    public float jumpEndTime = 0f;          // 점프 후 남은 시간

    [SerializeField]
    private PhysicMaterial zeroFrictionMaterial = null;
    [SerializeField]
    private PhysicMaterial highFrictionMaterial = null;

    private TpsAniControl ani;
    private Animator anim;
    private Vector3 moveInput = Vector3.zero;
    private Vector3 lookingPos = Vector3.zero;
    private Quaternion lookRot;
    private Ray ray;
    private CapsuleCollider col;
    private TpsInput input;
    /// <summary>
    /// Marks an airborne state forced by the jump timer, so losing ground then does not copy the
    /// rigidbody's vertical velocity.
    /// </summary>
    private bool isJumping = false;
    /// <summary>
    /// Used as the horizontal speed while airborne. UpdateState_noEquip derives it from input
    /// scaled by 0.0085.
    /// </summary>
    public float speedXZ = 0f;

    public Vector3 additionaVel = Vector3.zero; // 움직임에 추가되는 속력
    public float additionalVelY = 0f;           // y축으로 추가되는 속력

    /// <summary>
    /// Added along transform.forward in both grounded and airborne velocity. Landing clears it.
    /// </summary>
    public float additionalSpeedForward = 0f;   // 순간순간 감속하는 앞으로 나가는 속력

    public float jumpPower = 12f;
    /// <summary>
    /// Rate per second at which additionalVelY drops while airborne. Landing and two-argument
    /// AddSpeed restore 25.
    /// </summary>
    public float gravity = 25f;

    void Awake()
    {
        input = GetComponent<TpsInput>();

        ani = GetComponentInChildren<TpsAniControl>();
        anim = GetComponentInChildren<Animator>();
        col = GetComponent<CapsuleCollider>();

        // 리지드바디의 x,y,z축 회전 제한을 건다.
        rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
    }

    void FixedUpdate()
    {
        jumpEndTime -= Time.fixedDeltaTime; // 점프 후 남은 시간 줄이기

        if (jumpEndTime > 0f) // 점프 후에 onGround == false
        {      
            // While the timer runs, onGround is forced false even if ground is under the feet, so
            // a jump is not cancelled on its first step.
            if (onGround)
            {
                onGround = false;
                isJumping = true;
            }
        }
        else                 // 점프 시간이 지났을 때에만 땅 체크함
        {
            // A sphere of radius 0.3 sweeps 1.05 down from 1 m up, so it touches surfaces up to
            // about 0.35 below the pivot.
            ray = new Ray(transform.position + Vector3.up, -Vector3.up);

            if (Physics.SphereCast(ray, 0.3f, 1.05f, layerMask_forGroundCheck))     // 땅에 닿은 상태 체크
            {
                if (!onGround)
                {
                    onGround = true;
                    isJumping = false;
                    additionalSpeedForward = 0f;    // 점프해서 떨어질때 계속 증가된 2f를 0으로 줄여준다.
                    additionalVelY = 0f;            // 점프해서 떨어질때 마지막 점프속도를 초기화해준다. 
                    gravity = 25f;
                }
            }
            else if (!isJumping && onGround)                                    // 점프중이 아닐 때 땅에서 떨어지면
            {
                onGround = false;
                additionalVelY = rigidbody.velocity.y;
            }
        }
    }

    // 상태에 따라서 애니메이션과 리지드바디의 회전량을 업데이트
    public void UpdateState(Vector3 moveInput, Vector3 lookingPos)
    {
        // The input eases in at 7×deltaTime per frame, which at 60 fps covers about 12% of the
        // gap.
        this.moveInput = Vector3.Lerp(this.moveInput, moveInput, Time.deltaTime * 7f);
        this.lookingPos = lookingPos;

        ani.UpdateState(
                        transform.InverseTransformDirection(this.moveInput),
                        0,                       
                        rigidbody.velocity.y,
                        0,
                        onGround);

        // 월드 좌표 기준으로 굴림
        lookRot = Quaternion.Lerp(lookRot, Quaternion.LookRotation(
           new Vector3(lookingPos.x, transform.position.y, lookingPos.z) - transform.position), Time.deltaTime * 10f);

        // The target is lookingPos flattened to the character's height, so the body only yaws. It
        // eases at 10×deltaTime per frame.
        rigidbody.MoveRotation(lookRot);
    }

    // 전투모드중이 아닐 때의 움직임
    public void UpdateState_noEquip(Vector3 moveInput, Vector3 input, Vector3 camForward)
    {
        this.moveInput = moveInput;

        if(input.sqrMagnitude > 0f) // 입력이 있을 때만 캐릭터를 회전한다.
        {
            // 월드 좌표 기준으로 굴림
            lookRot = Quaternion.Slerp(lookRot, Quaternion.LookRotation(new Vector3(camForward.x, 0f, camForward.z)) * Quaternion.LookRotation(input), Time.deltaTime * 5f);
            // The camera's flat heading is combined with the input direction, so input is
            // camera-relative.
            rigidbody.MoveRotation(lookRot); 
        }

        // On the ground, speed eases at 2×deltaTime; in the air it follows input at once. Input
        // magnitude 100 gives 0.85.
        speedXZ = onGround? Mathf.Lerp(speedXZ, (input * 0.0085f).magnitude, Time.deltaTime * 2f) : (input * 0.0085f).magnitude;

        ani.UpdateState(
                        transform.InverseTransformDirection(rigidbody.velocity),
                        speedXZ,
                        rigidbody.velocity.y,
                        0, //angularVel,
                        onGround);
    }

    /// <summary>
    /// The value becomes the velocity itself, unscaled by time.
    /// </summary>
    public void UpdateState_onLadder(Vector3 deltaPosition)
    {
        rigidbody.velocity = deltaPosition;
    }

    // 애니메이션의 변화량으로 리지드바디를 움직이게 한다.
    public void Move(Vector3 deltaPosition)
    {
        // 리지드바디가 없으면 작동하지 않는다.
        if (!rigidbody) return;

        // 지면에 닿아있는 상태라면 움직이는 동안은 미끄러지지 않게 free friction을 이용하고
        if (onGround)
        {
            // Auto-moving uses zero friction, so collider friction does not resist the velocity
            // set here.
            if(input.isAutoMoving)          // 자동으로 움직일 때
            {
                if (collider.material != zeroFrictionMaterial)
                    collider.material = zeroFrictionMaterial;

                // Root-motion displacement becomes a velocity, so 0.02 m in 0.0167 s gives 1.2
                // m/s. The rigidbody keeps its own y velocity.
                Vector3 velocity = deltaPosition / Time.deltaTime;

                rigidbody.velocity = new Vector3(velocity.x, rigidbody.velocity.y, velocity.z) + transform.forward * additionalSpeedForward;
            }
            else if (deltaPosition.sqrMagnitude > 1e-07f)            
            {
                // The 1e-07 threshold on squared length is about 0.0003 m per frame.
                if (collider.material != highFrictionMaterial)
                    collider.material = highFrictionMaterial;

                Vector3 velocity = deltaPosition / Time.deltaTime;

                rigidbody.velocity = new Vector3(velocity.x, rigidbody.velocity.y, velocity.z) + transform.forward * additionalSpeedForward;
            }
            else if (collider.material != highFrictionMaterial)     // 끊어가는 이동모션이었다 해도 애니메이션이 모두 끝나는 동안에는 last 이동방향으로 나가야 한다
            {
                // With no motion, high friction makes the character stop rather than slide.
                collider.material = highFrictionMaterial;
            }
        }
        // 그렇지 않은 경우엔 미끄러지게 하고
        else
        {           
            if(collider.material != zeroFrictionMaterial)
                collider.material = zeroFrictionMaterial;

            if(rigidbody.useGravity)
            {
                // Clamped at -50. For example, 10 with gravity 25 and deltaTime 0.02 gives 9.5.
                additionalVelY = Mathf.Max(-50f, additionalVelY - Time.deltaTime * gravity);
            }
            else
            {
                // With gravity off, for example during a kinematic hang, this tracks the body's
                // own y velocity so a later fall starts from it.
                additionalVelY = rigidbody.velocity.y;
            }

            
            Vector3 velocity = deltaPosition / Time.deltaTime;
            // The whole velocity is replaced. Horizontal motion follows transform.forward only,
            // and vertical motion is the root-motion y plus additionalVelY.
            rigidbody.velocity = transform.forward * (speedXZ + additionalSpeedForward) + Vector3.up * (velocity.y + additionalVelY);
        }
    }

    /// <summary>
    /// The two-argument form resets gravity to 25. The three-argument form keeps a custom value,
    /// such as 3 during a climb, until landing or another call restores it.
    /// </summary>
    public void AddSpeed(float forward, float up)
    {
        additionalVelY = up;
        additionalSpeedForward = forward;

        gravity = 25f;
    }


    public void AddSpeed(float forward, float up, float gravity)
    {
        additionalVelY = up;
        additionalSpeedForward = forward;

        this.gravity = gravity;

    }


    /// <summary>
    /// Each posture puts the center at half the height, so the capsule's bottom stays at the pivot.
    /// </summary>
    public void Prone()
    {
        col.height = 0.5f;
        col.center = new Vector3(0f, 0.25f, 0f);
    }

    public void Crouch()
    {
        col.height = 1.2f;
        col.center = new Vector3(0, 0.6f, 0f);
    }

    public void StandUp()
    {
        col.height = 1.8f;
        col.center = new Vector3(0f, 0.9f, 0f);
    }

    /// <summary>
    /// A local jump adds jumpPower×jumpInput upward, so 12×0.5 gives 6.
    /// </summary>
    public void Jump(float jumpInput, bool isLocalPlayer)
    {
        onGround = false;

        if(isLocalPlayer)
        {
            rigidbody.velocity += transform.up * jumpPower * jumpInput;
            jumpEndTime = 0.2f;
        }
        else
        {
            jumpEndTime = 0.4f;
        }
        
    }
}
