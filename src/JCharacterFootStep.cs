/*
 * Plays footsteps and drives a bob offset for the local character. Each physics step it measures
 * each foot's height relative to the root. A foot below 0.15 and still moving down counts as a
 * landing: a clip plays, posX flips to that side and the curve time t restarts. The exposed pos is
 * the curve value scaled by 0.3 times the speed.
 */
using UnityEngine;


public class JCharacterFootStep : MonoBehaviour
{

    public AudioClip[] audio_footSteps;
    public AnimationCurve curvePos;
    [HideInInspector]
    public Vector3 pos;
    public Transform footL, footR;

    bool isLocal;
    JCharacterMovement movement;
    float t, posX = 0.3f;
    float rootSpeed, speed_last;
    float footLposY_last, footRPosY_last;
    bool isLeftFootTouchGround, isRightFootTouchGround;

    void Start()
    {
        movement = GetComponent<JCharacterMovement>();
        if (!GetComponentInParent<PhotonView>())
            return;
        // Without a PhotonView the method returns before this line, leaving isLocal false, so no
        // footsteps play.
        isLocal = (!PhotonNetwork.connected || GetComponentInParent<PhotonView>().isMine) ? true : false;
    }

    void FixedUpdate()
    {
        if (!rigidbody)
            return;

        rootSpeed = rigidbody.velocity.magnitude * 0.3f;

        //원격일때 실행 안함..
        if (!isLocal)
            return;

        // t advances faster at higher speed and stops once past 1, holding the curve at its end
        // until the next landing; e.g. at speed 10, rootSpeed is 3 and t reaches 1 after about
        // 0.33 s.
        if (t <= 1) t += Time.fixedDeltaTime * rootSpeed;

        if (rigidbody)
            pos = new Vector3(posX, 3, 0.5f) * curvePos.Evaluate(t) * rootSpeed;

        if (movement.onGround)
        {
            float centerY = transform.position.y;
            float footL_subY = footL.position.y - centerY;
            float footR_subY = footR.position.y - centerY;
            //왼발 착지
            if (footL_subY < 0.15f)
            {
                if (footL_subY < footLposY_last && !isLeftFootTouchGround)
                {
                    posX = -1;
                    isLeftFootTouchGround = true;
                    // Volume uses the speed stored at the previous landing: 10 units per second or
                    // more gives full volume, 5 gives half.
                    audio.PlayOneShot(audio_footSteps[Random.Range(0, audio_footSteps.Length)], Mathf.Min((speed_last * 0.1f), 1));
                    t = 0;
                    speed_last = rigidbody.velocity.magnitude;
                }
            }
            else
            {
                isLeftFootTouchGround = false;
            }
            //오른발착지...
            if (footR_subY < 0.15f)
            {
                if (footR_subY < footRPosY_last && !isRightFootTouchGround)
                {
                    posX = 1;
                    isRightFootTouchGround = true;
                    audio.PlayOneShot(audio_footSteps[Random.Range(0, audio_footSteps.Length)], Mathf.Min((speed_last * 0.1f), 1));
                    t = 0;
                    speed_last = rigidbody.velocity.magnitude;
                }
            }
            else
            {
                isRightFootTouchGround = false;
            }
            footLposY_last = footL_subY;
            footRPosY_last = footR_subY;


        }
        else
        {
            speed_last = rigidbody.velocity.magnitude;
        }
    }
}
