/*
 * Gives the attached rigidbody one random velocity when the component starts, with the speed
 * scaled by initSpeed.
 */
using UnityEngine;

public class JFloatingObj : MonoBehaviour {

	// Use this for initialization
	private void Start () {
        // Each axis is drawn from -1 to 1, so the speed ranges from 0 up to about 1.73 times
        // initSpeed.
        rigidbody.velocity = new Vector3(
            UnityEngine.Random.Range(-1f, 1f),
            UnityEngine.Random.Range(-1f, 1f),
            UnityEngine.Random.Range(-1f, 1f)
        ) * initSpeed;
	}

    public float initSpeed = 30f;
}
