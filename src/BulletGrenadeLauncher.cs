/*
 * Pushes the projectile forward once, then after destroyDelay seconds spawns an explosion that
 * carries shooter and power, and destroys itself.
 */
using UnityEngine;
using System.Collections;

public class BulletGrenadeLauncher : MonoBehaviour {

	public GameObject p_explosion;
	public float destroyDelay;


	public void Init(GameObject shooter, float power)
	{
		StartCoroutine(IEnum_Init(shooter, power));
	}

	IEnumerator IEnum_Init(GameObject shooter, float power)
	{
		// The force scales with fixedDeltaTime: at 0.02 s it is 400 units along forward.
		rigidbody.AddForce(transform.forward * 20000 * Time.fixedDeltaTime);
		yield return new WaitForSeconds(destroyDelay);
		GameObject go = Instantiate(p_explosion, transform.position, Quaternion.identity) as GameObject;
		go.GetComponent<ExplosionDamage>().Init(shooter, power);
		transform.DetachChildren();
		Destroy(gameObject);
	}
	

}
