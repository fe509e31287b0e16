/*
 * Each frame eases the object's forward toward its rigidbody's direction of travel.
 */
using UnityEngine;

public class FaceToVelocityDir : MonoBehaviour {

	void Update () {
		if(rigidbody.velocity.magnitude > 0)
		{
			transform.forward = Vector3.Lerp(transform.forward, rigidbody.velocity.normalized, Time.deltaTime * 10);
		}
	}
}
