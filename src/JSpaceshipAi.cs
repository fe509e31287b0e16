/*
 * Flies a rigidbody ship in two modes chosen by the public target field: a looping patrol of
 * path's waypoints while target is empty, and repeated attack passes while it is set. Start acts
 * as a supervisor that launches one mode and waits each fixed step until target changes, then
 * swaps modes. Both modes steer by blending rotation toward an aim point at a rate set by
 * angularDamp, a field they share, and by blending velocity toward a forward speed. Nothing here
 * assigns target, and path must hold at least one waypoint.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using J;

public class JSpaceshipAi : MonoBehaviour {

	// Use this for initialization
	private IEnumerator Start () {
		while (true) {
            // Each mode starts once and runs until the target is set or cleared; stopping only the
            // other mode keeps this loop alive to switch again.
            if (target) {
                StopCoroutine("IEnum_patrol");
                StartCoroutine("IEnum_fight");
                while (target) yield return new WaitForFixedUpdate();
            } else {
                StopCoroutine("IEnum_fight");
                StartCoroutine("IEnum_patrol");
                while (!target) yield return new WaitForFixedUpdate();
            }
            // This extra step gives the stopped coroutine's last frame time to pass before the
            // next mode starts.
            yield return new WaitForFixedUpdate();
        }
	}

    private IEnumerator IEnum_patrol () {
        while (true) {
            // Patrol resumes at the nearest waypoint; First throws if wps is empty.
            JWaypoint wp = path.wps
                .OrderBy(x => Vector3.Distance(x.transform.position, transform.position))
                .First()
            ;
            
            // The first leg runs from the ship's own position, not from a waypoint.
            Vector3 wp_lastPos = transform.position;
            Vector3 targetPos = transform.position;

            float distance_wp_wpLast = Vector3.Distance(wp.transform.position, wp_lastPos);
            float t = 0f;
            // Example: with fixedDeltaTime 0.02 and a 500-unit leg, the span is 0.002, which is
            // doubled to 0.004 per step, so t reaches 1 after 250 steps (5 s). Vector3.Lerp clamps
            // t, so the aim point then rests on the waypoint.
            float t_span = Time.fixedDeltaTime / distance_wp_wpLast * 50f;
            
            while (!target) {
                t += t_span * 2f;

                // Turning eases slowly toward a rate of 1 after the fight mode has changed
                // angularDamp.
                angularDamp = Mathf.Lerp(angularDamp, 1f, Time.fixedDeltaTime * (0.1f));
                targetPos = Vector3.Lerp(wp_lastPos, wp.transform.position, t);
                Debug.DrawLine(transform.position, targetPos, Color.red);
                rigidbody.MoveRotation(Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(targetPos - transform.position), Time.fixedDeltaTime * angularDamp));
                // The blend factor uses elapsed fixedTime, so 0.03 × fixedTime reaches 1 after
                // about 33 s of game time, and from then on the velocity is set outright to 100
                // forward.
                rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, transform.forward * 100f, Time.fixedTime * 0.03f);

                // Within 100 units the ship advances to the next waypoint, and after the last one
                // it wraps to index 0.
                if (Vector3.Distance(wp.transform.position, transform.position) < 100f) {
                    if (path.wps.IndexOf(wp) < path.wps.Count - 1) {
                        wp_lastPos = wp.transform.position;
                        wp = path.wps[path.wps.IndexOf(wp) + 1];
                    } else {
                        wp_lastPos = path.wps.Last().transform.position;
                        wp = path.wps[0];
                    }

                    // Each new leg restarts interpolation and recomputes the span from that leg's
                    // length.
                    t = 0f;
                    distance_wp_wpLast = Vector3.Distance(wp.transform.position, wp_lastPos);
                    t_span = Time.fixedDeltaTime / distance_wp_wpLast * 50f;
                }

                yield return new WaitForFixedUpdate();
            }
            // The coroutine ends once a target appears; Start restarts it after the target is
            // cleared.
            break;
        }
    }

    /// <summary>
    /// Each pass has three phases: approach until the target is no more than 15 units ahead,
    /// overshoot for up to 5 s with almost no turning, then curve back for up to 10 s until the
    /// nose is within 3 degrees of the target.
    /// </summary>
    private IEnumerator IEnum_fight () {
        while (target) {
            // through shortcut
            float t = 0f;
            // A positive local z means the target is in front of the ship.
            Vector3 targetLocalPos = transform.InverseTransformPoint(target.position);
            while (target && targetLocalPos.z > 15f) {
                // Damping rises quickly toward 2 for sharper turns during the approach.
                angularDamp = Mathf.Lerp(angularDamp, 2f, Time.fixedDeltaTime * 3f);
                targetLocalPos = transform.InverseTransformPoint(target.position);
                rigidbody.MoveRotation(Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(target.position - transform.position), Time.fixedDeltaTime * angularDamp));
                rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, transform.forward * 100f, Time.fixedTime * 0.03f);
                yield return new WaitForFixedUpdate();
            }

            t = 0f;
            while (true) {
                t += Time.fixedDeltaTime;

                if (t > 5) {
                    break;
                }

                // This check uses the local position from the previous step, and the phase ends
                // early once the target is 500 units behind.
                if (!target || targetLocalPos.z < -500f) {
                    break;
                }

                // Damping drops fast toward 0.02, so the ship holds its heading and speeds up to
                // 150 past the target.
                angularDamp = Mathf.Lerp(angularDamp, 0.02f, Time.fixedDeltaTime * 50f);
                targetLocalPos = transform.InverseTransformPoint(target.position);
                rigidbody.MoveRotation(Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(target.position - transform.position), Time.fixedDeltaTime * angularDamp));
                rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, transform.forward * 150f, Time.fixedTime * 0.03f);
                yield return new WaitForFixedUpdate();
            }

            // curve back
            t = 0f;
            while (true) {
                t += Time.fixedDeltaTime;

                if (t > 10) {
                    break;
                }
                // The curve back ends as soon as the ship faces the target within 3 degrees.
                if (!target || Vector3.Angle(transform.forward, target.position - transform.position) < 3f) {
                    break;
                }

                // A slower turn rate and 70 speed widen the ship's turn toward the target.
                angularDamp = Mathf.Lerp(angularDamp, 1f, Time.fixedDeltaTime * 0.3f);
                rigidbody.MoveRotation(Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(target.position - transform.position), Time.fixedDeltaTime * angularDamp));
                rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, transform.forward * 70f, Time.fixedTime * 0.03f);
                yield return new WaitForFixedUpdate();
            }

            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Read every step by Start and both modes, and a destroyed object reads as false.
    /// </summary>
    public Transform target;
    public JPath path;
    private float speed;
	/// <summary>
	/// Shared by both modes and starting at 0, so the first turns begin gently.
	/// </summary>
	private float angularDamp;
}
