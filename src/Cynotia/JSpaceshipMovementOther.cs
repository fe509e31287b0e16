/*
 * Warp-out sequence: control is removed and the camera warps, velocity eases toward zero for about
 * 1 s of physics steps, then after 2.4 s it is pulled toward 1000 along forward for 0.25 s before
 * p_warpOut spawns and the ship is destroyed.
 */
using FullInspector;
using System.Collections;
using UnityEngine;

namespace Cynotia
{
    public partial class JSpaceshipMovement : BaseBehavior
    {
        public void WarpOut()
        {
            StartCoroutine("IEnum_warpOut");
        }

        IEnumerator IEnum_warpOut()
        {
            canControl = false;
            GetComponentInChildren<SpaceshipCam>().WarpOut();
            float t = 0;
            while (t < 1)
            {
                t += Time.fixedDeltaTime;
                // With a 0.02 s step each pass keeps 99% of the speed, so about 60% remains after
                // 50 steps.
                rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, Vector3.zero, Time.fixedDeltaTime * 0.5f);
                yield return new WaitForFixedUpdate();
            }

            yield return new WaitForSeconds(2.4f);

            print("accel!");

            t = 0;
            while (t < 0.25f)
            {
                t += Time.fixedDeltaTime;
                rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, transform.forward * 1000, Time.fixedDeltaTime * 0.7f);
                yield return new WaitForFixedUpdate();
            }

            Instantiate(p_warpOut, transform.position, transform.rotation);
            Destroy(gameObject);
        }
    }
}
