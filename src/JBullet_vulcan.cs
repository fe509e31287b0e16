using UnityEngine;
using System.Collections;

public class JBullet_vulcan : MonoBehaviour {
	void Start () {
		// OnEnable already started a run when the bullet was first created; this one replaces it.
		StopCoroutine("IEnum_update");
		StartCoroutine("IEnum_update");
	}
	
	void OnEnable() {
		StartCoroutine("IEnum_update");	
	}
	
	IEnumerator IEnum_update() {
		// Each run picks its own Z spin step, which is reapplied every 0.3 s.
		float rand = Random.Range(-100f, 100f);
		transform.localEulerAngles = new Vector3(0,0,rand);
		while(true) {
			transform.localRotation *= Quaternion.Euler(0,0,rand);
			yield return new WaitForSeconds(0.3f);
		}
	}
}
