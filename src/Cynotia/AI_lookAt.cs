/*
 * Turns this object every physics step to face a detected target, aiming ahead of it by the two
 * bodies' relative velocity scaled with distance.
 */
using UnityEngine;
using System.Collections;
using J;

namespace Cynotia {
	public class AI_lookAt : FullInspector.BaseBehavior {

		public void StartLookAt () {
            rootRigid = GetComponentInParent<Rigidbody>();
            // Stopping first means repeated calls never leave two aiming loops running at once.
            StopCoroutine("IEnum_lookAt");
            StartCoroutine("IEnum_lookAt");
		}

        public void StopLookAt () {
            StopCoroutine("IEnum_lookAt");
        }

        private IEnumerator IEnum_lookAt () {
            // The target is fixed when aiming starts, so later detections are ignored until
            // StartLookAt is called again.
            Transform target = detector.detectedObjs[0].transform;
            Rigidbody rigid = target.GetComponentInParent<Rigidbody>();
            // A destroyed target compares as false in Unity, which ends the loop.
            while (target) {
                // Example: a relative velocity of 10 units/s at a distance of 500 shifts the aim
                // point 10 × 500 × 0.0012 = 6 units along that velocity.
                transform.forward =
                    target.transform.position
                    + (rigid.velocity - rootRigid.velocity) * Vector3.Distance(transform.position, target.position) * 0.0012f
                    - transform.position;
                yield return new WaitForFixedUpdate();
            }
        }

        public Detector detector;
        
        private Rigidbody rootRigid;
    }
}
