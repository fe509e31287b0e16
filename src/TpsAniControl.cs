/*
 * Sits on the animated model and links its Animator with the parent character. It writes movement
 * values from JCharacterMovement to animator parameters and feeds the animator's root motion back
 * to JCharacterMovement.Move. Each frame it eases animator layer 1 and the AimIK and CCDIK solver
 * weights toward targets chosen from the weapon, jump, reload and melee state and the current
 * animator state. Animation events set isReloading and activeMeleePart and forward equip events to
 * TpsWeaponManager.
 */
using UnityEngine;

public class TpsAniControl : MonoBehaviour
{
	JCharacter character;
    JCharacterMovement controller;
	TpsWeaponManager weaponManager;
	JCharacterMelee meleeControl;
    
    Animator animator;
    RootMotion.FinalIK.AimIK aimIk;
    RootMotion.FinalIK.CCDIK ccdIk;

    Joystic joystick;

    public float aimRatio = 0f;  // 0 ~ 1 (stands for rifle_idle ~ rifle_aim ratio)

    /// <summary>
    /// Set at the end of Start, so root motion is not applied before the animator is configured.
    /// </summary>
    bool isStartEnd;
    AudioSource audioSource;


    PhotonView pView;

    void Awake()
    {
		character = GetComponentInParent<JCharacter>();
        controller = GetComponentInParent<JCharacterMovement>();
		weaponManager = GetComponentInParent<TpsWeaponManager>();
		meleeControl = GetComponentInParent<JCharacterMelee>();

		animator = GetComponent<Animator>();
        aimIk = GetComponent<RootMotion.FinalIK.AimIK>();
        ccdIk = GetComponent<RootMotion.FinalIK.CCDIK>();
        
        audioSource = GetComponentInParent<AudioSource>();

        pView = GetComponentInParent<PhotonView>();
    }

    void Start()
    {
        // The local character animates in normal update mode and always animates, since its root
        // motion drives movement. Remote copies run in step with physics and are culled by their
        // renderers.
        if(character.isLocal)
        {
            animator.updateMode = AnimatorUpdateMode.Normal;
        }
        else
        {
            animator.updateMode = AnimatorUpdateMode.AnimatePhysics;
        }

        if(character.isLocal)
            animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
        else
            animator.cullingMode = AnimatorCullingMode.BasedOnRenderers;

        if(character.canControl)
        {
            joystick = FindObjectOfType<Joystic>();
        }

        isStartEnd = true;
    }

    Vector3 moveDir;

    // 상태에 따라서 애니메이션을 업데이트
	public void UpdateState(Vector3 moveDir, float moveInputMagnitude, float velY, float angularVelY, bool isOnGround)
    {        
        // Stored for Update, which reads moveDir.z to drop aiming while moving fast forward.
        this.moveDir = moveDir;

        animator.SetFloat("SpeedXZ", moveInputMagnitude);
        animator.SetFloat("Turn", angularVelY);
        animator.SetFloat("Forward", moveDir.z);
        animator.SetFloat("Right", moveDir.x);
        animator.SetBool("OnGround", isOnGround);
        
        if(character.canControl)
        {
            // Only a controllable character has a joystick, so only it drives Crouch.
            animator.SetFloat("Crouch", joystick.crouchVal);
        }

        // On the ground, Up keeps its last airborne value.
        if(!isOnGround)
        {
            animator.SetFloat("Up", velY);
        }
    }

    // 애니메이션의 변화량에 맞춰서 리지드바디를 이동시킨다(Controller)
    void OnAnimatorMove()
    {
        if (!isStartEnd)
            return;

        controller.Move(animator.deltaPosition);
    }

    // aim 정도 업데이트
    void Update()
    {
        // The weapon cases run in priority order, and the first match decides the frame: weapon
        // change, fast forward (z > 1.5), kick, jump timer, then reload.
        if(weaponManager.weapon)
        {
            if(weaponManager.isWeaponChanging)
            {
                SetWeights(1, 0, 0f, 0f);
                return;
            }

            if(moveDir.z > 1.5f)
            {
                SetWeights(0f, 0, 1f, 0f);
                return;
            }

            if(activeMeleePart == "footL" || activeMeleePart == "footR")
            {
                SetWeights(1f, 0f, 0f, 0f);
                return;
            }

            if(controller.jumpEndTime > 0f)
            {
                SetWeights(1f, 1, 1f, 1f);
                return;
            }

            if(isReloading)
            {
                SetWeights(1f, 0f, 0f, 0f);
                return;
            }
        }


        // Listed transitions keep full weights. Moving backward without reloading drops them all.
        // Any other transition calls nothing, so the weights hold.
        if (animator.IsInTransition(0))
        {
            // 이동 애님 전환시의 weight 변화
            if (animator.GetAnimatorTransitionInfo(0).IsName("Strafe.Strafe Rifle -> Crouch.Rifle_Crouch") || animator.GetAnimatorTransitionInfo(0).IsName("Crouch.Rifle_Crouch -> Strafe.Strafe Rifle") || 
                animator.GetAnimatorTransitionInfo(0).IsName("Jump.JumpStart -> Jump.JumpLand") || 
                animator.GetAnimatorTransitionInfo(0).IsName("Jump.JumpLand -> Strafe.Strafe Rifle") || animator.GetAnimatorTransitionInfo(0).IsName("Jump.JumpStart -> Strafe.Strafe Rifle")
                )       // 보간 ani -> strafe rifle
            {
                SetWeights(1, 1, 1f, 1f);
            }
            else
            {
                // 뒤로 이동하는 중이면 aim 을 해제한다.
                if(weaponManager.rigidbody.velocity.z <= -0.05f && !isReloading)
                {
                    SetWeights(0f, 0, 0f, 0f); 
                }
            }
        }
        else
        {
            // When prone, aiming comes on only when the character is still and barely turning.
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("Rifle_Prone"))        // 엎드린 상태
            {
                // 앞으로 이동하는 것이 아니면 aim 애니메이션을 한다.(회전은 조금 이라도 하면 aiming 해지)
                if (Mathf.Abs(moveDir.z) > 0.01f || Mathf.Abs(animator.GetFloat("Turn")) > 0.15f)
                {
                    SetWeights(0f, 0, 0, 0);
                }
                else
                {
                    SetWeights(0f, 1, 1f, 1f);
                }
            }
            else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Rifle_Crouch"))  // 쪼그린 상태
            {
                SetWeights(1, 1, 1f, 1f);
            }
            else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Strafe Rifle"))  // 서있는 상태
            {
                SetWeights(1, 1, 1f, 1f);
            }
            else if (animator.GetCurrentAnimatorStateInfo(0).IsName("JumpStart")) 
            {
                SetWeights(1, 1, 1f, 1f);
            }
            else if (animator.GetCurrentAnimatorStateInfo(0).IsName("JumpStart"))  
            {
                SetWeights(1, 1, 1f, 1f);
            }
            else if (animator.GetCurrentAnimatorStateInfo(0).IsName("JumpFall"))  
            {
                SetWeights(0f, 0, 0f, 0f);
            }
            else
            {
                SetWeights(0f, 0, 0f, 0f);
            }
        }
    }

    /// <summary>
    /// The layer eases slowest, at rate 3, and AimIK fastest, at rate 10. At 60 fps, AimIK moves
    /// from 0 toward 1 by about 0.17 in one frame.
    /// </summary>
    void SetWeights(float aniLayer1, float aim, float ccd, float aimRatio)
    {
        animator.SetLayerWeight(1, Mathf.Lerp(animator.GetLayerWeight(1), aniLayer1, Time.deltaTime * 3f));
        aimIk.solver.IKPositionWeight = Mathf.Lerp(aimIk.solver.IKPositionWeight, aim, Time.deltaTime * 10f);
        ccdIk.solver.IKPositionWeight = Mathf.Lerp(ccdIk.solver.IKPositionWeight, ccd, Time.deltaTime * 5f);
        

        // A target of zero settles in about 0.05 s. A raised target eases in over about 0.4 s.
        if(aimRatio <= 0f)
        {
            this.aimRatio = Mathf.SmoothDamp(this.aimRatio, aimRatio, ref aimRatioVelCur, 0.05f);
        }
        else
        {
            this.aimRatio = Mathf.SmoothDamp(this.aimRatio, aimRatio, ref aimRatioVelCur, 0.4f);
        }
    }

    /// <summary>
    /// SmoothDamp's velocity state, which must persist across frames.
    /// </summary>
    float aimRatioVelCur;

    // reload 관련 애니메이션 클립의 AnimationEvent에서 호출된다.
    public bool isReloading = false;
    /// <summary>
    /// An event value of 1 sets the flag; any other value clears it.
    /// </summary>
    private void OnAniReload(int isReloading)
    {
        this.isReloading = (isReloading == 1)? true : false;
    }

    public string activeMeleePart;
    /// <summary>
    /// An empty name ends the attack silently. Random.Range's int maximum is exclusive, so any clip
    /// can play.
    /// </summary>
    void OnMeleeAttack(string activeMeleePart)
    {
        if(activeMeleePart != string.Empty)
            audioSource.PlayOneShot(meleeControl.audio_attackVoices[Random.Range(0, meleeControl.audio_attackVoices.Length)]);

        this.activeMeleePart = activeMeleePart;
    }

    // 무기를 집어드는 애니메이션 중간 그 무기를 활성화
    void OnWeaponUnEquiped()
    {
        weaponManager.OnWeaponUnEquiped();
    }

    // 무기를 집어드는 애니메이션 끝나고 다른 무기를 활성화
    void OnWeaponEquiped()
    {
        weaponManager.OnWeaponEquiped();
    }

    void OnClimb(int isClimbing)
    {
    }
}
