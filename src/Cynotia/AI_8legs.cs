/*
 * Drives a wandering AI craft by physics alone, with no player input. A random target offset from
 * its spawn point is replaced every ten seconds. A smoothed local velocity steers the rigidbody
 * toward that target while two child transforms spin in opposite directions.
 */
using UnityEngine;
using FullInspector;
using J;

namespace Cynotia
{
    public class AI_8legs : BaseBehavior
    {
        public Transform core;
        public Transform shell;
        Joystic joystic;
        public Vector2 velLocalXY;
        public ParticleSystem ptc_speedEffect;
        Quaternion rot;
        [HideInInspector]
        public Vector2 lookLerp;
        [HideInInspector]
        public Vector2 lookLerp2;
        [HideInInspector]
        public bool canControl;
        [HideInInspector]
        public Transform shipBodyRoot;
        [HideInInspector]
        public float speedForward;
        float x;
        float y;
        public float accelVal;
        Vector3 vel = Vector3.zero;
        float inputX;
        float inputY;
        Vector2 delayedJoysticMove;
        float refFloat;
        /// <summary>
        /// pos stays fixed at the spawn position, so every target is an offset from where the craft
        /// started and it never drifts off to follow its own path. velTarget spans -900..900
        /// sideways and -600..600 vertically.
        /// </summary>
        void Start() {
            t = 0;
            pos = rigidbody.position;
            velTarget = new Vector3(Random.Range(-3.0f,3.0f), Random.Range(-2.0f,2.0f),0)*300;
            initRot = rigidbody.rotation;
        }
        float t;
        Vector3 pos;
        Vector3 velTarget;
        Quaternion initRot;
        void FixedUpdate()
        {
            var strafeSpeed = 1.8f;
            var verticalSpeed = 0.9f;
            accelVal = Mathf.Lerp(accelVal, 0, Time.fixedDeltaTime*3);
            speedForward = Mathf.Lerp(speedForward, 0, Time.fixedDeltaTime*3);
            // Input is read from vel before vel is updated below, so steering lags the target by
            // one physics step.
            inputX = vel.x;
            inputY = vel.y;
            t += Time.fixedDeltaTime*0.5f;
            var target = pos + transform.right*velTarget.x + Vector3.up*velTarget.y;
            // vel closes 5% of the gap each step toward the target offset expressed in the craft's
            // local axes.
            vel = Vector3.Lerp(vel, transform.InverseTransformDirection(target-rigidbody.position), 0.05f);
            // t grows at half the fixed timestep, so the threshold of 5 is reached after about 10
            // seconds of play.
            if(t > 5) 
            {
                t = 0;
                velTarget = new Vector3(Random.Range(-3.0f,3.0f), Random.Range(-2.0f,2.0f),0)*300;
            }
            // Strafe input is scaled 1.8 and vertical input 0.9, then eased at 3x fixedDeltaTime
            // per step, so sideways motion reacts faster than vertical motion.
            velLocalXY = Vector2.Lerp(velLocalXY, new Vector2(inputX * strafeSpeed, inputY*verticalSpeed), Time.fixedDeltaTime*3);
            rigidbody.velocity = transform.right*velLocalXY.x + transform.up*velLocalXY.y + transform.forward*speedForward;
            // Inside FixedUpdate, Time.deltaTime equals the fixed timestep, so core turns 100 and
            // shell 150 degrees per second in opposite directions.
            core.localEulerAngles += Vector3.up*Time.deltaTime*100;
            shell.localEulerAngles -= Vector3.up*Time.deltaTime*150;
        }
    }
}
