/*
 * Fires Bullet shots forever from Start, in a pattern picked by type: a sweep that fires one root
 * at a time, or a ring from the first root.
 */
using UnityEngine;
using System.Collections;

public class JTurret : MonoBehaviour {
	public enum Type {
		Normal,
		Circle
	}
	public Type type;
	public GameObject p_shot;
	public Transform[] fireRoots;
	
	public PhotonView pView;
	
	void Start () {
		Fire();
	}
	
	void Fire() {
		switch(type) {
			case Type.Normal: StartCoroutine("IEnum_fireNormal"); break;
			case Type.Circle: StartCoroutine("IEnum_fireCircle"); break;
		}
	}
	
	IEnumerator IEnum_fireNormal() {
		while(true) {
			for(int i = 0; i < fireRoots.Length; i++) {
				GameObject shot = Instantiate(p_shot, fireRoots[i].position, Quaternion.LookRotation(fireRoots[i].forward)) as GameObject;
				shot.GetComponent<Bullet>().Init(pView, 10);
				
				// Roots fire 0.1 s apart with 0.2 s after each pass, so 4 roots repeat every 0.6
				// s.
				yield return new WaitForSeconds(0.1f);
			}
			yield return new WaitForSeconds(0.2f);
		}
	}
	IEnumerator IEnum_fireCircle() {
		while(true) {
			Quaternion initLocalRot = Quaternion.AngleAxis(5, Vector3.right);
			
			for(int i = 0; i < 12; i++) {
				// Twelve shots 30 degrees apart, each tilted 5 degrees off the root's axis, leave
				// in the same frame every second.
				fireRoots[0].localRotation = Quaternion.Euler(0,0,30 * i) * initLocalRot;
				GameObject shot = Instantiate(p_shot, fireRoots[0].position, fireRoots[0].rotation) as GameObject;
				shot.GetComponent<Bullet>().Init(pView, 10);
			}
			yield return new WaitForSeconds(1f);
		}
	}
}
