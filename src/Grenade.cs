/*
 * Waits explosionDelay seconds after Init, spawns the explosion prefab that deals damage for
 * shooter and power, then destroys the grenade.
 */
using UnityEngine;
using System.Collections;

public class Grenade : MonoBehaviour {
	public GameObject p_explosion;
	public float explosionDelay = 3f;
	public void Init(GameObject shooter, float power)
	{
		StartCoroutine(IEnum_Init(shooter, power));
	}
	IEnumerator IEnum_Init(GameObject shooter, float power)
	{
		yield return new WaitForSeconds(explosionDelay);
		GameObject go = Instantiate(p_explosion, transform.position, Quaternion.identity) as GameObject;
		go.GetComponent<ExplosionDamage>().Init(shooter, power);
		// The trail is unparented first so it is not destroyed with the grenade below.
		GetComponentInChildren<TrailRenderer>().transform.parent = null;

		Destroy(gameObject);
	}

}
