/*
 * Flies the ship once per physics step. While control is allowed, joystick look turns yaw and
 * pitch, and joystick move plus a drift vector steers sideways; otherwise speed and acceleration
 * fade toward zero. When the ship is slow and the smoothed stick is near rest, the drift vector
 * wanders toward random points around a stored anchor, so the ship hovers idly. Smoothed side
 * input and forward speed become one force. The body mesh rolls, and particle emission follows
 * speed.
 */
using FullInspector;
using UnityEngine;

namespace Cynotia
{
    public partial class JSpaceshipMovement : BaseBehavior
    {
        private void FixedUpdate()
        {
            if (canControl)
            {
                speedForward = Mathf.Lerp(speedForward, accelVal * maxSpeed, Time.fixedDeltaTime * speedDamp);
                lookLerp = Vector2.Lerp(lookLerp, joystic.look * 20, Time.fixedDeltaTime * 0.5f);
                lookLerp2 = Vector2.Lerp(lookLerp2, joystic.look * 20, Time.fixedDeltaTime * 2.2f);

                x += lookLerp.x;
                y -= lookLerp.y;

                float pitchOffset = y - J.Methods.RoundToNearestMultiple(y, 360);
                // The pull back on y is stronger at low speed, and a dead band of 3 per step
                // leaves small offsets alone. For example, an offset of 50 at speed 20 gives 0.25,
                // which is cut to 0, while an offset of 100 at speed 1 or less gives 10, so y
                // moves back by 7.
                float fixVal = pitchOffset * (0.1f / Mathf.Max(1, speedForward));
                if (fixVal >= 0)
                {
                    fixVal = Mathf.Max(0, fixVal - 3);
                }
                else
                {
                    fixVal = Mathf.Min(0, fixVal + 3);
                }

                y -= fixVal;

                rot = Quaternion.AngleAxis(x, Vector3.up) * Quaternion.AngleAxis(y, Vector3.right);
                rigidbody.MoveRotation(rot);

                input.x = joystic.move.x + vel.x;
                input.y = joystic.move.y + vel.y;
            }
            else
            {
                accelVal = Mathf.Lerp(accelVal, 0, Time.fixedDeltaTime * 3);
                speedForward = Mathf.Lerp(speedForward, 0, Time.fixedDeltaTime * 3);
                input.x = vel.x;
                input.y = vel.y;
            }

            delayedJoysticMove = Vector2.Lerp(delayedJoysticMove, joystic.move, Time.fixedDeltaTime);

            if (speedForward <= 10 && delayedJoysticMove.sqrMagnitude <= 1)
            {
                // t grows by 0.5 per second, so a new random target is drawn every two seconds,
                // within ±4.5 sideways and ±3 vertically of pos.
                t += Time.fixedDeltaTime * 0.5f;
                Vector3 targetPos = pos + transform.right * velTarget.x + Vector3.up * velTarget.y;
                vel = Vector3.Lerp(vel
                           , transform.InverseTransformDirection(targetPos - rigidbody.position)
                           , 0.05f);
                if (t > 1)
                {
                    t = 0;
                    velTarget = new Vector3(Random.Range(-3f, 3f), Random.Range(-2f, 2f), 0) * 1.5f;
                }
            }
            else
            {
                vel = Vector3.Lerp(vel, Vector3.zero, Time.fixedDeltaTime * 2);

                // While the ship is flying, pos keeps following the body, so later idle drift
                // centres on the point where the ship slowed down.
                this.pos = rigidbody.position;
            }

            velLocalXY = Vector2.Lerp(velLocalXY, new Vector2(input.x * 2.5f, input.y * 1.3f), Time.fixedDeltaTime * 3);
            rigidbody.AddForce(
                transform.right * velLocalXY.x
                + transform.up * velLocalXY.y
                + transform.forward * speedForward);

            if (shipBodyRoot)
            {
                // The roll angle mixes sideways input, drift and the fast look smoothing, and
                // eases 8% of the way toward that target each step.
                shipBodyRoot.localRotation = Quaternion.Lerp(shipBodyRoot.localRotation,
                    Quaternion.Euler(0, 0, input.x * 0.3f + vel.x * 3 + lookLerp2.x * -7),
                    0.08f);
            }

            ptc_speedEffect.emissionRate = Mathf.Clamp(speedForward * 1, 0, 150);
        }
    }
}
