/*
 * Gives the attached rigidbody one random velocity when the component starts.
 */
using UnityEngine;

public class AddForceAtStart : MonoBehaviour {

	// Use this for initialization
	private void Start () {
        // Each axis is drawn from -1 to 1, so the speed ranges from 0 up to about 1.73 times
        // startSpeed.
        rigidbody.velocity = new Vector3(
            UnityEngine.Random.Range(-1f, 1f),
            UnityEngine.Random.Range(-1f, 1f),
            UnityEngine.Random.Range(-1f, 1f)
        ) * startSpeed;
	}

    public float startSpeed = 10f;
}
